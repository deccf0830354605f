using System.Text;

namespace BriteRio.Codec;

/// <summary>
/// Encodes message text in the two character codes the board accepts.
/// </summary>
public static class EncodingConverter
{
    private static readonly Encoding EucKr;

    static EncodingConverter()
    {
        // Registered here too, since callers may reach this class before PacketBuilder.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        EucKr = Encoding.GetEncoding(949);
    }

    /// <summary>The text in EUC-KR (code page 949).</summary>
    public static byte[] ToEucKr(string text) => EucKr.GetBytes(text);

    /// <summary>The text in UTF-16 big-endian, without a byte order mark.</summary>
    public static byte[] ToUtf16Be(string text) => Encoding.BigEndianUnicode.GetBytes(text);
}
