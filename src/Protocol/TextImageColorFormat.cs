namespace BriteRio.Protocol;

/// <summary>
/// Pixel format for already-encoded text/image payloads.
/// </summary>
public enum TextImageColorFormat : byte
{
    /// <summary>
    /// Numbers are set explicitly, so reordering members keeps each format's byte.
    /// </summary>
    Bgr233 = 0,
    Rgb332 = 1,
    Rgb565 = 2,
    Rgb888 = 3,
}
