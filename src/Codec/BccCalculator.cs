namespace BriteRio.Codec;

/// <summary>
/// Block check character of the ASCII command frame.
/// </summary>
public static class BccCalculator
{
    /// <summary>'!' ^ '[' ^ '!' ^ ']': the frame markers, which the BCC covers too.</summary>
    private const byte MarkerBcc = (byte)('!' ^ '[' ^ '!' ^ ']');

    /// <summary>
    /// Takes the bytes between "![" and "!]" and returns the XOR of the whole frame, markers
    /// included, as two upper-case hex digits; e.g. "![010ABCD!]" gives "33".
    /// </summary>
    public static string Calculate(ReadOnlySpan<byte> data)
    {
        byte bcc = MarkerBcc;
        foreach (var b in data)
            bcc ^= b;
        return bcc.ToString("X2");
    }
}
