using System.Text;
using BriteRio.Protocol;

namespace BriteRio.Tests;

public class GaltavelNetV1BuilderTests
{
    [Fact]
    public void BuildReset_BroadcastAndTargeted()
    {
        // With no target the reset ends in the broadcast name after two NULs. A six-byte address
        // is written as upper-case hex pairs joined by '-'.
        Assert.Equal("RESET\0\0GALTAVEL"u8.ToArray(), GaltavelNetV1Builder.BuildReset());
        Assert.Equal("RESET\0\00A-1B-2C-3D-4E-5F"u8.ToArray(),
            GaltavelNetV1Builder.BuildReset(new byte[] { 0x0A, 0x1B, 0x2C, 0x3D, 0x4E, 0x5F }));
        // Any other address length throws.
        Assert.Throws<ArgumentException>(() => GaltavelNetV1Builder.BuildReset(new byte[5]));
    }

    [Fact]
    public void BuildSett_And_InfoWrite_CheckPayloadLength()
    {
        // 218 payload bytes after the 4-byte "SETT" tag give 222, and 217 bytes are refused.
        var payload = Enumerable.Range(0, 218).Select(i => (byte)i).ToArray();
        var sett = GaltavelNetV1Builder.BuildSett(payload);
        Assert.Equal(222, sett.Length);
        Assert.Equal("SETT"u8.ToArray(), sett[..4]);
        Assert.Equal(payload, sett[4..]);
        Assert.Throws<ArgumentException>(() => GaltavelNetV1Builder.BuildSett(new byte[217]));

        // "INFO_W" is 6 bytes, so 6 + 12 = 18, and 11 bytes are refused.
        var info = GaltavelNetV1Builder.BuildInfoWrite(new byte[12]);
        Assert.Equal(18, info.Length);
        Assert.Equal("INFO_W"u8.ToArray(), info[..6]);
        Assert.Throws<ArgumentException>(() => GaltavelNetV1Builder.BuildInfoWrite(new byte[11]));
    }

    [Fact]
    public void ReadOnlyFrames_And_DiscoverResponse()
    {
        Assert.Equal("SEARCHING GALTAVEL"u8.ToArray(), GaltavelNetV1Builder.BuildSearching());
        Assert.Equal("INFO_R"u8.ToArray(), GaltavelNetV1Builder.BuildInfoRead());
        // A truncated prefix is refused, as is the probe's own "SEARCHING" text, so an echoed
        // probe is not taken as a board answer.
        Assert.True(GaltavelNetV1Builder.IsDiscoverResponse("GALTAVEL 840"u8));
        Assert.False(GaltavelNetV1Builder.IsDiscoverResponse("GALT"u8));
        Assert.False(GaltavelNetV1Builder.IsDiscoverResponse("SEARCHING"u8));
    }
}

public class GaltavelNetV2FramerTests
{
    [Fact]
    public void FrameThenDeframe_RoundTrips()
    {
        // The checksum of "123456789" pins polynomial, initial value and bit order; changing any
        // of them fails here.
        Assert.Equal(0x29B1, GaltavelNetV2Framer.Crc16("123456789"u8));

        var frame = GaltavelNetV2Framer.Frame(GaltavelNetV2Command.WriteInfo, 7, new byte[] { 0xAA, 0xBB });
        // Layout is magic 0xDB, command, sequence, a big-endian 16-bit payload length (0, 2), then
        // the payload. A big-endian CRC over all preceding bytes follows.
        Assert.Equal(new byte[] { 0xDB, 0x02, 7, 0, 2, 0xAA, 0xBB }, frame[..7]);
        var crc = GaltavelNetV2Framer.Crc16(frame.AsSpan(0, 7));
        Assert.Equal(new[] { (byte)(crc >> 8), (byte)crc }, frame[7..]);

        Assert.True(GaltavelNetV2Framer.TryDeframe(frame, out var cmd, out var seq, out var payload));
        Assert.Equal((GaltavelNetV2Command.WriteInfo, (byte)7), (cmd, seq));
        Assert.Equal(new byte[] { 0xAA, 0xBB }, payload);
    }

