namespace BriteRio.Protocol;

/// <summary>색상 모드([설정 DB] 텍스트TAG KEY colorMode, 0=8색/1=16색)와 보드 상한(GBDR 응답 cf필드)의 교차 검증. conv는 cf 0~3으로 상한·하한을 무조건 클램프한다(tConversionBTS_LED() — minFormat<0⇒0, BUILD>maxFormat⇒maxFormat). TD 보드 cf=3(RGB:888) 실응답 확인(2026-05-16).</summary>
public static class ColorFormatNegotiation
{
    /// <summary>GBDR esle I7BI01 응답의 cf 표기 → conv SELECT_COLOR BUILD(0~3). 16진 0~3 또는 "BGR:233"/"RGB:332"/"RGB:565"/"RGB:888" 모두 인식, 그 외 null.</summary>
    public static TextImageColorFormat? ParseNkCf(string? cf)
    {
        if (cf is null) return null;
        // Matching ignores surrounding whitespace and letter case, so " rgb:888 " parses the same
        // as "RGB:888".
        switch (cf.Trim().ToUpperInvariant())
        {
            case "BGR:233": return TextImageColorFormat.Bgr233;
            case "RGB:332": return TextImageColorFormat.Rgb332;
            case "RGB:565": return TextImageColorFormat.Rgb565;
            case "RGB:888": return TextImageColorFormat.Rgb888;
            // The single digits 0 through 3 map to the same four formats in the order of the named
            // cases. Any other value, including "4", gives null.
            case "0":       return TextImageColorFormat.Bgr233;
            case "1":       return TextImageColorFormat.Rgb332;
            case "2":       return TextImageColorFormat.Rgb565;
            case "3":       return TextImageColorFormat.Rgb888;
            default:        return null;
        }
    }

    /// <summary>[설정 DB] 현재 모드(0=8색/1=16색) × 보드 cf(=conv BUILD) 불일치 판정. 8색 모드는 cf 2/3, 16색 모드는 cf 0/1일 때 true. 펌웨어 cf 미수신(null)=판정 불가로 false.</summary>
    [Obsolete("cf=빌드 상한이라 현재 모드(H5)와의 불일치 판정은 의미 부적합 — 프로덕션 미사용(2026-06-15). 진짜 유효한 경고(현재 모드 > 상한)가 필요하면 재설계 후 재활성화. 16C 빌드 선판단은 SettingsViewModel.ShouldWarn16CBuildMismatch가 담당.")]
    public static bool IsColorModeMismatch(int colorMode, TextImageColorFormat? boardCf) => colorMode switch
    {
        0 => boardCf is TextImageColorFormat.Rgb565 or TextImageColorFormat.Rgb888,
        1 => boardCf is TextImageColorFormat.Bgr233 or TextImageColorFormat.Rgb332,
        _ => false,
    };
}
