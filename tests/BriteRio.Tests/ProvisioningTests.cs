using System.Text;
using BriteRio.Model;
using BriteRio.Protocol;
using BriteRio.Provisioning;

namespace BriteRio.Tests;

public class DisplayTextBuilderTests
{
    /// <summary>
    /// Latin1 maps every byte to exactly one character, so non-ASCII packet bytes survive the
    /// string comparison.
    /// </summary>
    private static string Ascii(byte[] packet) => Encoding.Latin1.GetString(packet);

    [Fact]
    public void Build_DefaultRequest()
    {
        var result = DisplayTextBuilder.Build(new DisplayTextRequest { Text = "Hello" });
        Assert.Equal("![000/P0000/D9901/F0003/E0101/S2002/X0000/Y0000/B000/C3/G0/T0Hello!]", Ascii(result.PacketBytes));
        Assert.Equal("0", result.MessageType);
    }

    [Fact]
    public void Build_PageRequestWithEffectsCoordinatesAndBcc()
    {
        var request = new DisplayTextRequest
        {
            Kind = DisplayTextKind.Page, PageNumber = 3, Address = '1', UseBcc = true, Text = "Hi",
            EnterEffect = "scroll_left", ExitEffect = "wipe", ExitDirection = "up",
            XStart = 16, XEnd = 64, YEnd = 32, ForegroundColor = "red", BackgroundColor = "blue",
        };

        var result = DisplayTextBuilder.Build(request);

        // Coordinates are written in units of four pixels: XStart 16 becomes 04, XEnd 64 becomes
        // 16 and YEnd 32 becomes 08. BCC adds the trailing "62".
        Assert.Equal("![111/P0300/D9901/F0003/E0614/S2002/X0416/Y0008/B000/C1/G4/T0Hi!]62", Ascii(result.PacketBytes));
        Assert.Equal("1", result.MessageType);
        // ToSpec must describe the same message that Build encoded.
        Assert.True(DisplayTextBuilder.ToSpec(request).EquivalentTo(result.Spec));
    }

    [Fact]
    public void Build_PerCharacterColors()
    {
        var result = DisplayTextBuilder.Build(new DisplayTextRequest { Text = "AB", CharColors = ["red", "C"] });
        // Each character gets its own /C code, and both a colour name ("red" becomes 1) and a raw
        // code ("C") are accepted.
        Assert.EndsWith("/T0/C1A/CCB!]", Ascii(result.PacketBytes));
    }

    [Fact]
    public void Build_EscapesSlash_AndUtf16Text()
    {
        // A literal '/' is doubled, because a single slash would start a command field.
        Assert.Equal("a//b", DisplayTextBuilder.ToSpec(new DisplayTextRequest { Text = "a/b" }).Run.Text);
        var packet = DisplayTextBuilder.Build(new DisplayTextRequest { Text = "가", Encoding = CharCode.Utf16Be }).PacketBytes;
        // UTF-16BE text bytes sit unchanged just before the closing "!]".
        Assert.Equal(new byte[] { 0xAC, 0x00, (byte)'!', (byte)']' }, packet[^4..]);
    }

    [Fact]
    public void Build_RefusesInvalidRequests()
    {
        // "![" inside the text is refused, since it would open a new frame.
        Assert.Throws<ArgumentException>(() => DisplayTextBuilder.Build(new DisplayTextRequest { Text = "a![b" }));
        Assert.Throws<ArgumentOutOfRangeException>(() => DisplayTextBuilder.Build(new DisplayTextRequest { ForegroundColor = "pink" }));
        Assert.Throws<ArgumentOutOfRangeException>(() => DisplayTextBuilder.Build(new DisplayTextRequest { EnterEffect = "move", EnterDirection = "none" }));
        Assert.Throws<ArgumentOutOfRangeException>(() => DisplayTextBuilder.Build(new DisplayTextRequest { RepeatCount = 15 }));
        // An XStart of 6 is refused, because it is not a multiple of four pixels.
        Assert.Throws<ArgumentOutOfRangeException>(() => DisplayTextBuilder.Build(new DisplayTextRequest { XStart = 6 }));
        Assert.Throws<ArgumentOutOfRangeException>(() => DisplayTextBuilder.Build(
            new DisplayTextRequest { Text = "A", CharColors = ["red"], Encoding = CharCode.Utf16Be }));
        // Three colours for "a/b" are refused, although they match the three typed characters.
        Assert.Throws<ArgumentOutOfRangeException>(() => DisplayTextBuilder.Build(new DisplayTextRequest { Text = "a/b", CharColors = ["1", "2", "3"] }));
    }
}