    [Fact]
    public void TryDeframe_RejectsDamagedFrames_And_FrameRefusesLongPayload()
    {
        var frame = GaltavelNetV2Framer.Frame(GaltavelNetV2Command.ReadInfo, 1, new byte[] { 1, 2, 3 });
        var flipped = (byte[])frame.Clone();
        // Index 6 is the last payload byte, so this flip changes only data and must be caught by
        // the CRC.
        flipped[6] ^= 0x01;
        var badMagic = (byte[])frame.Clone();
        badMagic[0] = 0xDC;

        Assert.False(GaltavelNetV2Framer.TryDeframe(flipped, out _, out _, out _));
        Assert.False(GaltavelNetV2Framer.TryDeframe(frame[..^1], out _, out _, out _));
        // A rejected frame still yields an empty payload, never null.
        Assert.False(GaltavelNetV2Framer.TryDeframe(badMagic, out _, out _, out var payload));
        Assert.Empty(payload);
        // Payloads above 128 bytes are refused when framing.
        Assert.Throws<ArgumentException>(() => GaltavelNetV2Framer.Frame(GaltavelNetV2Command.ReadInfo, 1, new byte[129]));
    }

    [Fact]
    public void ResponseFlag_And_Sets()
    {
        // Bit 0x80 marks a response, and RequestFor clears it, so 0x83 maps back to SetReboot.
        var response = (GaltavelNetV2Command)0x83;
        Assert.True(GaltavelNetV2Framer.IsResponse(response));
        Assert.False(GaltavelNetV2Framer.IsResponse(GaltavelNetV2Command.SetReboot));
        Assert.Equal(GaltavelNetV2Command.SetReboot, GaltavelNetV2Framer.RequestFor(response));
        // The set sizes are pinned, so adding a command or field to either set must be a
        // deliberate test change.
        Assert.Equal(3, GaltavelNetV2Constants.Destructive.Count);
        Assert.Contains(GaltavelNetV2Command.SetReboot, GaltavelNetV2Constants.Destructive);
        Assert.Equal(6, GaltavelNetV2FieldDestructive.ReadOnly.Count);
        Assert.Contains(GaltavelNetV2FieldId.AddrSet, GaltavelNetV2FieldDestructive.ReadOnly);
    }
}

public class DisplaySignalRegistryTests
{
    [Fact]
    public void Lookups_ByExactName()
    {
        // Lookup is by exact, case-sensitive name.
        Assert.Equal("052B111", DisplaySignalRegistry.GetAsciiCode("32D-P16D1S11"));
        Assert.Equal("00 07 49 00 20 01 11", DisplaySignalRegistry.GetHexCode("32D-P16D1S11"));
        Assert.Equal("0528171", DisplaySignalRegistry.GetAsciiCode("08D-P64D1S71"));
        // A name may have an ASCII code but no hex code.
        Assert.Null(DisplaySignalRegistry.GetHexCode("08D-P64D1S71"));
        Assert.Null(DisplaySignalRegistry.GetAsciiCode("32d-p16d1s11"));
    }
}

public class JsonCommandTests
{
    [Fact]
    public void BuildInputs_WriteExactJson()
    {
        // The JSON is compared as exact strings, so key order, key casing, spacing and a literal
        // null are all part of the contract.
        Assert.Equal("""{"W":64,"H":32,"Layout":0}""", JsonCommand.BuildH0Input(64, 32));
        Assert.Equal("""{"Date":"2026-12-14","Day":1,"Time":"03:30:00"}""", JsonCommand.BuildK0Input("2026-12-14", 1, "03:30:00"));
        Assert.Equal("""{"Version":2,"Dbg":null,"Fn10":1,"Fn4":0,"B232":9600,"Bttl":115200,"B485":19200,"Opt":"[x]"}""",
            JsonCommand.BuildP6Input(2, null!, 1, 0, 9600, 115200, 19200, "[x]"));
        Assert.Equal("""{"Fonts":["A"]}""", JsonCommand.BuildL4Input(["A"]));
        // Any IEnumerable is accepted, including a deferred query.
        Assert.Equal("""{"Fonts":["A","B"]}""", JsonCommand.BuildL4Input(new[] { "A", "B" }.Where(_ => true)));
    }

    [Fact]
    public void BuildL4Input_RefusesBadFontLists()
    {
        // Up to two fonts are allowed. 107 characters pass but 108 fail, and a short Hangul name
        // is still refused.
        JsonCommand.BuildL4Input([new string('a', 107)]);
        Assert.Throws<ArgumentException>(() => JsonCommand.BuildL4Input([]));
        Assert.Throws<ArgumentException>(() => JsonCommand.BuildL4Input(["A", "B", "C"]));
        Assert.Throws<ArgumentException>(() => JsonCommand.BuildL4Input(["굴림"]));
        Assert.Throws<ArgumentException>(() => JsonCommand.BuildL4Input([new string('a', 108)]));
    }

