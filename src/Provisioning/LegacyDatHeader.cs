using BriteRio.Protocol;

namespace BriteRio.Provisioning;

/// <summary>
/// 16-byte header of the legacy DAT image, little-endian like the BGP file.
/// </summary>
internal static class LegacyDatHeader
{
    /// <summary>
    /// Width u16 at 0, height u16 at 2, colour count at 4, colour format at 5, frame count u16 at
    /// 6; bytes 8 to 15 are zero.
    /// </summary>
    public static byte[] Build(int width, int height, int colorCount, int frameCount, TextImageColorFormat colorFormat)
    {
        var header = new byte[16];
        header[0] = (byte)(width & 0xFF);
        header[1] = (byte)((width >> 8) & 0xFF);
        header[2] = (byte)(height & 0xFF);
        header[3] = (byte)((height >> 8) & 0xFF);
        header[4] = (byte)colorCount;
        header[5] = (byte)colorFormat;
        header[6] = (byte)(frameCount & 0xFF);
        header[7] = (byte)((frameCount >> 8) & 0xFF);
        return header;
    }
}
