/*
 * Keeps the ticket description form state and its validation flags, and saves them through
 * AppStateUtil on every property change. The constructor registers the tracked properties and then
 * restores any saved values. Navigate moves to case selection, or to the summary screen, and hands
 * the summary view model the current ticket data and the has-ticket flag.
 */
using Avalonia.SimpleRouter;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UI.Models;
using MiraDex.UI.Utils;

using MiraDex.UI.Common;
namespace MiraDex.UI.ViewModels
{
    public partial class TicketDescriptionViewModel : ViewModelBase
    {
        private readonly ILogger<TicketDescriptionViewModel> _logger;
        private readonly HistoryRouter<ViewModelBase> _router;

        [ObservableProperty] private TicketDescriptionDataModel _ticketDescription = new();
        [ObservableProperty] private bool _isEnableContinueButton;
        [ObservableProperty] private bool _isErrorEmail;
        [ObservableProperty] private bool _isErrorZendeskTicketNumber;
        [ObservableProperty] private bool _isHaveATicket;
        [ObservableProperty] private string _messageErrorZendeskTicketNumber = string.Empty;

        public TicketDescriptionViewModel(ILogger<TicketDescriptionViewModel> logger, HistoryRouter<ViewModelBase>? router)
        {
            _logger = logger;
            // The router may be null, as in the design subclass. Navigate returns in design mode
            // before it reaches the router.
            _router = router!;

            // The tracker has to know these properties before Load runs; a property left off this
            // list is neither saved nor restored.
            AppStateUtil.Tracker.Configure<TicketDescriptionViewModel>()
                .Property(x => x.TicketDescription)
                .Property(x => x.IsEnableContinueButton)
                .Property(x => x.IsErrorEmail)
                .Property(x => x.IsErrorZendeskTicketNumber)
                .Property(x => x.IsHaveATicket)
                .Property(x => x.MessageErrorZendeskTicketNumber);

            AppStateUtil.Load(this);
        }

        public void RaisePropertyChanged()
        {
            // Raises a change under this method's own name, which goes through the override below
            // and so forces a save.
            OnPropertyChanged(nameof(RaisePropertyChanged));
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Saving before the base call means the stored state already matches the new value
            // when listeners run.
            AppStateUtil.Save(this);
            base.OnPropertyChanged(e);
        }

        [RelayCommand]
        private void Navigate(string parameter = "")
        {
            if (Avalonia.Controls.Design.IsDesignMode) return;

            // Any parameter other than these two screen codes does nothing.
            switch (parameter)
            {
                case ScreenCode.CaseSelectionScreen:
                    _logger.LogInformation("Navigating to Case Selection screen");
                    _router.GoTo<CaseSelectionViewModel>();
                    break;
                case ScreenCode.SummaryScreen:
                    _logger.LogInformation("Navigating to Summary screen");
                    var summaryVm = _router.GoTo<SummaryViewModel>();
                    // The summary screen gets its data after GoTo returns, so the values are set
                    // on the view model the router navigated to.
                    summaryVm.TicketDescription = TicketDescription;
                    summaryVm.IsHaveATicket = IsHaveATicket;
                    break;
            }
        }
    }
}
