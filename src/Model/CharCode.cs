namespace BriteRio.Model;

/// <summary>
/// Character code of the message text, sent as one header byte.
/// </summary>
public enum CharCode : byte
{
    /// <summary>KS Korean (EUC-KR).</summary>
    EucKrCommon = 0,

    /// <summary>UTF-16 big-endian.</summary>
    Utf16Be = 1,
}
