namespace BriteRio.Protocol;

/// <summary>
/// Raw text/image payload opcode bytes.
/// </summary>
public static class TextImageOpcode
{
    /// <summary>
    /// These are plain bytes, not HexCommand members, although their values match FullScheduleData
    /// and FullImageData.
    /// </summary>
    public const byte DisplayList = 0x91;
    public const byte FileChunk = 0x92;
}
