/*
 * Holds the logging settings shared across the app: rolling file limits, the line layout, three
 * log file names per platform, sampling rates, and process-wide name, version and user values that
 * start empty and are set at runtime. The ReporterLogFilePath properties choose between the
 * Windows and Mac paths each time they are read.
 */
using System.Diagnostics.CodeAnalysis;

namespace MiraDex.Core.Plugins.Logger
{
    [ExcludeFromCodeCoverage]

    public class LoggerConstants
    {
        #region Public Variables

        public const string SentryDsn = "<SENTRY_DSN>";
        /// <summary>
        /// 5_242_880 is 5 × 1024 × 1024 bytes.
        /// </summary>
        public const int FileSizeLimitBytes = 5_242_880; // 5 MB
        public const int MaxArchiveFiles = 2;
        /// <summary>
        /// Each line carries a UTC timestamp, thread id, upper-case level, logger name and message;
        /// the exception part, with " | " in front of it, is added only when an exception is
        /// attached.
        /// </summary>
        public const string Layout = "${longdate:universalTime=true} [${threadid}] ${level:uppercase=true} ${logger} - ${message}${onexception: | ${exception:format=@}}";
        /// <summary>
        /// FileName1 has no index, while FileName2 and FileName3 insert .0 and .1 before the
        /// extension.
        /// </summary>
        public const string FileName1 = "MiraDex.log";
        public const string FileName2 = "MiraDex.0.log";
        public const string FileName3 = "MiraDex.1.log";
        public const string DevelopmentEnvironment = "development";
        public const string ProductionEnvironment = "production";
        /// <summary>
        /// Both rates are 1.0, the highest value of the usual 0 to 1 sampling range.
        /// </summary>
        public const double TracesSampleRate = 1.0; 
        public const double ProfilesSampleRate = 1.0;

        #endregion Public Variables

        #region Static

        /// <summary>
        /// Static initializers run in text order, so these directory fields must stay above the
        /// file path fields built from them; moved below, Path.Combine would receive null and throw
        /// during type initialization.
        /// </summary>
        public static readonly string WindowsDirectory = Path.Combine(
            Constants.WindowsWorkingDirectory,
            "logs");

        public static readonly string MacDirectory = Path.Combine(
            Constants.MacWorkingDirectory,
            "logs");

        public static readonly string WindowsReporterLogFilePath1 = Path.Combine(
            WindowsDirectory,
            FileName1);

        public static readonly string WindowsReporterLogFilePath2 = Path.Combine(
            WindowsDirectory,
            FileName2);

        public static readonly string WindowsReporterLogFilePath3 = Path.Combine(
            WindowsDirectory,
            FileName3);

        public static readonly string MacReporterLogFilePath1 = Path.Combine(
            MacDirectory,
            FileName1);

        public static readonly string MacReporterLogFilePath2 = Path.Combine(
            MacDirectory,
            FileName2);

        public static readonly string MacReporterLogFilePath3 = Path.Combine(
            MacDirectory,
            FileName3);

        #endregion Static

        #region Properties

        /// <summary>
        /// ApplicationName, ApplicationVersion and UserId start as empty strings rather than null,
        /// so they can be read before anything sets them.
        /// </summary>
        public static string ApplicationName
        {
            get;
            set;
        } = string.Empty;

        public static string ApplicationVersion
        {
            get;
            set;
        } = string.Empty;

        public static string UserId
        {
            get;
            set;
        } = string.Empty;

        /// <summary>
        /// Any OS that is not Windows, Linux included, gets the Mac path; the check runs on every
        /// read and is not cached.
        /// </summary>
        public static string ReporterLogFilePath1
        {
            get
            {
                if (Constants.IsWindows)
                {
                    return WindowsReporterLogFilePath1;
                }

                return MacReporterLogFilePath1;
            }
        }

        public static string ReporterLogFilePath2
        {
            get
            {
                if (Constants.IsWindows)
                {
                    return WindowsReporterLogFilePath2;
                }

                return MacReporterLogFilePath2;
            }
        }

        public static string ReporterLogFilePath3
        {
            get
            {
                if (Constants.IsWindows)
                {
                    return WindowsReporterLogFilePath3;
                }

                return MacReporterLogFilePath3;
            }
        }

        #endregion Properties
    }
}
