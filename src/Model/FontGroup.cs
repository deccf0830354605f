namespace BriteRio.Model;

/// <summary>
/// Font group; its value is added to every attribute byte of the message.
/// </summary>
public enum FontGroup : byte
{
    Group0 = 0,
    Group1 = 1,
    Group2 = 2,
    Group3 = 3,
}
