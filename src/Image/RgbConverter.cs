namespace BriteRio.Image;

/// <summary>
/// Pixel format conversion for legacy images.
/// </summary>
public static class RgbConverter
{
    /// <summary>
    /// Packs three RGB888 bytes per pixel into one RRRGGGBB byte.
    /// </summary>
    public static byte[] Rgb888ToRgb332(byte[] rgb888)
    {
        var rgb332 = new byte[rgb888.Length / 3];
        for (var i = 0; i < rgb332.Length; i++)
        {
            int r = rgb888[3 * i], g = rgb888[3 * i + 1], b = rgb888[3 * i + 2];
            rgb332[i] = (byte)((r & 0xE0) | ((g & 0xE0) >> 3) | (b >> 6));
        }

        return rgb332;
    }
}
