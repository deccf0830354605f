/*
 * Turns a DisplayTextRequest into a display message spec and an ASCII protocol packet ready to
 * send. Build and the public ToSpec both validate the request, escape the text and check
 * per-character colors. The private ToSpec then uses the static lookup tables to map each setting
 * (color names, font sizes, effect names, pixel coordinates, hold seconds, repeat counts) to the
 * byte codes the header carries. Build then either renders every character with its own color code
 * into one ASCII string, or hands header attributes plus encoded text bytes to PacketBuilder.
 * Unknown or out-of-range values throw ArgumentOutOfRangeException rather than being clamped,
 * except hold seconds.
 */
using System.Text;
using BriteRio.Model;
using BriteRio.Protocol;

namespace BriteRio.Provisioning;

public static class DisplayTextBuilder
{
    /// <summary>
    /// Names map case-insensitively to 4-bit color codes 0..15, and some codes have two names
    /// (black/clear, red_orange/orangered). ResolveColorCode consults this table only after the
    /// numeric and single hex digit forms fail.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, byte> ColorCodes = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase)
    {
        ["black"] = 0, ["clear"] = 0, ["red"] = 1, ["green"] = 2, ["yellow"] = 3, ["blue"] = 4,
        ["magenta"] = 5, ["cyan"] = 6, ["white"] = 7, ["brown"] = 8, ["red_orange"] = 9,
        ["orangered"] = 9, ["orange"] = 10, ["orange_yellow"] = 11, ["green_yellow"] = 12,
        ["blue_violet"] = 13, ["violet"] = 14, ["red_violet"] = 15
    };

    /// <summary>
    /// Each code 1..15 is reachable by a bare height, a width x height pair and a square form, so
    /// "16", "8x16" and "16x16" all give 3. Keys are matched after NormalizeFontSize removes spaces
    /// and unifies the multiplication sign.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, byte> FontSizeCodes = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase)
    {
        ["14"] = 1, ["7x14"] = 1, ["14x14"] = 1,
        ["12"] = 2, ["6x12"] = 2, ["12x12"] = 2,
        ["16"] = 3, ["8x16"] = 3, ["16x16"] = 3,
        ["20"] = 4, ["10x20"] = 4, ["20x20"] = 4,
        ["24"] = 5, ["12x24"] = 5, ["24x24"] = 5,
        ["28"] = 6, ["14x28"] = 6, ["28x28"] = 6,
        ["32"] = 7, ["16x32"] = 7, ["32x32"] = 7,
        ["36"] = 8, ["18x36"] = 8, ["36x36"] = 8,
        ["40"] = 9, ["20x40"] = 9, ["40x40"] = 9,
        ["44"] = 10, ["22x44"] = 10, ["44x44"] = 10,
        ["48"] = 11, ["24x48"] = 11, ["48x48"] = 11,
        ["52"] = 12, ["26x52"] = 12, ["52x52"] = 12,
        ["56"] = 13, ["28x56"] = 13, ["56x56"] = 13,
        ["60"] = 14, ["30x60"] = 14, ["60x60"] = 14,
        ["64"] = 15, ["32x64"] = 15, ["64x64"] = 15
    };

    /// <summary>
    /// Single-word effect names that also fix the direction; when one matches, ResolveEffectCode
    /// discards the caller's direction.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, (string effect, string direction)> EffectAliases =
        new Dictionary<string, (string effect, string direction)>(StringComparer.OrdinalIgnoreCase)
        {
            ["stop"] = ("static", "none"), ["normal"] = ("static", "none"), ["static"] = ("static", "none"),
            ["scroll_left"] = ("move", "left"), ["scroll_right"] = ("move", "right"), ["scroll_up"] = ("move", "up"), ["scroll_down"] = ("move", "down"),
            ["move_left"] = ("move", "left"), ["move_right"] = ("move", "right"), ["move_up"] = ("move", "up"), ["move_down"] = ("move", "down"),
            ["wipe_left"] = ("wipe", "left"), ["wipe_right"] = ("wipe", "right"), ["wipe_up"] = ("wipe", "up"), ["wipe_down"] = ("wipe", "down")
        };

