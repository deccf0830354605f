namespace BriteRio.Provisioning;

/// <summary>
/// Module group request (legacy line format).
/// </summary>
public sealed record LegacyBgpRequest
{
    /// <summary>
    /// Items defaults to an empty array rather than null, so callers can enumerate it without a
    /// null check.
    /// </summary>
    public IReadOnlyList<LegacyBgpItem> Items { get; init; } = Array.Empty<LegacyBgpItem>();

    /// <summary>
    /// Default module columns.
    /// </summary>
    public int DefaultModuleCols { get; init; } = 6;
}
