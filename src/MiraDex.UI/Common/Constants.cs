/*
 * Holds the chip radio option language keys and two action codes, plus two static settable values
 * shared application-wide.
 */
using MiraDex.UI.Models;

namespace MiraDex.UI.Common;

public class Constants
{
    public const string ChipsRadioNotWorkOptionKey = "ChipsRadioDefaultNotWorkOptionText";

    public const string ChipsRadioWorkOptionText = "ChipsRadioDefaultWorkOptionText";

    public const string ActionDiscard = "ACTION_DISCARD";

    public const string ActionClose = "ACTION_CLOSE";

    /// <summary>
    /// Static auto-properties have one value for the whole process, so the latest assignment is
    /// what every reader sees.
    /// </summary>
    public static ConfirmModel Confirm { get; set; }

    public static bool IsNoDeteledFileFolder { get; set; }
}
