using System;
using BriteRio.Protocol;

namespace BriteRio.Model;

/// <summary>
/// Transport-level message header fields.
/// </summary>
public record DisplayMessageHeader(
    byte MsgType,
    byte Section,
    byte DisplayControl,
    byte DisplayMethod,
    CharCode CharCode,
    byte FontSize,
    byte EffectIn,
    byte EffectOut,
    byte Reserved,
    byte Speed,
    byte HoldTime,
    byte XStart,
    byte YStart,
    byte XEnd,
    byte YEnd,
    byte BgImage
);

/// <summary>
/// Text payload (separate from header encoding/serialization).
/// Default Fg / Bg give the colors used when per-character color metadata is absent.
/// </summary>
public record TextRun(
    string Text,
    NormalizedCharColors? CharColors = null,
    byte DefaultFg = 1,
    byte DefaultBg = 2
);

/// <summary>
/// Fully explicit model of a display message: header, text run and font group.
/// </summary>
public record DisplayMessageSpec(
    DisplayMessageHeader Header,
    TextRun Run,
    FontGroup FontGroup
);

/// <summary>
/// Structural comparison for regression tests.
/// Character colors are compared through their normalized equivalence rather than strict equality.
/// </summary>
public static class DisplayMessageSpecStructuralComparer
{
    /// <summary>
    /// Two nulls count as equivalent; one null against a non-null spec does not.
    /// </summary>
    public static bool EquivalentTo(
        this DisplayMessageSpec a,
        DisplayMessageSpec b
    )
    {
        if (ReferenceEquals(a, b)) return true;
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;

        // Header and run are checked structurally, but the font group uses its own == operator; a
        // cheaper check first stops the evaluation early on a mismatch.
        return a.Header.EquivalentTo(b.Header) &&
               a.FontGroup == b.FontGroup &&
               RunsEquivalent(a.Run, b.Run);
    }

    public static bool EquivalentTo(
        this DisplayMessageHeader a,
        DisplayMessageHeader b
    )
    {
        if (ReferenceEquals(a, b)) return true;
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
        // Positional records compare every field, including Reserved, so two headers differing
        // only in that byte are not equivalent.
        return a == b; // immutable record => value equality
    }

    public static bool EquivalentTo(
        this TextRun a,
        TextRun b
    )
    {
        return RunsEquivalent(a, b);
    }

    /// <summary>
    /// The null checks cover both arguments, since the public extension can be called on a null
    /// run.
    /// </summary>
    private static bool RunsEquivalent(TextRun a, TextRun? b)
    {
        if (ReferenceEquals(a, b)) return true;
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;

        // Text is compared ordinally, so case or culture differences count as a mismatch; colours
        // go through normalized equivalence rather than record equality.
        return string.Equals(a.Text, b.Text, StringComparison.Ordinal) &&
               NormalizedCharColorsEquivalence.EquivalentTo(a.CharColors, b.CharColors) &&
               a.DefaultFg == b.DefaultFg &&
               a.DefaultBg == b.DefaultBg;
    }
}
