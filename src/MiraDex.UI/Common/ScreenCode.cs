/*
 * Two-letter codes for each application screen; the ticket description screen also has suffixed
 * variants for the with-ticket and without-ticket cases.
 */
namespace MiraDex.UI.Common
{
    public class ScreenCode
    {
        public const string HomeScreen = "AA";

        public const string CollectingFilesScreen = "BB";

        public const string CaseSelectionScreen = "CC";

        public const string TicketDescriptionScreen = "DD";

        /// <summary>
        /// Both variants add a hyphen and three digits to DD, so a check for the DD prefix matches
        /// all three ticket description codes.
        /// </summary>
        public const string TicketDescriptionScreenWithTicket = "DD-001";

        public const string TicketDescriptionScreenWithoutTicket = "DD-002";

        public const string SummaryScreen = "EE";

        public const string ViewFilesScreen = "GG";

        public const string UploadAndWaitScreen = "HH";

        public const string AnalysisResultScreen = "II";

        public const string UpdatingSupportCaseScreen = "KK";

        public const string SendSuggestionScreen = "LL";
    }
}
