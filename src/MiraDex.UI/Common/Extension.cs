/*
 * File-name extension strings, each named to match a constant in FileType so both classes can be
 * read side by side.
 */
namespace MiraDex.UI.Common
{
    public class Extension
    {
        /// <summary>
        /// TextDocument is the .log extension; plain .txt files use TXTFile instead.
        /// </summary>
        public const string TextDocument = ".log";

        public const string TXTFile = ".txt";

        public const string EventLog = ".evtx";

        public const string CSV = ".csv";

        public const string XML = ".xml";

        public const string SystemInformationFile = ".nfo";

        public const string JSONFile = ".json";

        public const string BINFile = ".bin";
    }
}
