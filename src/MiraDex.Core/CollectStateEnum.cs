/*
 * Gives each collected item a fixed number and string: members run from Unknown = 0 to
 * WaveCastSummaryLogs = 68 with no gaps, so a member appended at the end would take 69. Each
 * EnumMember string is identical to its member name, so serializers that honor EnumMemberAttribute
 * write the name, while numeric storage writes the number. Renumbering a member therefore changes
 * only the numeric form, and renaming one changes only the string form if the Value is edited too.
 */
using System.Runtime.Serialization;

namespace MiraDex.Core;

/// <summary>
/// These are the individual collection items, one step finer than CollectGroupEnum. Several names
/// also appear in CollectGroupEnum with different numbers (Ioreg, ObvotoLogs, ZipFiles,
/// SystemInfo), so convert between the two enums by name, never by numeric cast.
/// </summary>
public enum CollectStateEnum
{
    /// <summary>
    /// Unknown is the default value, so a field of this type that is never assigned reads as this
    /// member.
    /// </summary>
    [EnumMember(Value = "Unknown")]
    Unknown = 0, 
    [EnumMember(Value = "AppEventLog")]
    AppEventLog = 1, 
    /// <summary>
    /// AppleSystemProfiler, AppleSystemProfilerFull and AppleSystemProfilerLogs are three separate
    /// values; code matching on one does not match the others.
    /// </summary>
    [EnumMember(Value = "AppleSystemProfiler")]
    AppleSystemProfiler = 2, 
    [EnumMember(Value = "AppleSystemProfilerFull")]
    AppleSystemProfilerFull = 3, 
    [EnumMember(Value = "AppleSystemProfilerLogs")]
    AppleSystemProfilerLogs = 4, 
    [EnumMember(Value = "CameraHubAppSettings")]
    CameraHubAppSettings = 5, 
    [EnumMember(Value = "CameraHubPreferences")]
    CameraHubPreferences = 6, 
    [EnumMember(Value = "CameraHubSettings")]
    CameraHubSettings = 7, 
    [EnumMember(Value = "ControlCenterPreferences")]
    ControlCenterPreferences = 8, 
    [EnumMember(Value = "CrashReporter")]
    CrashReporter = 9, 
    [EnumMember(Value = "DeviceInstallLog")]
    DeviceInstallLog = 10, 
    [EnumMember(Value = "DeviceLog")]
    DeviceLog = 11, 
    [EnumMember(Value = "DiagnosticReports")]
    DiagnosticReports = 12, 
    [EnumMember(Value = "DiagnosticReportsRetired")]
    DiagnosticReportsRetired = 13, 
    [EnumMember(Value = "DirectXDiagnosisInfo")]
    DirectXDiagnosisInfo = 14, 
    /// <summary>
    /// Obvoto (15) and ObvotoLogs (58) are distinct members with distinct strings, so a switch must
    /// list both where both apply.
    /// </summary>
    [EnumMember(Value = "Obvoto")]
    Obvoto = 15, 
    [EnumMember(Value = "EpocCamLogs")]
    EpocCamLogs = 16, 
    [EnumMember(Value = "GameCaptureHdLibraryPermissions")]
    GameCaptureHdLibraryPermissions = 17, 
    [EnumMember(Value = "GameCaptureHdLibraryStructure")]
    GameCaptureHdLibraryStructure = 18, 
    [EnumMember(Value = "GameCaptureHdPreferences")]
    GameCaptureHdPreferences = 19, 
    /// <summary>
    /// InstalledApplicationsList and InstalledApplicationsList64Bit are separate values; a prefix
    /// test on the string would match both.
    /// </summary>
    [EnumMember(Value = "InstalledApplicationsList")]
    InstalledApplicationsList = 20, 
    [EnumMember(Value = "InstalledApplicationsList64Bit")]
    InstalledApplicationsList64Bit = 21, 
    [EnumMember(Value = "InstalledUpdates")]
    InstalledUpdates = 22, 
    [EnumMember(Value = "Ioreg")]
    Ioreg = 23, 
    [EnumMember(Value = "LaunchItems")]
    LaunchItems = 24, 
    [EnumMember(Value = "LaunchServices")]
    LaunchServices = 25, 
    [EnumMember(Value = "Minidump")]
    Minidump = 26, 
    [EnumMember(Value = "ObsLinkApplicationSupport")]
    ObsLinkApplicationSupport = 27, 
    [EnumMember(Value = "ObsStudio")]
    ObsStudio = 28, 
    [EnumMember(Value = "PerformanceLog")]
    PerformanceLog = 29, 
    [EnumMember(Value = "ProcessList")]
    ProcessList = 30, 
    [EnumMember(Value = "ProgramData")]
    ProgramData = 31, 
    [EnumMember(Value = "ProgramDataXSplit")]
    ProgramDataXSplit = 32, 
    [EnumMember(Value = "QuickTimeComponents")]
    QuickTimeComponents = 33, 
    [EnumMember(Value = "ScreenLinkLogs")]
    ScreenLinkLogs = 34, 
    [EnumMember(Value = "Sentry")]
    Sentry = 35, 
    [EnumMember(Value = "SetPermission")]
    SetPermission = 36, 
    [EnumMember(Value = "StreamLabObs")]
    StreamLabObs = 37, 
    /// <summary>
    /// Studio (38), StudioLogs (59) and StudioSummaryLogs (66) are separate members spread across
    /// the range, so their numbers carry no grouping.
    /// </summary>
    [EnumMember(Value = "Studio")]
    Studio = 38, 
    /// <summary>
    /// WaveLink3, WaveLink3Config and WaveLink3SummaryLogs likewise sit at 39, 40 and 67; numeric
    /// order says nothing about which items belong together.
    /// </summary>
    [EnumMember(Value = "WaveLink3")]
    WaveLink3 = 39, 
    [EnumMember(Value = "WaveLink3Config")]
    WaveLink3Config = 40, 
    [EnumMember(Value = "WaveCast")]
    WaveCast = 41,
    [EnumMember(Value = "SparkleUpdateLog")]
    SparkleUpdateLog = 42,
    [EnumMember(Value = "StreamDeckPluginLogs")]
    StreamDeckPluginLogs = 43,
    [EnumMember(Value = "StreamDeckPreferences")]
    StreamDeckPreferences = 44,
    [EnumMember(Value = "SystemEventLog")]
    SystemEventLog = 45,
    [EnumMember(Value = "SystemInfo")]
    SystemInfo = 46,
    [EnumMember(Value = "SystemInfoLog")]
    SystemInfoLog = 47,
    [EnumMember(Value = "SystemLog")]
    SystemLog = 48,
    [EnumMember(Value = "ThunderboltDockUtilityPreferences")]
    ThunderboltDockUtilityPreferences = 49,
    /// <summary>
    /// UsbTree and UsbTreeView are separate values despite the shared prefix.
    /// </summary>
    [EnumMember(Value = "UsbTree")]
    UsbTree = 50,
    [EnumMember(Value = "UsbTreeView")]
    UsbTreeView = 51,
    [EnumMember(Value = "UserCrashReporter")]
    UserCrashReporter = 52,
    [EnumMember(Value = "UserDiagnosticReports")]
    UserDiagnosticReports = 53,
    [EnumMember(Value = "UserQuickTimeComponents")]
    UserQuickTimeComponents = 54,
    [EnumMember(Value = "VideoCapturePreferences")]
    VideoCapturePreferences = 55,
    [EnumMember(Value = "WaveLinkPreferences")]
    WaveLinkPreferences = 56,
    [EnumMember(Value = "WaveLinkSettings")]
    WaveLinkSettings = 57,
    /// <summary>
    /// This member has the same name as CollectGroupEnum.ObvotoLogs but the value 58, not 1.
    /// </summary>
    [EnumMember(Value = "ObvotoLogs")]
    ObvotoLogs = 58,
    [EnumMember(Value = "StudioLogs")]
    StudioLogs = 59,
    /// <summary>
    /// ZipFiles is 60 here, so a cast such as (CollectGroupEnum)CollectStateEnum.ZipFiles gives 60,
    /// which no CollectGroupEnum member has, not CollectGroupEnum.ZipFiles.
    /// </summary>
    [EnumMember(Value = "ZipFiles")]
    ZipFiles = 60,
    [EnumMember(Value = "AppXDeploymentServer")]
    AppXDeploymentServer = 61,
    [EnumMember(Value = "AppxPackagingOM")]
    AppxPackagingOM = 62,
    [EnumMember(Value = "MsiInstallLog")]
    MsiInstallLog = 63,
    [EnumMember(Value = "SetupInstallLog")]
    SetupInstallLog = 64,
    [EnumMember(Value = "InnoSetupLog")]
    InnoSetupLog = 65,
    [EnumMember(Value = "StudioSummaryLogs")]
    StudioSummaryLogs = 66,
    [EnumMember(Value = "WaveLink3SummaryLogs")]
    WaveLink3SummaryLogs = 67,
    /// <summary>
    /// WaveCastSummaryLogs holds the highest value, 68; any range check against the defined members
    /// has to change when a member is appended.
    /// </summary>
    [EnumMember(Value = "WaveCastSummaryLogs")]
    WaveCastSummaryLogs = 68,
}
