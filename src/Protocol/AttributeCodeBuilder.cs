using System.Text;
using BriteRio.Model;

namespace BriteRio.Protocol;

/// <summary>
/// Builds the display-attribute codes ("/P", "/D", ... "/T") of the ASCII text command.
/// </summary>
public static class AttributeCodeBuilder
{
    /// <summary>
    /// The attribute codes in wire order. Effect codes are two hex digits (wipe-left 18 goes out as
    /// "12"), colours one hex digit, and the other fields decimal.
    /// </summary>
    public static string BuildAttributes(DisplayMessageSpec spec)
    {
        var h = spec.Header;
        var sb = new StringBuilder();
        sb.Append("/P").Append(h.MsgType.ToString("D2")).Append(h.Section.ToString("D2"));
        sb.Append("/D").Append(h.DisplayControl.ToString("D2")).Append(h.DisplayMethod.ToString("D2"));
        sb.Append("/F").Append(((byte)h.CharCode).ToString("D2")).Append(h.FontSize.ToString("D2"));
        sb.Append("/E").Append(h.EffectIn.ToString("X2")).Append(h.EffectOut.ToString("X2"));
        sb.Append("/S").Append(h.Speed.ToString("D2")).Append(h.HoldTime.ToString("D2"));
        sb.Append("/X").Append(h.XStart.ToString("D2")).Append(h.XEnd.ToString("D2"));
        sb.Append("/Y").Append(h.YStart.ToString("D2")).Append(h.YEnd.ToString("D2"));
        sb.Append("/B").Append(h.BgImage.ToString("D3"));
        sb.Append("/C").Append(spec.Run.DefaultFg.ToString("X1"));
        sb.Append("/G").Append(spec.Run.DefaultBg.ToString("X1"));
        sb.Append("/T").Append(((byte)spec.FontGroup).ToString("D1"));
        return sb.ToString();
    }

    /// <summary>
    /// The attribute codes followed by the run's text.
    /// </summary>
    public static string Build(DisplayMessageSpec spec) => BuildAttributes(spec) + spec.Run.Text;
}
