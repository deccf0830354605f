using BriteRio.Model;

namespace BriteRio.Protocol;

/// <summary>
/// 옛 v1 SetDisplayMessage 단발=1필드 셋, RLE 3색,
/// 상자/텍스트 색상 그룹, SPEED_SELECT 동기화 1차 표식 쌍 전부 폐기. DLE 이스케이프 등 v1 와이어 형식 자체가 만료되며
/// TagDecoder는 K64 와이어만 파싱하므로 이 서명 변환은 런타임 경로에서 호출되지 않는다(_docs/briterio.md
/// — 우리 발신 경로는 TryEncodeNk64_9H, 수신 경로는 K64 콜백/폴링). 단순 8-유니폼 라운드트립 시연 안전망
/// (DisplayMessageSpecWireTest 정상경로)을 위해 범위 축약만 유지한다
/// (256+ 코드는 8색 wire로 표현 불가, 정규화 시 명시 거부).
/// </summary>
public static class DisplayMessageSpecWireCanonicalizer
{
    /// <summary>정규화 — Run.Text→Run.CharColors(길이 1:1)→Run.DefaultFg/Bg 파생. CharColors 전원 fallback(DefaultFg)와 같으면 압축(배열 null) — 부분 배열 송출은 TEXT_COLOR 4바이트 정렬 파괴. 개행→' ' 치환 이후 빈 문자열은 Group0로 승격한다.</summary>
    public static DisplayMessageSpec CanonicalizeForRoundTrip(DisplayMessageSpec spec)
    {
        // 256+ 태그 코드는 8색 와이어로 표현 불가 — 거부.
        if (spec.Run.CharColors is { } src)
            foreach (var c in src.Colors)
                if (c >= 256)
                    throw new InvalidOperationException($"DisplayMessageSpecWireCanonicalizer: K64 태그 색 코드(0x{c:X3}) 유입 — wire canonicalize는 legacy 3-bit 전용");

        // The fallback and bg are both masked to 3 bits, so values of 8 or higher wrap into 0..7.
        var n = CharColorCodec.Normalize(spec.Run.Text, spec.Run.CharColors?.Colors, fallbackColor: spec.Run.DefaultFg & 0x07);
        var masked = new int[n.Colors.Length];
        for (int i = 0; i < masked.Length; i++) masked[i] = n.Colors[i] & 0x07; // 3비트로 절삭
        var bg = (byte)(spec.Run.DefaultBg & 0x07);

        // The empty-text check happens after line breaks are canonicalized, and it resets the
        // colors and font group to zero defaults.
        if (n.Text.Length == 0)
        {
            // 빈 문자열은 Group0 강제, 색은 0으로 초기화.
            return spec with { Run = spec.Run with { Text = string.Empty, CharColors = null, DefaultFg = 0, DefaultBg = 0 }, FontGroup = FontGroup.Group0 };
        }

        // Uniformity is checked against the masked DefaultFg, so colors that differ only above bit
        // 2 also collapse to the scalar.
        if (IsUniform(masked, (byte)(spec.Run.DefaultFg & 0x07)))
            return spec with { Run = spec.Run with { Text = n.Text, CharColors = null, DefaultFg = (byte)(spec.Run.DefaultFg & 0x07), DefaultBg = bg } };

        // For a non-uniform run, DefaultFg takes the first character's color rather than the
        // incoming DefaultFg.
        byte fg = (byte)masked[0];
        return spec with { Run = spec.Run with { Text = n.Text, CharColors = new NormalizedCharColors(n.Text, masked), DefaultFg = fg, DefaultBg = bg } };
    }

    /// <summary>Colors 전부가 DefaultFg(&amp;7)와 같은지 — 같으면 압축(wire에 색 배열 없이 스칼라만).</summary>
    private static bool IsUniform(int[] colors, byte defaultFg)
    {
        for (int i = 0; i < colors.Length; i++)
            if (colors[i] != defaultFg) return false;
        return true;
    }
}
