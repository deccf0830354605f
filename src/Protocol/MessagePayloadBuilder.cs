using System.Text;
using BriteRio.Model;
using BriteRio.Codec;

namespace BriteRio.Protocol;

/// <summary>
/// 본문 바이너리(<c>MESSAGE</c> HEX 페이로드) 빌더 - <see cref="DisplayMessageSpec"/> 을 송신용 바이트 배열로 변환합니다.
/// 헤더(16) + 문자당 <c>(BG&lt;&lt;4|FG)+폰트</c> + 문자열(KS 완성형 또는 UTF-16BE)을 조립합니다.
/// 문자별 색상 오버레이(<see cref="TextRun.CharColors"/>)는 하위 4비트만 FG 로 사용합니다.
/// </summary>
public static class MessagePayloadBuilder
{
    private static readonly Encoding EucKrEncoding;

    static MessagePayloadBuilder()
    {
        // The code-page provider has to be registered before "euc-kr" can be resolved on .NET;
        // without it GetEncoding throws.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        EucKrEncoding = Encoding.GetEncoding("euc-kr");
    }

    /// <summary>
    /// <see cref="DisplayMessageSpec"/> 에서 송신용 바이너리 페이로드를 생성합니다.
    /// </summary>
    public static byte[] Build(DisplayMessageSpec spec)
    {
        // K64 태그 색 코드(0x100 이상)는 HEX 페이로드로 표현할 수 없으므로 차단합니다.
        if (spec.Run.CharColors is { } guardedColors)
        {
            foreach (var c in guardedColors.Colors)
            {
                // Only the low 4 bits of each colour fit in the attribute byte, so codes of 0x100
                // and above are refused rather than silently truncated.
                if (c >= 0x100)
                    throw new InvalidOperationException(
                        $"MessagePayloadBuilder.Build: K64 태그 색 코드(0x{c:X3}) 유입 — HEX 페이로드는 legacy 3-bit 전용, ASCII 원문 경로로만 K64 표현 가능");
            }
        }
        using var ms = new MemoryStream();

        // 16바이트 명령어 헤더
        var header = spec.Header;
        ms.WriteByte(header.MsgType);
        ms.WriteByte(header.Section);
        ms.WriteByte(header.DisplayControl);
        ms.WriteByte(header.DisplayMethod);
        ms.WriteByte((byte)header.CharCode);
        ms.WriteByte(header.FontSize);
        ms.WriteByte(header.EffectIn);
        ms.WriteByte(header.EffectOut);
        ms.WriteByte(header.Reserved);
        ms.WriteByte(header.Speed);
        ms.WriteByte(header.HoldTime);
        ms.WriteByte(header.XStart);
        ms.WriteByte(header.YStart);
        ms.WriteByte(header.XEnd);
        ms.WriteByte(header.YEnd);
        ms.WriteByte(header.BgImage);

        // 문자열(KS 완성형) + 문자당 폰트/색상+폰트 정보
        var run = spec.Run;
        var text = run.Text ?? string.Empty;

        // Empty or null text produces just the 16-byte header, with no attribute or string
        // section.
        if (text.Length == 0)
        {
            return ms.ToArray();
        }

        // Any char code other than EucKrCommon is treated as UTF-16BE.
        bool isUtf16 = header.CharCode != CharCode.EucKrCommon;

        byte fontGroupAdd = (byte)spec.FontGroup;
        int defaultFg = run.DefaultFg & 0xF;
        int defaultBg = run.DefaultBg & 0xF;
        var charColors = run.CharColors;

        // The escape path is taken only for EUC-KR text that contains "^[" and expands
        // successfully; otherwise the plain per-char loop handles the text.
        if (!isUtf16
            && text.Contains("^[", StringComparison.Ordinal)
            && UserFontEscape.TryExpand(text, out var atoms))
        {
            WriteEscapeAwareBody(ms, atoms, charColors, defaultFg, defaultBg, fontGroupAdd);
            return ms.ToArray();
        }

        for (int i = 0; i < text.Length; i++)
        {
            int fgColor = charColors is { } cc && i < cc.Colors.Length
                ? cc.Colors[i] & 0xF
                : defaultFg;
            // Example: bg 2, fg 5, font group 0x00 gives 0x25; adding the font group can carry
            // into the bg nibble, and the cast then truncates to a byte.
            int value = ((defaultBg << 4) | fgColor) + fontGroupAdd;

            ms.WriteByte((byte)value);

            if (isUtf16)
            {
                // A UTF-16 char takes two bytes in the string section, so each attribute byte is
                // followed by a 0x00 pad to keep both sections the same length.
                ms.WriteByte(0x00);
            }
            else
            {
                byte[] charBytes = EucKrEncoding.GetBytes(text[i].ToString());
                // Double-byte EUC-KR chars get a 0x00 pad here for the same reason; chars that
                // encode to one byte get none.
                if (charBytes.Length != 1)
                {
                    ms.WriteByte(0x00);
                }
            }
        }

        // The string section comes after all attribute bytes, so both sections must have the same
        // byte count for the board to pair them up.
        byte[] stringBytes = isUtf16 ? EncodingConverter.ToUtf16Be(text) : EncodingConverter.ToEucKr(text);
        ms.Write(stringBytes, 0, stringBytes.Length);

        return ms.ToArray();
    }

    /// <summary>
    /// <c>^[</c> 사용자 폰트 이스케이프가 포함된 텍스트를 ESC-aware GALTAVEL 본문으로 인코딩합니다.
    /// </summary>
    private static void WriteEscapeAwareBody(
        MemoryStream ms,
        List<UserFontEscape.Atom> atoms,
        NormalizedCharColors? charColors,
        int defaultFg,
        int defaultBg,
        byte fontGroupAdd)
    {
        // 1) 원본 바이트열 구축
        var origBytes = new List<byte>(atoms.Count);
        foreach (var a in atoms)
        {
            if (a.IsRawByte)
            {
                origBytes.Add(a.RawByte);
            }
            else
            {
                foreach (var b in EucKrEncoding.GetBytes(a.Char.ToString()))
                    origBytes.Add(b);
            }
        }

        // 2) ESC-aware 인코딩
        var meta = new List<byte>(origBytes.Count);
        var body = new List<byte>(origBytes.Count);

        int i = 0;
        int colorIdx = 0;
        while (i < origBytes.Count)
        {
            byte b = origBytes[i];

            // Colours are indexed per display character, not per byte, so a two-byte Hangul char
            // uses a single colour entry.
            int fgColor = charColors is { } cc && colorIdx < cc.Colors.Length ? cc.Colors[colorIdx] & 0xF : defaultFg;
            byte v = (byte)(((defaultBg << 4) | fgColor) + fontGroupAdd);

            meta.Add(v);       // meta 에는 속성 바이트, body 에는 원본 바이트
            body.Add(b);

            // A lead byte of 0x80 or higher starts a double-byte char; if it is the last byte
            // there is no trail byte to take, so it is handled as a single byte.
            if (b >= 0x80 && i + 1 < origBytes.Count)
            {
                meta.Add(0x00);                 // 2바이트 문자 표시
                body.Add(origBytes[i + 1]);     // 2바이트 문자의 두 번째 바이트
                i += 2;
            }
            else
            {
                i++;
            }
            colorIdx++;
        }

        // 3) 결합 스트림 출력
        foreach (var m in meta) ms.WriteByte(m);
        foreach (var bd in body) ms.WriteByte(bd);
    }
}
