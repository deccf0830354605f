/*
 * Maps the hex-binary protocol's command bytes and the controller's reply status bytes to named
 * values; both enums are backed by byte, so a member casts straight to its wire byte.
 */
namespace BriteRio.Protocol;

/// <summary>
/// Hex-binary protocol command codes.
/// </summary>
public enum HexCommand : byte
{
    SetScreenSize = 0x40,
    LedPowerControl = 0x41,
    FillScreen = 0x42,
    SetDDayDate = 0x43,
    SetBrightness = 0x44,
    ResetMode = 0x45,
    SetAutoPowerSchedule = 0x46,
    SyncTime = 0x47,
    /// <summary>
    /// Codes are not contiguous: 0x48, 0x50, 0x55 and others have no member, so casting an
    /// arbitrary byte may give an unnamed value.
    /// </summary>
    SetHub75Pattern = 0x49,
    FactoryReset = 0x4A,
    DeleteAllPages = 0x4B,
    SetPageCount = 0x4C,
    SetFontParameter = 0x4D,
    ExternalSignal = 0x4E,
    LoadBackgroundImage = 0x4F,
    LargeScheduleData = 0x51,
    LargeFrameData = 0x52,
    NormalFileData = 0x53,
    EmergencyFileData = 0x54,
    AnimationData = 0x57,
    ReadTime = 0x66,
    ReadVersionV3 = 0x67,
    ReadCdsSensorStatus = 0x69,
    EchoTest = 0x6A,
    ReadVersionV5 = 0x6B,
    ReadBoardInfo = 0x6F,
    Hub75Diagnostic = 0x70,
    ReadTemperature = 0x83,
    TemperatureCalibration = 0x84,
    SetFanThreshold = 0x85,
    MacAddressReadWrite = 0x87,
    RemoteReset = 0x89,
    OtaPreparationReset = 0x8B,
    FullScheduleData = 0x91,
    FullImageData = 0x92,
    FullMovieData = 0x93,
    FullInfoData = 0x96,
    FullReturnSchedule = 0x99,
    FullReturnImageData = 0x9A,
    FullReturnMovieData = 0x9B,
    /// <summary>
    /// Declared out of numeric order; its value sits between FullMovieData and FullNormalFileData,
    /// and declaration order does not change the byte.
    /// </summary>
    DisplayMessage = 0x94,
    FullNormalFileData = 0x95,
    FontUpload = 0x98,
    WwwImageUpload = 0x9E,
    FirmwareUpload = 0x9F,
}

/// <summary>
/// Response status bytes returned by the controller.
/// </summary>
public enum HexResponseCode : byte
{
    Success = 0x00,
    NoCommand = 0x10,
    NoFunction = 0x20,
    DataError = 0x40,
    OtherError = 0x80,
}