public class LegacyBgpBuilderTests
{
    [Fact]
    public void Build_WritesEntries()
    {
        var result = LegacyBgpBuilder.Build(new LegacyBgpRequest
        {
            Items =
            [
                new LegacyBgpItem { FileName = @"dir/안내.dat", FileType = 2, FormKind = 3, EnterEffect = "wipe", EnterDirection = "left",
                    Speed = 255, HoldIndex = 4, BackgroundImageNo = 300 },
                new LegacyBgpItem { FileName = "b.dat", Enabled = false, ModuleCols = 9, EnterEffect = "12", ExitEffect = "move", ExitDirection = "7" },
            ],
        });

        // Each entry takes 288 bytes, so two entries give 576.
        Assert.Equal((2, 576), (result.EntryCount, result.BgpBytes.Length));
        var e = result.BgpBytes.AsSpan(0, 288);
        Assert.Equal((1, 2), (e[12], e[13]));
        // The directory part is dropped, and the Hangul file name is written in EUC-KR with a
        // trailing NUL.
        Assert.Equal(new byte[] { 0xBE, 0xC8, 0xB3, 0xBB, (byte)'.', (byte)'d', (byte)'a', (byte)'t', 0 }, e.Slice(15, 9).ToArray());
        Assert.Equal(new byte[] { 3, 0, 0, 0, 6, 0, 0, 0, 3, 5 }, e.Slice(215, 10).ToArray());
        // Exit effect and direction left unset are written as 0xFF.
        Assert.Equal((0xFF, 0xFF), (e[229], e[230]));
        Assert.Equal(new byte[] { 255, 0, 0, 0, 4 }, e.Slice(239, 5).ToArray());
        // Background image 300 is stored little-endian as 0x2C 0x01.
        Assert.Equal(new byte[] { 0x2C, 0x01, 0, 0 }, e.Slice(271, 4).ToArray());

        var f = result.BgpBytes.AsSpan(288);
        // A disabled item writes 0 at offset 12. Effect names ("move") and numeric strings ("12",
        // "7") are both accepted.
        Assert.Equal((0, 9, 12, 2, 7), (f[12], f[219], f[223], f[229], f[230]));
    }

    [Fact]
    public void Build_RefusesBadRequests()
    {
        Assert.Throws<ArgumentException>(() => LegacyBgpBuilder.Build(new LegacyBgpRequest()));
        // A file name that is blank after its directory is refused.
        Assert.Throws<ArgumentException>(() => LegacyBgpBuilder.Build(new LegacyBgpRequest { Items = [new LegacyBgpItem { FileName = "dir/ " }] }));
        Assert.Throws<ArgumentOutOfRangeException>(() => LegacyBgpBuilder.Build(
            new LegacyBgpRequest { Items = [new LegacyBgpItem { FileName = "a", ExitEffect = "sparkle" }] }));
    }
}

