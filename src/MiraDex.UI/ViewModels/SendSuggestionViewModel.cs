/*
 * Drives the escalation step: Submit sends the stored upload request to the platform's hub server,
 * and on success sets IsSendEscalate and the new ticket number, which Navigate later hands to the
 * Updating Support Case screen. The constructor registers the title and progress flags with
 * AppStateUtil and loads saved values, and the OnPropertyChanged override then saves state again
 * on every property change. Navigate routes first and then copies IsHaveATicket or the ticket
 * number into the view model the router returns.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.SimpleRouter;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.WebSocket;
using MiraDex.UI.Common;
using MiraDex.UI.Utils;
using Constants = MiraDex.Core.Constants;

namespace MiraDex.UI.ViewModels;

public partial class SendSuggestionViewModel : ViewModelBase
{
    private readonly ILogger<SendSuggestionViewModel> _logger;
    private readonly MemoryStorage _memoryStorage;
    private readonly IReporterMessageClient _reporterMessageClient;
    private readonly HistoryRouter<ViewModelBase> _router;

    [ObservableProperty]
    private string _mainTitle = string.Empty;

    [ObservableProperty]
    private string _subTitle = string.Empty;

    /// <summary>
    /// Set only by a successful Submit, and it is not in the tracked property list in the
    /// constructor.
    /// </summary>
    [ObservableProperty]
    private string _newZendeskTicketNumber = string.Empty;

    [ObservableProperty]
    private bool _isSending;

    [ObservableProperty]
    private bool _isHaveATicket;
    
    [ObservableProperty]
    private bool _isSendEscalate;

    public SendSuggestionViewModel(
        ILogger<SendSuggestionViewModel> logger,
        HistoryRouter<ViewModelBase> router,
        IReporterMessageClient reporterMessageClient,
        MemoryStorage memoryStorage)
    {
        _logger = logger;
        _router = router;
        _reporterMessageClient = reporterMessageClient;
        _memoryStorage = memoryStorage;
        
        AppStateUtil.Tracker
            .Configure<SendSuggestionViewModel>()
            .Property(x => x.IsSending)
            .Property(x => x.IsSendEscalate)
            .Property(x => x.IsHaveATicket)
            .Property(x => x.MainTitle)
            .Property(x => x.SubTitle);
            
        AppStateUtil.Load(this);
    }
    
    /// <summary>
    /// Raises a change notification, which runs the override below and so saves state on demand.
    /// </summary>
    public void RaisePropertyChanged()
    {
        OnPropertyChanged(nameof(RaisePropertyChanged));
    }
    
    /// <summary>
    /// Saves before raising the event, so every property change, tracked or not, writes state, and
    /// handlers run after the save.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        AppStateUtil.Save(this);
        base.OnPropertyChanged(e);
    }

    [RelayCommand]
    private void Navigate(string parameter = "")
    {
        if (Design.IsDesignMode) return;

        // Parameters that match neither case, including the empty default, do nothing.
        switch (parameter)
        {
            case ScreenCode.SummaryScreen:
            {
                _logger.LogInformation("Navigating to Summary screen");
                var viewModel = _router.GoTo<SummaryViewModel>();
                viewModel.IsHaveATicket = IsHaveATicket;
                break;
            }
            case ScreenCode.UpdatingSupportCaseScreen:
            {
                _logger.LogInformation("Navigating to Updating Support Case screen");
                var viewModel = _router.GoTo<UpdatingSupportCaseViewModel>();
                // This route resets both finish flags, unlike the Summary route, which only passes
                // IsHaveATicket.
                viewModel.IsFinishWithEscalateAndSuggestion = false;
                viewModel.IsFinishWithoutEscalateAndSuggestion = false;
                viewModel.NewZendeskTicketNumber = NewZendeskTicketNumber;
                break;
            }
        }
    }
    
    [RelayCommand]
    private async Task Submit()
    {
        // In the designer the command waits five seconds and returns without contacting the
        // server.
        if (Design.IsDesignMode)
        {
            await Task.Delay(5000);
            return;
        }
        
        _logger.LogInformation("Preparing to escalate to the server");

        var response = Constants.IsWindows
            ? await _reporterMessageClient.HubServerWindows.Escalate(_memoryStorage.GetUploadUrlRequest)
            : await _reporterMessageClient.HubServerMac.Escalate(_memoryStorage.GetUploadUrlRequest);

        // Checked after the await: if IsSending is false when the response arrives, the result is
        // dropped; Submit itself never sets IsSending.
        if (!IsSending)
        {
            _logger.LogInformation("User click the cancel button!");
            return;
        }

        // A non-Success status or a null result leaves IsSendEscalate and the ticket number
        // unchanged.
        if (response.Status != ObvotoHubResponseStatusEnum.Success || response.Result == null)
        {
            _logger.LogInformation("Failed to escalate to the server");
            return;
        }

        _logger.LogDebug("Successfully escalate to the server: {@Result}", response.Result.Body);
        IsSendEscalate = true;
        // A missing ticket number becomes an empty string rather than null.
        NewZendeskTicketNumber = response.Result.ZendeskTicketNumber?.ToString() ?? string.Empty;
    }
}

public class DesignSendSuggestionViewModel : SendSuggestionViewModel
{
    public DesignSendSuggestionViewModel() : base(null!, null!, null!, null!)
    {
    }
}
