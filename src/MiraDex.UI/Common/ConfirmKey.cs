/*
 * String keys that name confirmation prompts: removing a file or folder, discarding or restoring
 * changes, and auto-update.
 */
namespace MiraDex.UI.Common
{
    public class ConfirmKey
    {
        public const string RemoveFileFolder = "REMOVE_FILE_FOLDER";

        public const string DiscardChanges = "DISCARD_CHANGES";

        public const string RestoreChanges = "RESTORE_CHANGES";

        public const string AutoUpdate = "AUTO_UPDATE";
    }
}
