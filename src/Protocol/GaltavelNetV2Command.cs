namespace BriteRio.Protocol;

/// <summary>
/// GALTAVEL-NET v2 request command codes; a response sets <see cref="GaltavelNetV2Constants.ResponseFlag"/>.
/// </summary>
public enum GaltavelNetV2Command : byte
{
    ReadInfo = 0x01,
    WriteInfo = 0x02,
    SetReboot = 0x03,
}
