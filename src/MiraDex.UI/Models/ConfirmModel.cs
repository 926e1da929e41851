/*
 * Plain data for a yes/no confirmation prompt; every string property starts null and must be
 * assigned before use.
 */
namespace MiraDex.UI.Models
{
    public class ConfirmModel
    {
        public string Title { get; set; } = null!;

        public string Content { get; set; } = null!;

        public string NoTitle { get; set; } = null!;

        public string YesTitle { get; set; } = null!;

        public string Key { get; set; } = null!;

        public bool IsYesAction { get; set; }

        public bool IsDanger { get; set; }
    }
}
