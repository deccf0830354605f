using System;
using System.Collections.Generic;

namespace BriteRio.Protocol;

/// <summary>
/// Pure binary builders for the two TextImage tag variants.
///
/// This is a building block above <c>VariableLengthFrameCodec.Build</c>:
///   - <c>TextImageBuilder.BuildDisplayList / BuildFirstChunk / BuildSubsequentChunk</c>
///
/// Pure builder (no TCP/UDP/Logger dependency).
/// </summary>
public static class TextImageBuilder
{
    /// <summary>
    /// Build the Display List meta body that follows tag <c>A131</c>.
    /// Total output length = <c>17 + 15 × entryCount</c>:
    ///   - 1 byte   entry count
    ///   - 16 bytes Display List header
    ///   - entryCount × 15 bytes per entry (14 bytes covering
    ///     fileIndex..Reserved + 1 padding byte).
    ///
    /// Throws if `header16B.Length != 16` or `entries.Count != entryCount`
    /// (fail-fast at the builder boundary).
    /// </summary>
    /// <param name="entryCount">Number of entries (caller validates the range).</param>
    /// <param name="header16B">Display List header (exactly 16 bytes).</param>
    /// <param name="entries">Per-image entries.</param>
    public static byte[] BuildDisplayList(byte entryCount, ReadOnlySpan<byte> header16B, IReadOnlyList<DisplayListEntry> entries)
    {
        if (header16B.Length != 16)
        {
            throw new ArgumentException($"DisplayList header must be 16 bytes (got {header16B.Length})", nameof(header16B));
        }
        // Only the first entryCount items are written, so a mismatch would silently drop or
        // misread entries; rejecting it keeps the count byte truthful.
        if (entries.Count != entryCount)
        {
            throw new ArgumentException($"entryCount {entryCount} != entries.Count {entries.Count}");
        }

        // Max length is 17 + 15 × 255 = 3842, so the int arithmetic cannot overflow; zero entries
        // still yields the 17-byte count plus header.
        var totalLength = 17 + 15 * entryCount;
        var bytes = new byte[totalLength];
        bytes[0] = entryCount;
        header16B.CopyTo(bytes.AsSpan(1, 16));

        for (var i = 0; i < entryCount; i++)
        {
            var e = entries[i];
            // Entries start right after the count byte and 16-byte header, e.g. entry 2 begins at
            // 17 + 30 = 47.
            var o = 17 + 15 * i;
            bytes[o + 0] = e.FileIndex;
            bytes[o + 1] = e.ColorFormat;
            // Multi-byte fields are written big-endian by hand, so host byte order never affects
            // the output.
            bytes[o + 2] = (byte)(e.FrameCount >> 8);
            bytes[o + 3] = (byte)(e.FrameCount & 0xFF);
            bytes[o + 4] = e.HoldTimeSec;
            bytes[o + 5] = e.EffectIn;
            bytes[o + 6] = e.EffectOut;
            bytes[o + 7] = e.SpeedIn;
            bytes[o + 8] = e.SpeedOut;
            bytes[o + 9] = e.BgImage;
            bytes[o + 10] = (byte)(e.StartFrameOffset >> 8);
            bytes[o + 11] = (byte)(e.StartFrameOffset & 0xFF);
            bytes[o + 12] = (byte)(e.Reserved >> 8);
            bytes[o + 13] = (byte)(e.Reserved & 0xFF);
            // The array is already zero-filled, so this write only documents the reserved 15th
            // byte of each entry.
            bytes[o + 14] = 0; // 15th-byte padding
        }

        return bytes;
    }

    /// <summary>
    /// Build the first chunk of a TextImage A133 fragmented TCP packet:
    /// 1-byte header (always 146 = 0x92) + 9-byte meta + 70-byte fileName + 1024-byte data.
    /// Total = 80 + 1024 = 1104.
    /// </summary>
    public static byte[] BuildFirstChunk(ReadOnlySpan<byte> meta9B, ReadOnlySpan<byte> fileName70B, ReadOnlySpan<byte> data1024B)
    {
        if (meta9B.Length != 9)
        {
            throw new ArgumentException($"meta must be 9 bytes (got {meta9B.Length})", nameof(meta9B));
        }
        if (fileName70B.Length != 70)
        {
            throw new ArgumentException($"fileName must be 70 bytes (got {fileName70B.Length})", nameof(fileName70B));
        }
        // Data must be exactly 1024 bytes, so a short final piece has to be padded by the caller
        // before this call.
        if (data1024B.Length != 1024)
        {
            throw new ArgumentException($"data must be 1024 bytes (got {data1024B.Length})", nameof(data1024B));
        }

        var bytes = new byte[1 + 9 + 70 + 1024]; // = 1104
        // Both chunk kinds start with the same header byte; the receiver tells first from
        // follow-on chunks some other way, not by this byte.
        bytes[0] = TextImageOpcode.FileChunk;
        meta9B.CopyTo(bytes.AsSpan(1, 9));
        fileName70B.CopyTo(bytes.AsSpan(10, 70));
        // Data sits at offset 80 only in the first chunk because the 70-byte fileName precedes it.
        data1024B.CopyTo(bytes.AsSpan(80, 1024));
        return bytes;
    }

    /// <summary>
    /// Build a subsequent chunk of a TextImage A133 fragmented TCP packet
    /// (not the first): no fileName — 1-byte header (0x92) + 9-byte meta + 1024-byte data.
    /// Total = 1 + 9 + 1024 = 1034.
    /// </summary>
    public static byte[] BuildSubsequentChunk(ReadOnlySpan<byte> meta9B, ReadOnlySpan<byte> data1024B)
    {
        if (meta9B.Length != 9)
        {
            throw new ArgumentException($"meta must be 9 bytes (got {meta9B.Length})", nameof(meta9B));
        }
        if (data1024B.Length != 1024)
        {
            throw new ArgumentException($"data must be 1024 bytes (got {data1024B.Length})", nameof(data1024B));
        }

        var bytes = new byte[1 + 9 + 1024]; // = 1034
        bytes[0] = TextImageOpcode.FileChunk;
        meta9B.CopyTo(bytes.AsSpan(1, 9));
        // Without a fileName the data moves up to offset 10, directly after the meta.
        data1024B.CopyTo(bytes.AsSpan(10, 1024));
        return bytes;
    }

    /// <summary>
    /// Per-image Display List entry.
    /// </summary>
    public record DisplayListEntry(
        byte FileIndex,
        byte ColorFormat,
        ushort FrameCount,   // BE u16
        byte HoldTimeSec,
        byte EffectIn,
        byte EffectOut,
        byte SpeedIn,
        byte SpeedOut,
        byte BgImage,
        ushort StartFrameOffset, // BE u16
        ushort Reserved      // BE u16
    );
}
