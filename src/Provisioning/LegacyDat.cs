namespace BriteRio.Provisioning;

/// <summary>
/// Input for the single 1ch full-screen image DAT.
/// </summary>
public sealed record LegacyDatRequest
{
    /// <summary>
    /// Width and Height set the pixel count that each buffer's length is measured in.
    /// </summary>
    public int Width { get; init; }
    public int Height { get; init; }

    /// <summary>Three raw RGB888 bytes per pixel.</summary>
    public byte[]? Rgb888 { get; init; }

    /// <summary>One packed RGB332 byte per pixel.</summary>
    public byte[]? Rgb332 { get; init; }

    /// <summary>
    /// Defaults to a single frame when not set.
    /// </summary>
    public int FrameCount { get; init; } = 1;
}

public sealed record LegacyDatBuildResult(
    int Width,
    int Height,
    byte[] Rgb332,
    byte[] HeaderBytes,
    byte[] DatBytes);
