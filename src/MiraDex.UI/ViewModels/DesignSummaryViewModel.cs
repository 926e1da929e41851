/*
 * Supplies a summary view model for the visual designer: the base is built with null for all four
 * dependencies, and fixed sample ticket data is filled in so the layout can be previewed.
 */
using MiraDex.UI.Controls.DropZone;
using MiraDex.UI.Models;
using System.Collections.ObjectModel;

namespace MiraDex.UI.ViewModels
{
    public class DesignSummaryViewModel : SummaryViewModel
    {
        public DesignSummaryViewModel() : base(null, null, null, null)
        {
            // Three attachments are included so the designer shows a populated attachment list
            // rather than an empty one.
            TicketDescription = new TicketDescriptionDataModel
            {
                Email = "jane.doe@mail.example",
                ProductTypeLabel = "Stream Deck",
                Subject = "Cannot connect to Stream Deck",
                Description = "I cannot connect to my Stream Deck",
                Expect = "I expect to connect to my Stream Deck",
                StepsToReproduce = "1. Open Stream Deck software\n2. Connect Stream Deck device to computer",
                Attachments = new ObservableCollection<ObvotoDropZoneItemModel>
                {
                    new() { FileName = "Screenshot1.png" },
                    new() { FileName = "Screenshot2.png" },
                    new() { FileName = "Screenshot3.png" }
                }
            };
            // Both flags are set so the preview shows the over-limit warning together with a
            // sample support-info size.
            IsOverLimitSize = true;
            SupportInfoFileSize = "1.2 MB";
        }
    }
}
