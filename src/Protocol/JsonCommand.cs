using System.Text.Encodings.Web;
using System.Text.Json;

namespace BriteRio.Protocol;

/// <summary>
/// JSON 기반 전광판 명령(<c>H0 / K0 / L4 / P6</c>)의 송신 JSON 생성 · 응답 파싱을 담당합니다.
/// </summary>
/// <remarks>
/// <para>
/// 응답 JSON 은 <c>ParseXxxResponse</c> 메서드로 해당 응답 DTO 로 역직렬화되며, 실패 시 <c>null</c> 이 반환됩니다.
/// </para>
/// <para>
/// 직렬화 옵션:
/// <list type="bullet">
///   <item><see cref="JavaScriptEncoder.UnsafeRelaxedJsonEscaping"/> 로 <c>[</c>, <c>]</c> 등이
///         <c>\u005B</c>, <c>\u005D</c> 로 이스케이프되지 않도록 합니다.</item>
///   <item><see cref="JsonSerializerOptions.WriteIndented"/> 를 비활성화 (한 줄 JSON).</item>
///   <item>기본 <c>PropertyNamingPolicy = null</c> 로 필드명(<c>W</c>, <c>H</c>, <c>Layout</c>, <c>Date</c>, <c>Day</c>,
///         <c>Time</c>, <c>Fonts</c>, <c>Version</c>, <c>Dbg</c>, <c>Fn10</c>, <c>Fn4</c>, <c>B232</c>, <c>Bttl</c>, <c>B485</c>, <c>Opt</c>) 을 그대로 유지합니다.</item>
/// </list>
/// </para>
/// </remarks>
public static class JsonCommand
{
    /// <summary>
    /// JSON 명령용 기본 직렬화 옵션입니다.
    /// </summary>
    public static readonly JsonSerializerOptions DefaultOptions = new()
    {
        WriteIndented = false,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    /// <summary>
    /// 전광판 크기 설정용 JSON 입력을 만듭니다 (<c>H0</c>).
    /// </summary>
    /// <param name="w">폭.</param>
    /// <param name="h">높이.</param>
    /// <param name="layout">레이아웃 모드; 기본 <c>0</c>.</param>
    public static string BuildH0Input(int w, int h, int layout = 0)
    {
        // Property names are kept as written because no naming policy is set, e.g. W=64, H=32
        // gives {"W":64,"H":32,"Layout":0}.
        return JsonSerializer.Serialize(new { W = w, H = h, Layout = layout }, DefaultOptions);
    }

    /// <summary>
    /// 시계 동기화용 JSON 입력을 만듭니다 (<c>K0</c>).
    /// </summary>
    /// <param name="date">날짜 문자열.</param>
    /// <param name="day">요일 값.</param>
    /// <param name="time">시각 문자열.</param>
    public static string BuildK0Input(string date, int day, string time)
    {
        // Date and time strings are passed through unchanged; their format is up to the caller.
        return JsonSerializer.Serialize(new { Date = date, Day = day, Time = time }, DefaultOptions);
    }

    /// <summary>
    /// 사용자 폰트 선택용 JSON 입력을 만듭니다 (<c>L4</c>).
    /// </summary>
    /// <param name="fonts">ASCII 폰트 슬롯명 1~2개(각 107바이트 이하).</param>
    public static string BuildL4Input(IEnumerable<string> fonts)
    {
        // Enumerates a lazy sequence only once; an input that is already a list is used as is, so
        // the count check and the serialized array see the same items.
        var list = fonts as IReadOnlyList<string> ?? fonts.ToList();
        // The board accepts one or two font slots; zero or three or more are rejected before any
        // JSON is produced.
        if (list.Count is < 1 or > 2) throw new ArgumentException("fonts는 1~2개 이어야 합니다.", nameof(fonts));
        foreach (var f in list)
        {
            // Rejects anything above 0x7F first, so the byte count that follows is a true length
            // rather than one where each non-ASCII char has become a single '?'.
            if (f.Any(c => c > 0x7F))
                throw new ArgumentException($"fonts 항목 '{f}'에 비ASCII 문자가 포함되어 있습니다. 폰트 슬롯명은 영문만 허용됩니다.", nameof(fonts));
            // With only ASCII left, the byte count equals the character count, so a 107-char name
            // passes and a 108-char name throws.
            if (System.Text.Encoding.ASCII.GetByteCount(f) > 107)
                throw new ArgumentException($"fonts 항목 '{f}'이 107 ASCII 바이트를 초과합니다.", nameof(fonts));
        }
        // The property name comes from the anonymous type, so the output looks like
        // {"Fonts":["A","B"]} with no indentation and no escaping of brackets.
        return JsonSerializer.Serialize(new { Fonts = list }, DefaultOptions);
    }

    /// <summary>
    /// 전광판 설정용 JSON 입력을 만듭니다 (<c>P6</c>).
    /// </summary>
    /// <param name="version">버전.</param>
    /// <param name="dbg">디버그 문자열.</param>
    /// <param name="fn10">폰트 설정 1.</param>
    /// <param name="fn4">폰트 설정 2.</param>
    /// <param name="b232">RS-232 baud.</param>
    /// <param name="bttl">TTL baud.</param>
    /// <param name="b485">RS-485 baud.</param>
    /// <param name="opt">옵션 문자열.</param>
    public static string BuildP6Input(int version, string dbg, int fn10, int fn4, int b232, int bttl, int b485, string opt)
    {
        // Null dbg or opt strings are written as JSON null rather than being left out.
        return JsonSerializer.Serialize(new { Version = version, Dbg = dbg, Fn10 = fn10, Fn4 = fn4, B232 = b232, Bttl = bttl, B485 = b485, Opt = opt }, DefaultOptions);
    }

    /// <summary>
    /// <c>M2</c> 응답 JSON 을 <see cref="M2Response"/> DTO 로 역직렬화합니다.
    /// 실패 시 <c>null</c>.
    /// </summary>
    public static M2Response? ParseM2Response(string json) => TryDeserialize<M2Response>(json);

    /// <summary>
    /// <c>Q1</c> 응답 JSON 을 <see cref="Q1Response"/> DTO 로 역직렬화합니다.
    /// 실패 시 <c>null</c>.
    /// </summary>
    public static Q1Response? ParseQ1Response(string json) => TryDeserialize<Q1Response>(json);

    /// <summary>
    /// <c>R1</c> 응답 JSON 을 <see cref="R1Response"/> DTO 로 역직렬화합니다.
    /// 실패 시 <c>null</c>.
    /// </summary>
    public static R1Response? ParseR1Response(string json) => TryDeserialize<R1Response>(json);

    /// <summary>
    /// <c>S2</c> 응답 JSON 을 <see cref="S2Response"/> DTO 로 역직렬화합니다.
    /// 실패 시 <c>null</c>.
    /// </summary>
    public static S2Response? ParseS2Response(string json) => TryDeserialize<S2Response>(json);

    /// <summary>
    /// <c>P7</c> 응답 JSON 을 <see cref="P7Response"/> DTO 로 역직렬화합니다.
    /// 실패 시 <c>null</c>.
    /// </summary>
    public static P7Response? ParseP7Response(string json) => TryDeserialize<P7Response>(json);

    /// <summary>
    /// <c>X2</c> 응답 JSON 을 <see cref="X2Response"/> DTO 로 역직렬화합니다.
    /// 실패 시 <c>null</c>.
    /// </summary>
    public static X2Response? ParseX2Response(string json) => TryDeserialize<X2Response>(json);

    /// <summary>
    /// <c>NF</c> 응답 JSON 을 <see cref="NfResponse"/> DTO 로 역직렬화합니다.
    /// 실패 시 <c>null</c>.
    /// </summary>
    public static NfResponse? ParseNfResponse(string json) => TryDeserialize<NfResponse>(json);

    /// <summary>
    /// <c>H1</c> 응답 JSON 을 <see cref="H1Response"/> DTO 로 역직렬화합니다.
    /// 실패 시 <c>null</c>.
    /// </summary>
    public static H1Response? ParseH1Response(string json) => TryDeserialize<H1Response>(json);

    /// <summary>
    /// <c>K1</c> 응답 JSON 을 <see cref="K1Response"/> DTO 로 역직렬화합니다.
    /// 실패 시 <c>null</c>.
    /// </summary>
    public static K1Response? ParseK1Response(string json) => TryDeserialize<K1Response>(json);

    /// <summary>
    /// Only JsonException becomes null; a null json argument still throws ArgumentNullException to
    /// the caller.
    /// </summary>
    private static T? TryDeserialize<T>(string json) where T : class
    {
        try
        {
            // Input of "null" also comes back as null, so callers cannot tell it apart from a
            // failed parse.
            return JsonSerializer.Deserialize<T>(json, DefaultOptions);
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
