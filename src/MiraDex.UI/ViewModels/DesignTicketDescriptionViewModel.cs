/*
 * Gives the designer a ticket description view model built without logger or router.
 */
namespace MiraDex.UI.ViewModels
{
    public class DesignTicketDescriptionViewModel : TicketDescriptionViewModel
    {
        public DesignTicketDescriptionViewModel() : base(null, null)
        {
        }
    }
}
