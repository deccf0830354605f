using System.Text.RegularExpressions;

namespace BriteRio.Model;

/// <summary>
/// GALTAVEL board model. Parses the GALTAVEL\d+? pattern to extract size modules and determine support for extension features.
/// </summary>
/// <param name="FullName">e.g. "GALTAVEL720C"</param>
/// <param name="Number">Parsed number part (e.g. 720)</param>
/// <param name="Suffix">Suffix (e.g. "C", null possible)</param>
public sealed record BoardModel(string FullName, int Number, string? Suffix = null)
{
    /// <summary>
    /// The match is unanchored, so "xGALTAVEL720Cy" parses; only one uppercase letter is taken as
    /// suffix.
    /// </summary>
    private static readonly Regex ModelRegex = new(@"GALTAVEL(?<num>\d+)(?<suffix>[A-Z])?", RegexOptions.Compiled);

    /// <summary>
    /// Parses a string like "GALTAVEL720C" and creates a BoardModel.
    /// Returns null if not a GALTAVEL model.
    /// </summary>
    public static BoardModel? TryParse(string text)
    {
        if (string.IsNullOrEmpty(text))
            return null;

        var match = ModelRegex.Match(text);
        if (!match.Success)
            return null;

        var numStr = match.Groups["num"].Value;
        // A digit run too long for int is rejected rather than thrown.
        if (!int.TryParse(numStr, out var num))
            return null;

        var suffix = match.Groups["suffix"].Success ? match.Groups["suffix"].Value : null;
        // The name is rebuilt from the parsed number, so "GALTAVEL0720" becomes "GALTAVEL720" and any text
        // around the match is dropped.
        var fullName = suffix != null ? $"GALTAVEL{num}{suffix}" : $"GALTAVEL{num}";
        return new BoardModel(fullName, num, suffix);
    }

    /// <summary>
    /// Whether it supports new protocol galtavel extensions (galtavel 700+).
    /// </summary>
    public bool IsNewProtocolEligible => Number >= 700;

    /// <summary>
    /// Whether HDMI output is supported (galtavel 840/880 only).
    /// </summary>
    public bool SupportsHdmi => Number is 840 or 880;

    /// <summary>
    /// Whether extended storage DEVn/IMAn etc is supported.
    /// </summary>
    public bool SupportsExtendedStorage => Number >= 700;

    public override string ToString() => FullName;
}
