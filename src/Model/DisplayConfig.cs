namespace BriteRio.Model;

/// <summary>
/// Persistent board dimension settings.
/// Stored directly in kvramd.dat (Save disply config(0x69) command).
/// On read, fallback to file defaults if kvramd.dat is missing/invalid.
///
/// The detail of calculating zone nodes is implemented in DisplayConfigViewModel instead of DisplayConfig,
/// since it is about the display and beyond the scope of this library.
/// </summary>
public record DisplayConfig
{
    /// <summary>
    /// Number of row (serial-direction) module boards. Range: 1–15.
    /// </summary>
    public int RowModules { get; init; } = 1;

    /// <summary>
    /// Number of column (parallel-direction) module boards. Range: 1–15.
    /// </summary>
    public int ColumnModules { get; init; } = 1;

    /// <summary>
    /// Bits per pixel. Only 16 bpp is currently confirmed.
    /// </summary>
    public int BitsPerPixel { get; init; } = 16;

    /// <summary>
    /// Layout direction.
    /// </summary>
    public LayoutDirection Layout { get; init; }

    /// <summary>
    /// Total horizontal width, based on modules only (excludes HDMI split extension area).
    /// </summary>
    public int TotalWidth => ColumnModules * 16;

    /// <summary>
    /// Total vertical height (pixels).
    /// </summary>
    public int TotalHeight => RowModules * 16;

    /// <summary>
    /// Total pixel count.
    /// </summary>
    public int TotalPixels => TotalWidth * TotalHeight;
}
