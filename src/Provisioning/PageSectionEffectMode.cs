/*
 * Two-valued mode for page section effects: Simultaneous = 0, Individual = 1.
 */
namespace BriteRio.Provisioning;

public enum PageSectionEffectMode
{
    Simultaneous = 0,
    Individual = 1,
}
