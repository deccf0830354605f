/*
 * Turns a list of layout items into a flat byte image made of one fixed 288-byte entry per item,
 * placed back to back in list order. Build first runs Validate over the whole request, so nothing
 * is written unless every item passes. Only then does it call WriteEntry for each item, writing
 * into that item's own slice of one zero-filled array. Effect and direction tokens go through the
 * same resolvers during validation and during writing, so a token that passes validation also
 * resolves when written. Exit effects named none, normal, static or left blank are stored as the
 * marker 0xFF rather than as an effect code.
 */
using System.Text;

namespace BriteRio.Provisioning;

/// <summary>1ch BGP layout item.</summary>
public sealed record LegacyBgpItem
{
    /// <summary>Bare filename; the builder takes Path.GetFileName.</summary>
    public string FileName { get; init; } = string.Empty;
    public bool Enabled { get; init; } = true;
    public int FileType { get; init; }
    /// <summary>
    /// Validated to 0..255, yet written as a little-endian 32-bit value at offset 215.
    /// </summary>
    public int FormKind { get; init; }
    /// <summary>Overrides LegacyBgpRequest.DefaultModuleCols for this item.</summary>
    public int? ModuleCols { get; init; }
    /// <summary>
    /// The default "normal" resolves to effect code 0 through the EffectTypes table.
    /// </summary>
    public string EnterEffect { get; init; } = "normal";
    public string EnterDirection { get; init; } = "none";
    /// <summary>
    /// The default "none" disables the exit, so both exit bytes become 0xFF and ExitDirection is
    /// ignored.
    /// </summary>
    public string ExitEffect { get; init; } = "none";
    public string ExitDirection { get; init; } = "none";
    public int Speed { get; init; } = 30;
    public int HoldIndex { get; init; } = 2;
    public int BackgroundImageNo { get; init; }
}

/// <summary>
/// EntryCount equals the number of items, and BgpBytes is always 288 times that long.
/// </summary>
public sealed record LegacyBgpBuildResult(int EntryCount, byte[] BgpBytes);

/// <summary>
/// Pure 1ch BGP 288-byte layout builder. Filenames are written in EUC-KR
/// (code page 949); the filename slot is NUL-terminated by construction.
/// </summary>
public static class LegacyBgpBuilder
{
    public const int EntrySize = 288;

    public static LegacyBgpBuildResult Build(LegacyBgpRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        Validate(request);

        // 949 (EUC-KR) needs the code-page provider registered.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        var eucKr = Encoding.GetEncoding(949);

        // The checked multiply throws OverflowException instead of wrapping. With 3 items the
        // array is 864 bytes, and item 1 starts at offset 288.
        var bytes = new byte[checked(EntrySize * request.Items.Count)];
        for (var index = 0; index < request.Items.Count; index++)
        {
            // Each call sees only its own 288-byte slice, so the offsets in WriteEntry are
            // relative to the start of the entry.
            WriteEntry(bytes.AsSpan(index * EntrySize, EntrySize), request.Items[index],
                request.DefaultModuleCols, eucKr);
        }

        return new LegacyBgpBuildResult(request.Items.Count, bytes);
    }

    private static void WriteEntry(
        Span<byte> entry,
        LegacyBgpItem item,
        int defaultModuleCols,
        Encoding eucKr)
    {
        // filename is EUC-KR, NUL-terminated by the zero-filled remainder of the slot
        var name = GetBareFileName(item.FileName);
        // Validate has already capped this at 99 bytes. The name starts at offset 15, so byte 114
        // and later stay zero, and that zero ends the name.
        var nameBytes = eucKr.GetBytes(name); // <= 99 bytes validated
        entry[12] = item.Enabled ? (byte)1 : (byte)0;
        entry[13] = checked((byte)item.FileType);
        nameBytes.CopyTo(entry.Slice(15, nameBytes.Length));

        WriteLe32(entry, 215, item.FormKind);
        // An item-level ModuleCols wins over the request default, and both were range-checked to
        // 0..255.
        WriteLe32(entry, 219, item.ModuleCols ?? defaultModuleCols);

        entry[223] = ResolveEffectType(item.EnterEffect);
        entry[224] = ResolveDirection(item.EnterDirection);
        // Offsets 225–228 and 231–238 are never written and stay zero.
        if (IsExitDisabled(item.ExitEffect))
        {
            entry[229] = 0xFF;
            entry[230] = 0xFF;
        }
        else
        {
            entry[229] = ResolveEffectType(item.ExitEffect);
            entry[230] = ResolveDirection(item.ExitDirection);
        }

        WriteLe32(entry, 239, item.Speed);
        WriteLe32(entry, 243, item.HoldIndex);
        WriteLe32(entry, 271, item.BackgroundImageNo);
    }

