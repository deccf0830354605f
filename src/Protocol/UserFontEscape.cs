using System.Text;

namespace BriteRio.Protocol;

/// <summary>
/// USER_FONT escape encoding/decoding utility.
/// Uses ^[XX]/^[XX;XX]/^[XX;XX;...]/^]
/// (where XX = 2-digit hex) for byte values that cannot
/// be correctly decoded via EUC-KR.
/// </summary>
internal static class UserFontEscape
{
    private const string Open = "^[";
    private const string Close = "^]";

    /// <summary>
    /// One expanded unit: either a literal character or a raw byte taken from an escape sequence.
    /// </summary>
    public readonly record struct Atom(bool IsRawByte, char Char = default, byte RawByte = default);

    /// <summary>
    /// Expands all escape sequences in USER_FONT color string/preview string to
    /// atoms. Evaluation order:
    /// 1) unescaped literal,
    /// 2) expanded to a single raw byte.
    /// </summary>
    /// <returns>false if format is invalid</returns>
    public static bool TryExpand(string text, out List<Atom> atoms)
    {
        var result = new List<Atom>(text.Length);

        var i = 0;
        while (i < text.Length)
        {
            if (i + 1 < text.Length && text[i] == '^' && text[i + 1] == '[')
            {
                // Escape sequence beginning
                var contentStart = i + 2;
                // The search for the close marker starts after the opener, so "^[^]" closes
                // immediately with empty content, and the first "^]" ends the sequence; a "^"
                // inside the content fails the hex check.
                var closeIdx = text.IndexOf(Close, contentStart, StringComparison.Ordinal);
                if (closeIdx < 0)
                {
                    atoms = null!;
                    return false; // ^[ without closing ^]
                }

                var content = text[contentStart..closeIdx];
                // Empty content such as "^[^]" adds no atom and is accepted.
                if (content.Length > 0)
                {
                    // Every field is checked before any atom is added, so a bad field leaves no
                    // partial output; "^[41;]" fails on its empty last field.
                    var parts = content.Split(';');
                    foreach (var part in parts)
                    {
                        if (!IsValidHexField(part))
                        {
                            atoms = null!;
                            return false;
                        }
                    }

                    foreach (var part in parts)
                        result.Add(new Atom(true, RawByte: ParseHexByte(part)));
                }

                i = closeIdx + Close.Length;
            }
            else
            {
                // A lone "^" or a "^]" outside a sequence is kept as literal text.
                result.Add(new Atom(false, text[i]));
                i++;
            }
        }

        atoms = result;
        return true;
    }

    /// <summary>
    /// EUC-KR surrogate reconstruction failure occurring on the byte side when the original contains surrogate escapes,
    /// decompose the failed span into a preview and color value sequence by single atom or 2-bytes pair atom.
    /// </summary>
    public static bool TryReconstructWithEscapeFallback(
        ReadOnlySpan<byte> colorRegion, ReadOnlySpan<byte> textRegion, int halfLen,
        out string text, out byte[] colorBytes, out ParseError error)
    {
        // Walk the text half, escaping bytes that cannot be decoded
        var textBuilder = new StringBuilder();
        var colorList = new List<byte>();
        var i = 0;
        while (i < halfLen)
        {
            var byteVal = textRegion[i];
            // A high byte in the last text slot cannot pair, so it is taken alone.
            var isDoubleWidth = byteVal >= 0x80 && i + 1 < halfLen;
            var pairLen = isDoubleWidth ? 2 : 1;

            // The second byte of a double-width pair must carry a zero colour byte; only the first
            // colour byte is kept for the pair.
            if (isDoubleWidth && colorRegion[i + 1] != 0)
            {
                text = string.Empty;
                colorBytes = [];
                error = ParseError.EucKrMultiByteMismatch;
                return false;
            }

            // The escape marker byte `^` itself is always escape-encoded
            var colorByte = colorRegion[i];
            string expanded;
            // 0x5E is "^", so writing it literally would be read back as the start of an escape.
            if (byteVal == 0x5E)
            {
                expanded = FormatSingle(byteVal);
            }
            else if (StrictEncodingCache.TryDecodeEucKr(textRegion.Slice(i, pairLen), out var decoded) && decoded.Length == 1)
            {
                // Tries EUC-KR single-character decode first
                expanded = decoded;
            }
            else
            {
                // If at least one byte fails: treat pairLen bytes together as one escape unit
                expanded = pairLen == 1
                    ? FormatSingle(byteVal)
                    : FormatPair(byteVal, textRegion[i + 1]);
            }

            textBuilder.Append(expanded);
            // An atom may expand to several characters, so each of them takes the atom's colour byte.
            colorList.AddRange(Enumerable.Repeat(colorByte, expanded.Length));
            i += pairLen;
        }

        // colorList already holds one colour byte per text character
        text = textBuilder.ToString();
        colorBytes = colorList.ToArray();
        error = ParseError.None;
        return true;
    }

    private static bool IsValidHexField(string field)
    {
        if (field.Length is 0 or > 2) return false;
        foreach (var c in field)
            if (!char.IsAsciiHexDigit(c)) return false;
        return true;
    }

    private static byte ParseHexByte(string field)
    {
        // sum up byte-length digits: per-digit accumulate(Horner's method)
        var value = 0;
        foreach (var c in field)
            value = (value << 4) | HexDigitValue(c);

        return (byte)value;
    }

    private static int HexDigitValue(char c)
        => c is >= 'A' and <= 'F' ? c - 'A' + 10
            : c is >= 'a' and <= 'f' ? c - 'a' + 10
            : c is >= '0' and <= '9' ? c - '0'
            : throw new ArgumentOutOfRangeException(nameof(c), c, "hex digit expected");

    private static string FormatSingle(byte b) => $"{Open}{b:X2}{Close}";

    private static string FormatPair(byte b0, byte b1) => $"{Open}{b0:X2};{b1:X2}{Close}";
}
