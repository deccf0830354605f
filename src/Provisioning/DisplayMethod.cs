namespace BriteRio.Provisioning;

/// <summary>
/// AfterCurrent is zero, so an unset DisplayMethod queues after the current item.
/// </summary>
public enum DisplayMethod
{
    /// <summary>Add to the playback list after the current item (<c>method = 0</c>).</summary>
    AfterCurrent = 0,

    /// <summary>Replace playback immediately (<c>method = 1</c>).</summary>
    Immediate = 1,
}