    private static void Validate(LegacyBgpRequest request)
    {
        // Rejecting an empty list keeps Build from returning a zero-length image.
        if (request.Items.Count <= 0)
        {
            throw new ArgumentException("BGP must contain at least one item.", nameof(request.Items));
        }

        if (request.DefaultModuleCols is < 0 or > 0xFF)
        {
            throw new ArgumentOutOfRangeException(
                nameof(request.DefaultModuleCols), "DefaultModuleCols must be 0..255.");
        }

        // Registering the provider here too is needed because Validate runs before Build reaches
        // its own registration. Repeated registration is harmless.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        var eucKr = Encoding.GetEncoding(949);

        for (var index = 0; index < request.Items.Count; index++)
        {
            var item = request.Items[index];
            // Trimming and stripping the directory here match what WriteEntry does, so the byte
            // count checked is the byte count written.
            var name = GetBareFileName(item.FileName);
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException(
                    $"BGP item {index} FileName is empty.", nameof(request.Items));
            }

            if (eucKr.GetByteCount(name) > 99)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(item.FileName),
                    $"BGP item {index} FileName exceeds 99 EUC-KR bytes.");
            }

            if (item.FileType is < 0 or > 0xFF)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(item.FileType), "FileType must be 0..255.");
            }

            if (item.FormKind is < 0 or > 0xFF)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(item.FormKind), "FormKind must be 0..255.");
            }

            // A null ModuleCols matches neither bound and passes, which defers to
            // DefaultModuleCols.
            if (item.ModuleCols is < 0 or > 0xFF)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(item.ModuleCols), "ModuleCols must be 0..255.");
            }

            if (item.Speed is < 0 or > 0xFF)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(item.Speed), "Speed must be 0..255.");
            }

            if (item.HoldIndex is < 0 or > 0xFF)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(item.HoldIndex), "HoldIndex must be 0..255.");
            }

            if (item.BackgroundImageNo < 0)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(item.BackgroundImageNo), "BackgroundImageNo must be positive.");
            }

            // resolving validates effect/direction names (throws on unknown)
            ResolveEffectType(item.EnterEffect);
            ResolveDirection(item.EnterDirection);
            if (!IsExitDisabled(item.ExitEffect))
            {
                ResolveEffectType(item.ExitEffect);
                ResolveDirection(item.ExitDirection);
            }
        }
    }

    /// <summary>Effect token: a bare number or a supported firmware effect name.</summary>
    private static byte ResolveEffectType(string value)
    {
        // A numeric token takes priority, so "7" gives 7 even if no name maps to it. "300" does
        // not fit a byte and falls through to the name lookup.
        if (byte.TryParse(value, out var number))
        {
            return number;
        }

        if (EffectTypes.TryGetValue(value, out var effect))
        {
            return effect;
        }

        throw new ArgumentOutOfRangeException(nameof(value), "Unknown BGP effect: " + value);
    }

    /// <summary>Direction token: a bare number or a supported firmware direction name.</summary>
    private static byte ResolveDirection(string value)
    {
        // Numbers let a caller reach direction codes that have no name in the table, such as
        // 10–16.
        if (byte.TryParse(value, out var number))
        {
            return number;
        }

        if (Directions.TryGetValue(value, out var direction))
        {
            return direction;
        }

        throw new ArgumentOutOfRangeException(nameof(value), "Unknown BGP direction: " + value);
    }

    /// <summary>
    /// These names also resolve to 0 in EffectTypes, but here they choose the 0xFF "no exit" marker
    /// instead of effect 0.
    /// </summary>
    private static bool IsExitDisabled(string value) =>
        string.IsNullOrWhiteSpace(value)
        || string.Equals(value, "none", StringComparison.OrdinalIgnoreCase)
        || string.Equals(value, "normal", StringComparison.OrdinalIgnoreCase)
        || string.Equals(value, "static", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// For example, "  dir/a.bmp " gives "a.bmp". A name that is only whitespace becomes empty, and
    /// Validate then rejects it.
    /// </summary>
    private static string GetBareFileName(string fileName) =>
        Path.GetFileName(fileName.Trim());

    /// <summary>
    /// Writes the low byte first. For example, 300 is stored as 2C 01 00 00, and Speed 30 as 1E 00
    /// 00 00.
    /// </summary>
    private static void WriteLe32(Span<byte> dest, int offset, int value)
    {
        dest[offset] = (byte)(value & 0xFF);
        dest[offset + 1] = (byte)((value >> 8) & 0xFF);
        dest[offset + 2] = (byte)((value >> 16) & 0xFF);
        dest[offset + 3] = (byte)((value >> 24) & 0xFF);
    }

    /// <summary>
    /// Several aliases share one code: "shift" and "move" both give 2. Lookup ignores case, so
    /// "Wipe" also gives 3.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, byte> EffectTypes =
        new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase)
        {
            ["normal"] = 0,
            ["none"] = 0,
            ["static"] = 0,
            ["random"] = 1,
            ["shift"] = 2,
            ["move"] = 2,
            ["wipe"] = 3,
            ["blind"] = 4,
            ["curtain"] = 5,
            ["scale_in"] = 6,
            ["zoom_in"] = 6,
            ["scale_out"] = 7,
            ["zoom_out"] = 7,
            ["rotate"] = 8,
            ["blink"] = 9,
            ["background_flash"] = 9,
            ["blink_reverse"] = 10,
            ["text_flash"] = 10,
            ["3d"] = 11,
            ["shift3d"] = 11,
        };

    /// <summary>
    /// The numbering has gaps. Values missing from this table can only be given as numeric tokens.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, byte> Directions =
        new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase)
        {
            ["none"] = 0,
            ["bright_up"] = 1,
            ["bright_down"] = 2,
            ["horizontal_mirror"] = 3,
            ["vertical_mirror"] = 4,
            ["left"] = 5,
            ["right"] = 6,
            ["up"] = 7,
            ["down"] = 8,
            ["left_up"] = 9,
            ["horizontal_side"] = 17,
            ["horizontal_center"] = 18,
            ["vertical_side"] = 19,
            ["vertical_center"] = 20,
            ["reverse_clock"] = 23,
            ["clock"] = 24,
            ["reverse_clock2"] = 25,
            ["clock2"] = 26,
            ["red"] = 27,
            ["green"] = 28,
            ["blue"] = 29,
            ["white"] = 30,
            ["rgb"] = 31,
            ["all"] = 32,
        };
}