public class LegacyDatBuilderTests
{
    [Fact]
    public void BuildFromRgb888_PacksPixelsBehindHeader()
    {
        var rgb888 = new byte[16 * 16 * 3];
        rgb888[0] = 0xFF;                       // red
        rgb888[5] = 0xFF;                       // blue
        rgb888.AsSpan(6, 3).Fill(0xFF);         // white
        rgb888[9] = 0x80; rgb888[10] = 0x40;    // 0x80 red, 0x40 green

        var result = LegacyDatBuilder.BuildFromRgb888(16, 16, rgb888);

        Assert.Equal(256, result.Rgb332.Length);
        // Packing keeps the top three bits of red and green and the top two of blue. For (0x80,
        // 0x40, 0): 0x80 + 0x08 = 0x88, and white gives 0xFF.
        Assert.Equal(new byte[] { 0xE0, 0x03, 0xFF, 0x88, 0x00 }, result.Rgb332[..5]);
        Assert.Equal(new byte[] { 16, 0, 16, 0, 3, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, result.HeaderBytes);
        // The file is the 16-byte header immediately followed by the pixel bytes.
        Assert.Equal(result.HeaderBytes.Concat(result.Rgb332), result.DatBytes);
    }

    [Fact]
    public void Build_CopiesRgb332_AndCountsFrames()
    {
        var rgb332 = new byte[32 * 16 * 2];
        rgb332[0] = 0x1C;
        var result = LegacyDatBuilder.Build(new LegacyDatRequest { Width = 32, Height = 16, FrameCount = 2, Rgb332 = rgb332 });
        // Changing the input afterwards leaves the result unchanged, so Build copies the pixel
        // array.
        rgb332[0] = 0;

        Assert.Equal(0x1C, result.Rgb332[0]);
        Assert.Equal((32, 2), (result.HeaderBytes[0], result.HeaderBytes[6]));
        // 32 × 16 × 2 frames = 1024 pixel bytes plus the 16-byte header.
        Assert.Equal(16 + 1024, result.DatBytes.Length);
    }

    [Fact]
    public void Build_RefusesBadRequests()
    {
        Assert.Throws<ArgumentOutOfRangeException>(() => LegacyDatBuilder.BuildFromRgb332(40, 32, new byte[40 * 32]));
        // Exactly one pixel source must be given; both or neither throw.
        Assert.Throws<ArgumentException>(() => LegacyDatBuilder.Build(
            new LegacyDatRequest { Width = 16, Height = 16, Rgb332 = new byte[256], Rgb888 = new byte[768] }));
        Assert.Throws<ArgumentException>(() => LegacyDatBuilder.Build(new LegacyDatRequest { Width = 16, Height = 16 }));
        // RGB888 input must hold width × height × 3 bytes.
        Assert.Throws<ArgumentException>(() => LegacyDatBuilder.BuildFromRgb888(16, 16, new byte[256]));
    }
}

public class PageControlBuilderTests
{
    private static string Ascii(byte[] packet) => Encoding.ASCII.GetString(packet);

    [Fact]
    public void Builds_PageCommands()
    {
        Assert.Equal("![006003!]", Ascii(PageControlBuilder.BuildSetPageCount(3)));
        Assert.Equal("![006199!]", Ascii(PageControlBuilder.BuildDeletePage()));
        // Page numbers are written one lower, so page 5 becomes "04". The no-argument form writes
        // "99".
        Assert.Equal("![006104!]", Ascii(PageControlBuilder.BuildDeletePage(5)));
        Assert.Equal("![0062Y!]", Ascii(PageControlBuilder.BuildSectionEffectMode(PageSectionEffectMode.Individual)));
        Assert.Equal("![0062N!]", Ascii(PageControlBuilder.BuildSectionEffectMode(PageSectionEffectMode.Simultaneous)));
    }

    [Fact]
    public void Refuses_OutOfRangePages()
    {
        // Page 0 and page 11 are both out of range.
        Assert.Throws<ArgumentOutOfRangeException>(() => PageControlBuilder.BuildSetPageCount(0));
        Assert.Throws<ArgumentOutOfRangeException>(() => PageControlBuilder.BuildDeletePage(11));
    }
}
