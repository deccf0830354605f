namespace BriteRio.Protocol;

/// <summary>GALTAVEL-NET v1(텍스트·ASCII) 명령어 상수·집합 — `_docs/briterio.md` §3 정합.</summary>
public static class GaltavelNetV1Command
{
    /// <summary>
    /// These strings go onto the wire as ASCII bytes, so changing one changes the protocol.
    /// </summary>
    public const string Searching = "SEARCHING GALTAVEL";
    public const string DiscoverResponse = "GALTAVEL";
    public const string Sett = "SETT";
    public const string Reset = "RESET";
    public const string InfoWrite = "INFO_W";
    public const string InfoRead = "INFO_R";

    /// <summary>등록된 모든 v1 명령어.</summary>
    public static readonly IReadOnlyList<string> All = new[] { Searching, Sett, Reset, InfoWrite, InfoRead };

    /// <summary>파괴 명령어 — SETT / RESET / INFO_W. UI에서 PSK 게이트 대상.</summary>
    public static readonly IReadOnlySet<string> Destructive = new HashSet<string> { Sett, Reset, InfoWrite };
}