    [Fact]
    public void ParseResponses_ReadSamplesAndNullOnBadJson()
    {
        // Responses are read with lower-case keys, unlike the PascalCase request keys.
        Assert.Equal(new M2Response("1.2", "2026-12-14"), JsonCommand.ParseM2Response("""{"v":"1.2","date":"2026-12-14"}"""));
        Assert.Equal(new Q1Response("21.5", "40"), JsonCommand.ParseQ1Response("""{"t":"21.5","h":"40"}"""));
        Assert.Equal(new R1Response("0A-1B"), JsonCommand.ParseR1Response("""{"mac":"0A-1B"}"""));
        Assert.Equal(new S2Response(7), JsonCommand.ParseS2Response("""{"level":7}"""));
        Assert.Equal(new P7Response(2, "d", 1, 0, 9600, 115200, 19200, "o", 3, "fw1"), JsonCommand.ParseP7Response(
            """{"v":2,"dbg":"d","fn10":1,"fn4":0,"b232":9600,"bttl":115200,"b485":19200,"opt":"o","addr":3,"fw":"fw1"}"""));
        Assert.Equal(new X2Response("127.0.0.1", -60), JsonCommand.ParseX2Response("""{"ip":"127.0.0.1","rssi":-60}"""));
        Assert.Equal(new NfResponse("BEEF", true), JsonCommand.ParseNfResponse("""{"crc":"BEEF","ok":true}"""));
        Assert.Equal(new H1Response(64, 32, 1), JsonCommand.ParseH1Response("""{"w":64,"h":32,"layout":1}"""));
        Assert.Equal(new K1Response("2026-12-14", 1, "03:30"), JsonCommand.ParseK1Response("""{"date":"2026-12-14","day":1,"time":"03:30"}"""));
        // Malformed JSON returns null instead of throwing.
        Assert.Null(JsonCommand.ParseM2Response("{not json"));
    }
}

public class TextImageBuilderTests
{
    [Fact]
    public void BuildDisplayList_WritesBigEndianEntries()
    {
        var header = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
        var entries = new[]
        {
            new TextImageBuilder.DisplayListEntry(1, 3, 0x0102, 5, 6, 7, 8, 9, 10, 0x0304, 0x0506),
            new TextImageBuilder.DisplayListEntry(2, 1, 0xA0B0, 0, 0, 0, 0, 0, 0, 0, 0),
        };

        var bytes = TextImageBuilder.BuildDisplayList(2, header, entries);

        // Layout is one count byte, a 16-byte header, then 15 bytes per entry (1 + 16 + 2 × 15 =
        // 47). 16-bit fields are big-endian (0x0102 becomes 1, 2), and each entry ends in a zero
        // byte.
        Assert.Equal(47, bytes.Length);
        Assert.Equal(2, bytes[0]);
        Assert.Equal(header, bytes[1..17]);
        Assert.Equal(new byte[] { 1, 3, 1, 2, 5, 6, 7, 8, 9, 10, 3, 4, 5, 6, 0 }, bytes[17..32]);
        Assert.Equal(new byte[] { 2, 1, 0xA0, 0xB0 }, bytes[32..36]);
        // The header must be 16 bytes, and the count must match the number of entries.
        Assert.Throws<ArgumentException>(() => TextImageBuilder.BuildDisplayList(2, new byte[15], entries));
        Assert.Throws<ArgumentException>(() => TextImageBuilder.BuildDisplayList(3, header, entries));
    }

    [Fact]
    public void Chunks_PlaceMetaNameAndData()
    {
        var meta = new byte[9];
        meta[0] = 0x11;
        var name = new byte[70];
        name[0] = (byte)'a';
        var data = new byte[1024];
        data[0] = 0x22;

        var first = TextImageBuilder.BuildFirstChunk(meta, name, data);
        var next = TextImageBuilder.BuildSubsequentChunk(meta, data);

        // First chunk: marker 146, 9-byte meta, 70-byte name, 1024 data bytes (1 + 9 + 70 + 1024 =
        // 1104). Later chunks omit the name (1034). Each part must have exactly its size.
        Assert.Equal((1104, 1034), (first.Length, next.Length));
        Assert.Equal((146, 0x11, (byte)'a', 0x22), (first[0], first[1], first[10], first[80]));
        Assert.Equal((146, 0x11, 0x22), (next[0], next[1], next[10]));
        Assert.Throws<ArgumentException>(() => TextImageBuilder.BuildFirstChunk(meta, new byte[69], data));
        Assert.Throws<ArgumentException>(() => TextImageBuilder.BuildSubsequentChunk(new byte[8], data));
        Assert.Throws<ArgumentException>(() => TextImageBuilder.BuildSubsequentChunk(meta, new byte[1023]));
    }
}
