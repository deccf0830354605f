namespace BriteRio.Protocol;

/// <summary>
/// GALTAVEL-NET v2 setting fields.
/// </summary>
public enum GaltavelNetV2FieldId
{
    OfsH,
    ICount,
    IReset,
    STCHECK,
    ClearMsgSettings,
    AddrSet,
}
