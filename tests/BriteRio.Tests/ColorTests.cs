using BriteRio.Model;
using BriteRio.Protocol;

namespace BriteRio.Tests;

public class CharColorCodecTests
{
    [Fact]
    public void Normalize_ReplacesLineBreaksAndFillsWithFallback()
    {
        // "\r\n" collapses to one space, so six characters become five ("BD NA"). The two given
        // colours are used, and the last three positions take the fallback 7.
        var normalized = CharColorCodec.Normalize("BD\r\nNA", [1, 2], 7);
        Assert.Equal("BD NA", normalized.Text);
        Assert.Equal([1, 2, 7, 7, 7], normalized.Colors);
        // Surplus colours are cut to the text length. Null colours give the fallback for every
        // character.
        Assert.Equal([1, 2], CharColorCodec.Normalize("AB", [1, 2, 3], 7).Colors);
        Assert.Equal([7, 7], CharColorCodec.Normalize("AB", null, 7).Colors);
    }

    [Fact]
    public void Compress_NullWhenUniform_WholeArrayOtherwise()
    {
        // A run whose colours all equal the default compresses to null. A mixed run returns the
        // very same array instance (Assert.Same), not a copy.
        Assert.Null(CharColorCodec.Compress(new NormalizedCharColors("AB", [3, 3]), 3));
        var mixed = new NormalizedCharColors("AB", [3, 4]);
        Assert.Same(mixed.Colors, CharColorCodec.Compress(mixed, 3)!.Value.Colors);
    }

    [Fact]
    public void FromFgDigitString_RepeatsLastDigit()
    {
        // Missing digits repeat the last one, so "12" over four characters gives 1,2,2,2. A null
        // digit string gives 0 throughout.
        Assert.Equal([1, 2, 2, 2], CharColorCodec.FromFgDigitString("ABCD", "12").Colors);
        Assert.Equal([0, 0], CharColorCodec.FromFgDigitString("AB", null).Colors);
    }
}

public class ColorFormatNegotiationTests
{
    [Fact]
    public void ParseNkCf_ReadsNamesAndDigits()
    {
        // Surrounding spaces are trimmed. Both the "rgb:888" name and the digit "3" map to Rgb888,
        // while "4" and null give null.
        Assert.Equal(TextImageColorFormat.Rgb888, ColorFormatNegotiation.ParseNkCf(" rgb:888 "));
        Assert.Equal(TextImageColorFormat.Rgb888, ColorFormatNegotiation.ParseNkCf("3"));
        Assert.Equal(TextImageColorFormat.Bgr233, ColorFormatNegotiation.ParseNkCf("0"));
        Assert.Null(ColorFormatNegotiation.ParseNkCf("4"));
        Assert.Null(ColorFormatNegotiation.ParseNkCf(null));
    }

#pragma warning disable CS0618 // obsolete, but still a public call
    [Fact]
    public void IsColorModeMismatch_BothModes()
    {
        // The result depends on both the mode and the format: mode 0 accepts Rgb332 but not
        // Rgb565. A null format is no mismatch in mode 1.
        Assert.True(ColorFormatNegotiation.IsColorModeMismatch(0, TextImageColorFormat.Rgb565));
        Assert.False(ColorFormatNegotiation.IsColorModeMismatch(0, TextImageColorFormat.Rgb332));
        Assert.True(ColorFormatNegotiation.IsColorModeMismatch(1, TextImageColorFormat.Bgr233));
        Assert.False(ColorFormatNegotiation.IsColorModeMismatch(1, null));
        Assert.False(ColorFormatNegotiation.IsColorModeMismatch(2, TextImageColorFormat.Rgb888));
    }
#pragma warning restore CS0618
}

public class DisplayMessageSpecWireCanonicalizerTests
{
    private static DisplayMessageSpec Spec(string text, int[]? colors, byte fg, byte bg = 2, FontGroup group = FontGroup.Group1) => new(
        new DisplayMessageHeader(0, 0, 99, 1, CharCode.EucKrCommon, 3, 1, 1, 0, 20, 2, 0, 0, 0, 0, 0),
        new TextRun(text, colors is null ? null : new NormalizedCharColors(text, colors), fg, bg),
        group);

    [Fact]
    public void Canonicalize_CollapsesUniformRunToScalar()
    {
        // Colours are cut to their low three bits: 11 becomes 3 and the background 10 becomes 2.
        // That leaves the run uniform, so it collapses to a scalar fg/bg.
        var run = DisplayMessageSpecWireCanonicalizer.CanonicalizeForRoundTrip(Spec("AB", [11, 3], fg: 3, bg: 10)).Run;
        Assert.Null(run.CharColors);
        Assert.Equal((3, 2), (run.DefaultFg, run.DefaultBg));
    }

    [Fact]
    public void Canonicalize_KeepsMaskedColorsOfMixedRun()
    {
        var run = DisplayMessageSpecWireCanonicalizer.CanonicalizeForRoundTrip(Spec("AB", [9, 2], fg: 2)).Run;
        Assert.Equal([1, 2], run.CharColors!.Value.Colors);
        // Colour 9 becomes 1. The mixed run's default foreground follows the first character (1),
        // not the fg 2 passed in.
        Assert.Equal(1, run.DefaultFg);
    }

    [Fact]
    public void Canonicalize_EmptyTextForcesGroup0_AndRefusesWideCodes()
    {
        // Empty text overrides the requested group with Group0 and zeroes both colours.
        var spec = DisplayMessageSpecWireCanonicalizer.CanonicalizeForRoundTrip(Spec("", null, fg: 3, group: FontGroup.Group2));
        Assert.Equal(FontGroup.Group0, spec.FontGroup);
        Assert.Equal((0, 0), (spec.Run.DefaultFg, spec.Run.DefaultBg));
        // 256 does not fit a byte, so the call throws instead of truncating.
        Assert.Throws<InvalidOperationException>(() =>
            DisplayMessageSpecWireCanonicalizer.CanonicalizeForRoundTrip(Spec("AB", [256, 1], fg: 1)));
    }
}
