/*
 * Display type-name strings for the same file kinds as Extension, plus FileFolder for directories.
 */
namespace MiraDex.UI.Common
{
    public class FileType
    {
        public const string FileFolder = "File folder";

        public const string TextDocument = "Text Document";

        public const string TXTFile = "TXT File";

        public const string EventLog = "Event Log";

        /// <summary>
        /// Unlike the other constants, CSV and XML are not plain-language labels, so compare them
        /// exactly as written.
        /// </summary>
        public const string CSV = "ET.XIs.6";

        public const string XML = "xmlfile";

        public const string SystemInformationFile = "System Information File";

        public const string JSONFile = "JSON File";

        public const string BINFile = "BIN File";
    }
}
