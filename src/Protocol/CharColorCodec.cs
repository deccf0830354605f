using System.Text;

namespace BriteRio.Protocol;

/// <summary>글자별 색 정규화·압축. 순수 0↔1 변환(빌드·송출·파서 전부 여기만 통과). raw 저장 없음 — conv 1회분만 내보낸다(2차 라운드트립 불가 보장).</summary>
public static class CharColorCodec
{
    /// <summary>하강 정규화 — text 앞에서부터 colors가 부족하면 fallback="정규한 기본색"(DefaultFg), 초과분은 절삭해 1:1 보장. 개행(\r/\n)은 공백(' ')으로 치환 후 한 글자로 측정(ML::WriteLn()의 Advance()에 기본색 대입하는 동작 재현, 실 우리 GALTAVEL 보드 측정 확정 2026-05-16).</summary>
    public static NormalizedCharColors Normalize(string text, int[]? rawColors, int fallbackColor)
    {
        // Line breaks are rewritten before the length is taken, so colors line up one-to-one with
        // the returned text, not with the caller's original string.
        string canonical = CanonicalizeText(text);
        int n  = canonical.Length;
        var colors = new int[n];
        // A null or empty color array means every character gets the fallback color.
        if (rawColors is null || rawColors.Length == 0)
        {
            for (int i = 0; i < n; i++) colors[i] = fallbackColor;
        }
        else
        {
            // Extra raw colors past the text length are dropped; missing ones are filled with the
            // fallback. For text "ABC" with colors [1,2], the result is [1,2,fallback].
            int copy = Math.Min(n, rawColors.Length);
            for (int i = 0; i < copy; i++) colors[i] = rawColors[i];
            for (int i = copy; i < n; i++) colors[i] = fallbackColor;
        }
        return new NormalizedCharColors(canonical, colors);
    }

    /// <summary>상승 압축 — colors 전부가 fallback(DefaultFg)과 같으면 null(스칼라만 송출), 하나라도 다르면 전량 송출. 부분 배열 송출은 TEXT_COLOR 4바이트 정렬을 깨고 선행 원인 불명 노이즈를 일으킨다.</summary>
    public static NormalizedCharColors? Compress(NormalizedCharColors normalized, int fallbackColor)
    {
        // Either every color is sent or none is: a single color that differs from the fallback
        // returns the full array, and a uniform array returns null.
        foreach (var c in normalized.Colors)
            if (c != fallbackColor) return normalized;
        return null;
    }

    /// <summary>텍스트 보드 NK-GBCI 62-username(=text) 62-color(=fgDigits) 1글자-1숫자 대응(taggedDecode.lastNk62Colors) → legacy 3bit raw colors. fg 글자수가 text보다 짧으면 마지막 숫자를 반복한다.</summary>
    public static NormalizedCharColors FromFgDigitString(string text, string? fgDigits)
    {
        // With no digit string, every color stays 0 rather than taking a default color.
        var colors = new int[text.Length];
        if (!string.IsNullOrEmpty(fgDigits))
            for (int i = 0; i < text.Length; i++)
                colors[i] = (i < fgDigits.Length ? fgDigits[i] : fgDigits[^1]) - '0' & 0x0F; // & 0x0F: 버퍼 절삭분 9↑ 방어
        return new NormalizedCharColors(text, colors);
    }

    /// <summary>text에 개행(\r/\n·\r\n)이 있으면 콘솔 양식(conv ' '↔'|' 1:1)대로 ' '로 치환해 1글자 1색(dotnet checksum 공리)을 지킨다. 개행은 conv 엔진(ML::WriteLn Advance()=기본색)이 색 배열 밖 기본색으로 소비해 색 배열 index에서 덜어지기 때문 — 대입 방식은 이 첫 ' '이 색 배열 밖(index 2)으로 밀려나 정렬이 무너져 paint에서 index 밀림이 발생했다(실측 확정 2026-05-16). "BD\r\nNA" → "BD NA". 개행이 없으면 원본 그대로 반환.</summary>
    private static string CanonicalizeText(string text)
    {
        if (string.IsNullOrEmpty(text)) return string.Empty;
        // When there is no line break, the original string is returned with no new allocation.
        if (text.IndexOf('\r') < 0 && text.IndexOf('\n') < 0) return text; // 할당 회피 fast-path
        var sb = new StringBuilder(text.Length);
        foreach (char ch in text)
        {
            // A "\r\n" pair turns into one space and a lone "\r" is dropped, so "BD\r\nNA" becomes
            // "BD NA", which has five characters.
            if (ch == '\r') continue; // \r\n 쌍의 \r "\n" 한 번으로 간주
            sb.Append(ch == '\n' ? ' ' : ch);
        }
        return sb.ToString();
    }
}
