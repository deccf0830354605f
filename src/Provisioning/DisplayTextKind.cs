/*
 * Two-valued kind for display text: Realtime = 0, Page = 1.
 */
namespace BriteRio.Provisioning;

public enum DisplayTextKind
{
    Realtime = 0,
    Page = 1,
}
