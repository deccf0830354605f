namespace BriteRio.Protocol;

/// <summary>
/// Typed failures from the hex-packet parser.
/// </summary>
public enum ParseError
{
    /// <summary>No error — success.</summary>
    None = 0,

    /// <summary>Payload shorter than the minimum packet size.</summary>
    PayloadTooShort,

    /// <summary>Payload contains an invalid character code.</summary>
    InvalidCharCode,

    /// <summary>Payload length doesn't match the length it declares.</summary>
    PayloadLengthMismatch,

    /// <summary>Payload doesn't pair up as UTF-16.</summary>
    Utf16PadMismatch,

    /// <summary>EUC-KR multi-byte sequence is malformed.</summary>
    EucKrMultiByteMismatch,

    /// <summary>Bytes were rejected for the requested encoding.</summary>
    EncodingRejected,

    /// <summary>Per-char FontGroup disagreed — one font cannot span all chars.</summary>
    FontGroupInconsistent,

    /// <summary>Per-char Background disagreed — one background cannot span all chars.</summary>
    BackgroundInconsistent,
}
