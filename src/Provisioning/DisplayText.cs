using BriteRio.Model;

namespace BriteRio.Provisioning;

/// <summary>
/// High-level text display request.
/// </summary>
public sealed record DisplayTextRequest
{
    public DisplayTextKind Kind { get; init; }
    /// <summary>
    /// Address is a single character and defaults to '0' when the caller does not set one.
    /// </summary>
    public char Address { get; init; } = '0';
    public bool UseBcc { get; init; } = false;

    public string Text { get; init; } = string.Empty;

    // message fields / display options
    public int PageNumber { get; init; } = 1;
    public int SectionNumber { get; init; }
    public int RepeatCount { get; init; } = 99;
    public DisplayMethod DisplayMethod { get; init; } = DisplayMethod.Immediate;
    public CharCode Encoding { get; init; }
    public string FontSize { get; init; } = "16x16";
    public int FontGroup { get; init; } = 0;
    public string ForegroundColor { get; init; } = "yellow";
    public string BackgroundColor { get; init; } = "black";
    /// <summary>
    /// CharColors has no initializer, so it is null unless set; only this list among the request
    /// fields starts out null.
    /// </summary>
    public IReadOnlyList<string> CharColors { get; init; }
    public string EnterEffect { get; init; } = "static";
    public string EnterDirection { get; init; } = "none";
    public string ExitEffect { get; init; } = "static";
    public string ExitDirection { get; init; } = "none";
    public int Speed { get; init; } = 20;
    /// <summary>
    /// HoldSeconds defaults to 1.0 and HoldValue to null; both describe hold time, and nothing here
    /// settles which one applies when both are given.
    /// </summary>
    public double HoldSeconds { get; init; } = 1.0;
    public int? HoldValue { get; init; } = null;
    /// <summary>
    /// All four window coordinates are nullable and default to null, which leaves the window unset.
    /// </summary>
    public int? XStart { get; init; } = null;
    public int? XEnd { get; init; } = null;
    public int? YStart { get; init; } = null;
    public int? YEnd { get; init; } = null;
    public int BackgroundImage { get; init; } = 0;

    /// <summary>
    /// Inline attributes in Text are off by default.
    /// </summary>
    public bool AllowInlineAttributes { get; init; } = false;
}

/// <summary>
/// Result of building a display text packet.
/// </summary>
/// <param name="Spec">The built message spec.</param>
/// <param name="AttributesWithText">The attributes string used in the packet.</param>
/// <param name="MessageType">Protocol message type string.</param>
/// <param name="PacketBytes">Packet bytes.</param>
public sealed record DisplayTextBuildResult(DisplayMessageSpec Spec, string AttributesWithText, string MessageType, byte[] PacketBytes);