    /// <summary>
    /// Two-level table: effect family, then direction or variant, giving the header code. A
    /// direction valid for one family may be absent from another; for example, "right_down" exists
    /// only under zoom.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, IReadOnlyDictionary<string, byte>> EffectCodes =
        new Dictionary<string, IReadOnlyDictionary<string, byte>>(StringComparer.OrdinalIgnoreCase)
        {
            ["static"] = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase) { ["none"] = 1, ["bright_up"] = 2, ["bright_down"] = 3, ["horizontal_mirror"] = 4, ["vertical_mirror"] = 5 },
            ["move"] = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase) { ["left"] = 6, ["right"] = 7, ["up"] = 8, ["down"] = 9 },
            ["wipe"] = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase) { ["left"] = 18, ["right"] = 19, ["up"] = 20, ["down"] = 21 },
            ["blind"] = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase) { ["left"] = 24, ["right"] = 25, ["up"] = 32, ["down"] = 33 },
            ["curtain"] = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase) { ["horizontal_open"] = 36, ["horizontal_close"] = 37, ["vertical_open"] = 38, ["vertical_close"] = 39 },
            ["zoom"] = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase) { ["left"] = 53, ["right"] = 54, ["up"] = 55, ["down"] = 56, ["right_down"] = 57 },
            ["rotate"] = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase) { ["ccw1"] = 64, ["cw1"] = 65, ["ccw2"] = 66, ["cw2"] = 67 },
            ["background_flash"] = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase) { ["red"] = 68, ["green"] = 69, ["yellow"] = 70, ["white"] = 71, ["all_sequence"] = 72 },
            ["text_flash"] = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase) { ["red"] = 73, ["green"] = 80, ["yellow"] = 81, ["white"] = 82, ["all_sequence"] = 83, ["all_at_once"] = 85 },
            ["3d"] = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase) { ["left"] = 84 }
        };

    /// <summary>
    /// Escaping runs before ValidateCharColors because the color count must match the escaped
    /// length, not the raw text.
    /// </summary>
    public static DisplayTextBuildResult Build(DisplayTextRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        Validate(request);
        var safeText = EscapeText(request.Text, request.AllowInlineAttributes);
        ValidateCharColors(request, safeText);
        var spec = ToSpec(request, safeText);
        var asciiData = BuildAsciiData(spec, request.CharColors);
        // Page messages set the renewal flag to "1"; every other kind sends "0".
        var renewalFlag = request.Kind == DisplayTextKind.Page ? "1" : "0";
        // With per-character colors, the whole message, attributes included, goes as one ASCII
        // string. Otherwise attributes and text bytes travel separately, the text encoded per
        // request.Encoding, and asciiData is only returned in the result.
        var packet = request.CharColors is { Count: > 0 }
            ? PacketBuilder.BuildAscii(request.Address, request.UseBcc ? '1' : '0', renewalFlag, asciiData)
            : PacketBuilder.BuildAsciiMixed(request.Address, request.UseBcc ? '1' : '0', renewalFlag, AttributeCodeBuilder.BuildAttributes(spec), EncodeText(safeText, request.Encoding));
        return new DisplayTextBuildResult(spec, asciiData, renewalFlag, packet);
    }

    /// <summary>
    /// Runs the same validation and escaping as Build, so a caller can inspect the resolved header
    /// without building a packet.
    /// </summary>
    public static DisplayMessageSpec ToSpec(DisplayTextRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        Validate(request);
        var safeText = EscapeText(request.Text, request.AllowInlineAttributes);
        ValidateCharColors(request, safeText);
        return ToSpec(request, safeText);
    }

    private static DisplayMessageSpec ToSpec(DisplayTextRequest request, string safeText)
    {
        // Validate has already bounded page, section, speed, background image and font group, so
        // these byte casts fit; the checked context turns any remaining overflow into an
        // OverflowException. Non-page messages carry MsgType 0.
        var header = checked(new DisplayMessageHeader(
            MsgType: (byte)(request.Kind == DisplayTextKind.Page ? request.PageNumber : 0),
            Section: (byte)request.SectionNumber,
            DisplayControl: ResolveRepeatCode(request.RepeatCount),
            DisplayMethod: (byte)(request.DisplayMethod == DisplayMethod.Immediate ? 1 : 0),
            CharCode: request.Encoding,
            FontSize: ResolveFontSizeCode(request.FontSize),
            EffectIn: ResolveEffectCode(request.EnterEffect, request.EnterDirection),
            EffectOut: ResolveEffectCode(request.ExitEffect, request.ExitDirection),
            Reserved: 0,
            Speed: (byte)request.Speed,
            HoldTime: ResolveHoldValue(request.HoldSeconds, request.HoldValue),
            XStart: ResolveCoordinate(request.XStart),
            YStart: ResolveCoordinate(request.YStart),
            XEnd: ResolveCoordinate(request.XEnd),
            YEnd: ResolveCoordinate(request.YEnd),
            BgImage: (byte)request.BackgroundImage));
        // Default colors go through ResolveColorCode, so names, decimal 0..15 or a single hex
        // digit are all accepted.
        var run = new TextRun(safeText, DefaultFg: ResolveColorCode(request.ForegroundColor), DefaultBg: ResolveColorCode(request.BackgroundColor));
        return new DisplayMessageSpec(header, run, ResolveFontGroup(request.FontGroup));
    }

    private static void Validate(DisplayTextRequest request)
    {
        // Checks run in order and stop at the first failure. PageNumber is only checked for Page
        // requests, matching ToSpec, which ignores it for other kinds.
        if (!Uri.IsHexDigit(request.Address)) throw new ArgumentOutOfRangeException(nameof(request.Address), "Address must be a single hex digit.");
        if (request.Kind == DisplayTextKind.Page && request.PageNumber is < 1 or > 10) throw new ArgumentOutOfRangeException(nameof(request.PageNumber), "PageNumber must be 1..10.");
        if (request.SectionNumber is < 0 or > 3) throw new ArgumentOutOfRangeException(nameof(request.SectionNumber), "SectionNumber must be 0..3.");
        if (request.Speed is < 0 or > 99) throw new ArgumentOutOfRangeException(nameof(request.Speed), "Speed must be 0..99 for ASCII text.");
        if (request.BackgroundImage is < 0 or > 255) throw new ArgumentOutOfRangeException(nameof(request.BackgroundImage), "BackgroundImage must be 0..255.");
        if (request.FontGroup is < 0 or > 3) throw new ArgumentOutOfRangeException(nameof(request.FontGroup), "FontGroup must be 0..3.");
        // Per-character colors are accepted only together with EucKrCommon encoding.
        if (request.CharColors is { Count: > 0 } && request.Encoding != CharCode.EucKrCommon) throw new ArgumentOutOfRangeException(nameof(request.Encoding), "CharColors are currently supported for EUC-KR ASCII text only.");
    }

    private static void ValidateCharColors(DisplayTextRequest request, string safeText)
    {
        // Example: Text "a/b" without inline attributes escapes to "a//b", so four colors are
        // required, not three.
        if (request.CharColors is { Count: > 0 } && request.CharColors.Count != safeText.Length)
            throw new ArgumentOutOfRangeException(nameof(request.CharColors), "CharColors count must match escaped Text length.");
    }

    private static string BuildAsciiData(DisplayMessageSpec spec, IReadOnlyList<string>? charColors)
    {
        // Without per-character colors, the full attribute-plus-text string comes straight from
        // AttributeCodeBuilder.
        if (charColors is null || charColors.Count == 0)
            return AttributeCodeBuilder.Build(spec);

        var text = spec.Run.Text ?? string.Empty;
        var sb = new StringBuilder(AttributeCodeBuilder.BuildAttributes(spec));
        for (var i = 0; i < text.Length; i++)
        {
            // Each character is preceded by "/C" and its color as one hex digit, so "Hi" with
            // colors "red" and "7" appends "/C1H/C7i". Indexing charColors[i] relies on the length
            // check done in ValidateCharColors.
            sb.Append("/C").Append(ResolveColorCode(charColors[i]).ToString("X1")).Append(text[i]);
        }

        return sb.ToString();
    }

    /// <summary>
    /// EucKrCommon text becomes EUC-KR bytes; every other CharCode value falls through to UTF-16
    /// big-endian.
    /// </summary>
    private static byte[] EncodeText(string text, CharCode encoding) => encoding switch
    {
        CharCode.EucKrCommon => Codec.EncodingConverter.ToEucKr(text),
        _ => Codec.EncodingConverter.ToUtf16Be(text)
    };

    private static string EscapeText(string text, bool allowInlineAttributes)
    {
        text ??= string.Empty;
        // Null text is treated as empty, and frame marker sequences are rejected whether or not
        // inline attributes are allowed.
        if (text.Contains("![", StringComparison.Ordinal) || text.Contains("!]", StringComparison.Ordinal)) throw new ArgumentException("Text cannot contain ASCII frame markers.", nameof(text));
        // When inline attributes are off, each "/" is doubled so a literal slash is not read as
        // the start of a code like the "/C" prefix used in BuildAsciiData. When they are on,
        // slashes pass through unchanged.
        return allowInlineAttributes ? text : text.Replace("/", "//", StringComparison.Ordinal);
    }

    private static byte ResolveColorCode(string color)
    {
        // Tried in order: decimal 0..15, one hex digit, then names. "12" gives 12, "A" gives 10
        // and "red" gives 1. "16" parses as a byte but fails the range test and, not being a name,
        // throws.
        if (byte.TryParse(color, out var numeric) && numeric <= 15) return numeric;
        if (color.Length == 1 && Uri.IsHexDigit(color[0])) return Convert.ToByte(color, 16);
        if (ColorCodes.TryGetValue(color, out var code)) return code;
        throw new ArgumentOutOfRangeException(nameof(color), $"Unknown color: {color}");
    }

    private static byte ResolveFontSizeCode(string fontSize)
    {
        // Lookup order matters: the table wins over a raw number, so "14" yields code 1, while
        // "13", absent from the table, yields raw code 13.
        fontSize = NormalizeFontSize(fontSize);
        if (FontSizeCodes.TryGetValue(fontSize, out var code)) return code;
        if (TryParseExplicitFontCode(fontSize, out var explicitCode)) return explicitCode;
        if (byte.TryParse(fontSize, out var numeric) && numeric <= 15) return numeric;
        throw new ArgumentOutOfRangeException(nameof(fontSize), $"Unknown font size: {fontSize}");
    }

    /// <summary>
    /// Maps ×, * and full-width x/X to ASCII x and strips all whitespace, so " 8 × 16 " becomes
    /// "8x16".
    /// </summary>
    private static string NormalizeFontSize(string fontSize)
        => string.Concat(fontSize.Trim()
            .Replace('×', 'x')
            .Replace('*', 'x')
            .Replace('ｘ', 'x')
            .Replace('Ｘ', 'x')
            .Where(c => !char.IsWhiteSpace(c)));

    private static bool TryParseExplicitFontCode(string fontSize, out byte code)
    {
        code = 0;
        // Each prefix is tried in turn. "fontcode=3" does not start with "code", so it matches its
        // own prefix and yields 3, and "#12" yields 12. A value above 15 fails, and the loop goes
        // on to the remaining prefixes.
        foreach (var prefix in new[] { "code", "fontcode", "font-code", "font_code", "#" })
        {
            if (!fontSize.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) continue;
            if (byte.TryParse(fontSize[prefix.Length..].TrimStart(':', '=', '-'), out var parsed) && parsed <= 15)
            {
                code = parsed;
                return true;
            }
        }

        return false;
    }

    private static byte ResolveEffectCode(string effect, string direction)
    {
        // Example: effect "scroll_left" becomes move/left and returns 6 whatever direction was
        // passed, while "none" with direction "none" maps to static and returns 1.
        if (EffectAliases.TryGetValue(effect, out var alias)) { effect = alias.effect; direction = alias.direction; }
        if (string.Equals(effect, "none", StringComparison.OrdinalIgnoreCase)) effect = "static";
        if (string.Equals(effect, "3deffect", StringComparison.OrdinalIgnoreCase)) effect = "3d";
        // Both lookups are case-insensitive; an unknown effect and a direction the effect lacks
        // raise separate errors.
        if (!EffectCodes.TryGetValue(effect, out var directions)) throw new ArgumentOutOfRangeException(nameof(effect), $"Unknown effect: {effect}");
        if (!directions.TryGetValue(direction, out var code)) throw new ArgumentOutOfRangeException(nameof(direction), $"Direction '{direction}' is not valid for effect '{effect}'.");
        return code;
    }

    private static byte ResolveCoordinate(int? pixel)
    {
        if (pixel is null) return 0;
        // Pixels are stored in units of 4: 100 gives 25 and 396 gives 99, while 102 or 400 throw.
        // A null coordinate encodes as 0.
        if (pixel is < 0 or > 396) throw new ArgumentOutOfRangeException(nameof(pixel), "ASCII coordinates must be 0..396px.");
        if (pixel.Value % 4 != 0) throw new ArgumentOutOfRangeException(nameof(pixel), "ASCII coordinates must be 4px aligned.");
        return checked((byte)(pixel.Value / 4));
    }

    private static byte ResolveHoldValue(double holdSeconds, int? holdValue)
    {
        // An explicit HoldValue wins over HoldSeconds and must already be 0..99.
        if (holdValue is not null)
        {
            if (holdValue is < 0 or > 99) throw new ArgumentOutOfRangeException(nameof(holdValue), "HoldValue must be 0..99.");
            return checked((byte)holdValue.Value);
        }

        // Seconds are counted in half-second steps, rounded away from zero and clamped, so 2.25 s
        // gives 5, 60 s clamps to 99 and negative values clamp to 0.
        return checked((byte)Math.Clamp((int)Math.Round(holdSeconds * 2, MidpointRounding.AwayFromZero), 0, 99));
    }

    /// <summary>
    /// Only 0..9, the tens 10..90 and 99 are encodable; for example, 15 and 95 throw.
    /// </summary>
    private static byte ResolveRepeatCode(int repeatCount) => repeatCount switch
    {
        >= 0 and <= 9 => (byte)repeatCount,
        >= 10 and <= 90 when repeatCount % 10 == 0 => (byte)repeatCount,
        99 => 99,
        _ => throw new ArgumentOutOfRangeException(nameof(repeatCount), "RepeatCount must be 0..9, 10/20/.../90, or 99.")
    };

    /// <summary>
    /// Maps 0..3 one to one onto the FontGroup enum members.
    /// </summary>
    private static FontGroup ResolveFontGroup(int fontGroup) => fontGroup switch
    {
        0 => FontGroup.Group0,
        1 => FontGroup.Group1,
        2 => FontGroup.Group2,
        3 => FontGroup.Group3,
        _ => throw new ArgumentOutOfRangeException(nameof(fontGroup), "FontGroup must be 0..3.")
    };
}
