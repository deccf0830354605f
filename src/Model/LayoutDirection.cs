namespace BriteRio.Model;

/// <summary>
/// Direction in which the module boards are laid out.
/// </summary>
public enum LayoutDirection
{
    Horizontal = 0,
    Vertical = 1,
}
