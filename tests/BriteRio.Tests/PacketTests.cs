using System.Text;
using BriteRio.Model;
using BriteRio.Protocol;

namespace BriteRio.Tests;

public class PacketBuilderTests
{
    /// <summary>
    /// The encoding is taken from the provider instance directly, so no global
    /// Encoding.RegisterProvider call is needed.
    /// </summary>
    private static readonly Encoding EucKr = CodePagesEncodingProvider.Instance.GetEncoding(949)!;

    [Fact]
    public void BuildAscii_AppendsBccOverWholeFrame()
    {
        // The two BCC characters follow "!]", and the check covers the whole frame, so inserting
        // "/C3123/C6" changes it from 33 to 42.
        Assert.Equal("![010ABCD!]33"u8.ToArray(), PacketBuilder.BuildAscii('0', '1', "0", "ABCD"));
        Assert.Equal("![010/C3123/C6ABC!]42"u8.ToArray(), PacketBuilder.BuildAscii('0', '1', "0", "/C3123/C6ABC"));
        // This overload writes "00" and appends no BCC.
        Assert.Equal("![000AB!]"u8.ToArray(), PacketBuilder.BuildAscii("0", "AB"));
    }

    [Fact]
    public void BuildAsciiMixed_WritesTextBytesAsGiven()
    {
        var packet = PacketBuilder.BuildAsciiMixed("0", "/C3", EucKr.GetBytes("가"));
        // The caller's bytes go out untouched, with no re-encoding.
        Assert.Equal("![000/C3"u8.ToArray().Concat(new byte[] { 0xB0, 0xA1 }).Concat("!]"u8.ToArray()), packet);
    }

    [Fact]
    public void BuildHex_FramesAndDoublesDle()
    {
        var packet = PacketBuilder.BuildHex(HexCommand.DisplayMessage, new byte[] { 0x10, 0x01 });
        // The payload's 0x10 is doubled so it cannot be read as the DLE that opens and closes the
        // frame.
        Assert.Equal(new byte[] { 0x10, 0x02, 0x00, 0x00, 0x02, 0x94, 0x10, 0x10, 0x01, 0x10, 0x03 }, packet);
    }
}

public class MessagePayloadBuilderTests
{
    private static DisplayMessageSpec Spec(string text, CharCode code = CharCode.EucKrCommon, int[]? colors = null,
        FontGroup group = FontGroup.Group0) => new(
        new DisplayMessageHeader(1, 2, 3, 4, code, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16),
        new TextRun(text, colors is null ? null : new NormalizedCharColors(text, colors), DefaultFg: 1, DefaultBg: 2),
        group);

    private static byte[] Body(DisplayMessageSpec spec) => MessagePayloadBuilder.Build(spec)[16..];

    [Fact]
    public void Build_WritesHeaderThenEucKrBody()
    {
        var payload = MessagePayloadBuilder.Build(Spec("가A", group: FontGroup.Group1));
        // The sixteen header fields are written in constructor order, with EucKrCommon written as
        // 0.
        Assert.Equal(new byte[] { 1, 2, 3, 4, 0, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 }, payload[..16]);
        Assert.Equal(new byte[] { 0x22, 0x00, 0x22, 0xB0, 0xA1, 0x41 }, payload[16..]);
    }

    [Fact]
    public void Build_Utf16BeAndEmptyText()
    {
        Assert.Equal(new byte[] { 0x21, 0x00, 0x21, 0x00, 0x00, 0x41, 0xAC, 0x00 }, Body(Spec("A가", CharCode.Utf16Be)));
        // Empty text yields only the 16-byte header.
        Assert.Equal(16, MessagePayloadBuilder.Build(Spec("")).Length);
    }

    [Fact]
    public void Build_ExpandsUserFontEscapes()
    {
        // "^[41^]" inserts byte 0x41 itself, and ';' separates bytes inside one escape.
        Assert.Equal(new byte[] { 0x21, 0x21, 0x58, 0x41 }, Body(Spec("X^[41^]")));
        Assert.Equal(new byte[] { 0x21, 0x00, 0xB0, 0xA1 }, Body(Spec("^[B0;A1^]")));
        // An unterminated "^[" stays literal as '^' and '['.
        Assert.Equal(new byte[] { 0x21, 0x21, 0x5E, 0x5B }, Body(Spec("^[")));
    }

    [Fact]
    public void ReconstructWithEscapeFallback_GivesEveryCharOfAnEscapeItsColour()
    {
        Assert.True(UserFontEscape.TryReconstructWithEscapeFallback([1, 2], "^A"u8, 2, out var text, out var colors, out _));
        // Byte 0x5E would start an escape, so it is written back as the six-character escape
        // "^[5E^]". All six characters take that byte's colour 1.
        Assert.Equal("^[5E^]A", text);
        Assert.Equal(new byte[] { 1, 1, 1, 1, 1, 1, 2 }, colors);
    }

    [Fact]
    public void Build_UsesLowNibbleOfCharColors_AndRefusesWideCodes()
    {
        // Only the low nibble of each colour reaches the wire (0x13 becomes 3).
        Assert.Equal(new byte[] { 0x25, 0x23, 0x41, 0x42 }, Body(Spec("AB", colors: [5, 0x13])));
        // A colour above a byte throws.
        Assert.Throws<InvalidOperationException>(() => MessagePayloadBuilder.Build(Spec("AB", colors: [1, 0x100])));
    }
}
