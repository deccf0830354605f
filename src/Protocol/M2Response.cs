using System.Text.Json.Serialization;

namespace BriteRio.Protocol;

/// <summary>M2 응답 — 버전·날짜.</summary>
public sealed record M2Response(
    [property: JsonPropertyName("v")] string Version,
    [property: JsonPropertyName("date")] string Date
);
