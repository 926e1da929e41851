using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiraDex.Core
{
    [ExcludeFromCodeCoverage]
    public class Constants
    {
        #region Public Variables

        public const string AttachmentsDirectoryName = "Attachments";
        public const string AttachmentsFileNameFormat = "Attachments_{0}.zip";
        public const string ReporterLogFileName = "Reporter.log";
        public const string SupportInfoDirectoryName = "SupportInfo";
        public const string SupportInfoFileNameFormat = "SupportInfo_{0}.zip";
        public const string WindowsInstallerZipFileNameFormat = "MiraDex_{0}_Windows.zip";
        public const string MacInstallerZipFileNameFormat = "MiraDex_{0}_macOS.zip";
        public const string WindowsInstallerFileName = "MiraDex.msix";
        public const string MacInstallerFileName = "MiraDexInstaller.app"; // Folder
        public const string TimestampDirectoryFormat = "yyMMddHHmm";
        public const string EncryptedSignatureKey = "<ENCRYPTED_SIGNATURE_KEY>";
        public const string UpgraderDirectoryName = "Upgrader";
        public const string WindowsUpgraderExecutableName = "MiraDex.Upgrader.exe";
        public const string WindowsMainAppProtocol = "miradex:";

        #endregion Public Variables

        #region Static Variables

        public static readonly string PathSeparator = OperatingSystem.IsWindows() ? "\\" : "/";

        public static readonly JsonSerializerOptions SignalRJsonSerializerOptions = new()
        {
            Converters =
            {
                new JsonStringEnumConverter()
            },
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            ReferenceHandler = ReferenceHandler.IgnoreCycles,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        public static readonly string WindowsWorkingDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Obvoto",
            "Reporter");

        public static readonly string WindowsTempDirectory = Path.Combine(
            WindowsWorkingDirectory,
            "Temp");

        public static readonly string WindowsUpdateDirectory = Path.Combine(
            WindowsWorkingDirectory,
            "Update");

        public static readonly string MacWorkingDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            "Library",
            "Logs",
            "Obvoto",
            "Reporter");

        public static readonly string MacTempDirectory = Path.Combine(
            MacWorkingDirectory,
            "Temp");

        public static readonly string MacUpdateDirectory = Path.Combine(
            MacWorkingDirectory,
            "Update");

        #endregion Static Variables

        #region Properties

        public static bool IsDebug =>
#if DEBUG
            true;
#else
            false;
#endif

        public static bool IsX64 => RuntimeInformation.OSArchitecture == Architecture.X64;

        public static bool IsWindows => OperatingSystem.IsWindows();

        public static bool IsUsingStagingEndpoint
        {
            get;
            set;
        } = false;

        /// <summary>
        /// The version-check address; {0} is the platform (windows or mac). Set from the settings.
        /// </summary>
        public static string AppVersionCheckBaseUrl
        {
            get;
            set;
        } = "https://updates.example/{0}/reporter/final/app-version-check.json.php";

        /// <summary>
        /// The support service's address when the settings give one; null keeps the bucket's own.
        /// </summary>
        public static string? SupportReporterBaseUrl
        {
            get;
            set;
        }

        #endregion
    }
}
