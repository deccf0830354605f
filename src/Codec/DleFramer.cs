namespace BriteRio.Codec;

/// <summary>
/// DLE framing of the HEX command: DLE STX, destination, length (big-endian), command, data,
/// DLE ETX.
/// </summary>
public static class DleFramer
{
    private const byte Dle = 0x10;
    private const byte Stx = 0x02;
    private const byte Etx = 0x03;

    /// <summary>
    /// Every DLE byte between STX and the closing DLE is sent twice; the length counts the data
    /// bytes before stuffing.
    /// </summary>
    public static byte[] Frame(byte dst, byte cmd, ReadOnlySpan<byte> data)
    {
        using var ms = new MemoryStream();
        ms.WriteByte(Dle);
        ms.WriteByte(Stx);
        WriteStuffed(ms, dst);
        WriteStuffed(ms, (byte)(data.Length >> 8));
        WriteStuffed(ms, (byte)(data.Length & 0xFF));
        WriteStuffed(ms, cmd);
        foreach (var b in data)
            WriteStuffed(ms, b);
        ms.WriteByte(Dle);
        ms.WriteByte(Etx);
        return ms.ToArray();
    }

    private static void WriteStuffed(MemoryStream ms, byte b)
    {
        ms.WriteByte(b);
        if (b == Dle)
            ms.WriteByte(Dle);
    }
}
