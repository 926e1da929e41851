/*
 * Plain data gathered for a support request: contact and ticket details, description texts and
 * attached items.
 */
using MiraDex.UI.Controls.DropZone;
using System.Collections.ObjectModel;

namespace MiraDex.UI.Models
{
    public class TicketDescriptionDataModel
    {
        public string? ZendeskTicketNumber { get; set; }

        public string? Email { get; set; }

        public string? Subject { get; set; }

        public string? ProductTypeLabel { get; set; }

        public string? Description { get; set; }

        public string? Expect { get; set; }

        public string? StepsToReproduce { get; set; }
        
        /// <summary>
        /// Starts null despite its non-nullable type; a collection must be assigned before
        /// attachments are added.
        /// </summary>
        public ObservableCollection<ObvotoDropZoneItemModel> Attachments { get; set; } = null!;
    }
}
