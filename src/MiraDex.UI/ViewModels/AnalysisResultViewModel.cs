/*
 * Backs the screen that shows analysis suggestions and lets the user either report which
 * suggestions worked or escalate. Either request goes to a hub server chosen by platform, and the
 * result is later handed to the support-case screen. Three properties are persisted through a
 * tracker: they are loaded once in the constructor and saved on every property change. Submit
 * picks the escalate or worked-suggestions path from IsEscalate. Each path awaits the server,
 * drops the reply if IsSending has been cleared meanwhile, and on success sets IsResponseSuccess
 * and the ticket number that Navigate later passes on.
 */
using Avalonia.Controls;
using Avalonia.SimpleRouter;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.WebSocket;
using MiraDex.UI.Common;
using MiraDex.UI.Models;
using MiraDex.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Constants = MiraDex.Core.Constants;

namespace MiraDex.UI.ViewModels
{
    public partial class AnalysisResultViewModel : ViewModelBase
    {
        [ObservableProperty]
        private bool _isResponseSuccess;
        [ObservableProperty]
        private bool _isSending;
        [ObservableProperty]
        private bool _isHaveATicket;
        [ObservableProperty]
        private bool _isEscalate;

        [ObservableProperty]
        private List<SuggestionModel> _suggestions;
        [ObservableProperty]
        private string _mainTitle = string.Empty;
        [ObservableProperty]
        private string _subTitle = string.Empty;
        [ObservableProperty]
        private string _newZendeskTicketNumber = string.Empty;
        [ObservableProperty]
        private List<string> _workedSuggestions = new List<string>(); // Initialize collection with default value

        private readonly ILogger<AnalysisResultViewModel> _logger;
        private readonly MemoryStorage _memoryStorage;
        private readonly IReporterMessageClient _reporterMessageClient;
        private readonly HistoryRouter<ViewModelBase> _router;
        public AnalysisResultViewModel(ILogger<AnalysisResultViewModel> logger, HistoryRouter<ViewModelBase> router, IReporterMessageClient reporterMessageClient, MemoryStorage memoryStorage)
        {
            _logger = logger;
            _router = router;
            _reporterMessageClient = reporterMessageClient;
            _memoryStorage = memoryStorage;

            // Only these three properties are restored and saved, and the tracker must be
            // configured before Load so it knows which ones to apply.
            AppStateUtil.Tracker!.Configure<AnalysisResultViewModel>()
                .Property(x => x.IsResponseSuccess)
                .Property(x => x.IsHaveATicket)
                .Property(x => x.Suggestions);

            // Restore all properties to their state from last quit
            AppStateUtil.Load(this);
        }

        public void RaisePropertyChanged()
        {
            // Raises a notification named after this method rather than any property, which still
            // runs the override below and so saves the tracked state on demand.
            OnPropertyChanged(nameof(RaisePropertyChanged));
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Save all properties when they are changed
            // Notes: Can not store a model.(From EnvironmentService) Error: System.Text.Json.Serialization.JsonException: Object cycle was detected when serializing property 'IncomeRoute'. Consider using ReferenceHandler.Preserve on DeserializeOptions to support cycles.
            AppStateUtil.Save(this);

            // Runs for every property, tracked or not, so each change writes state before
            // listeners are notified.
            base.OnPropertyChanged(e);
        }

        [RelayCommand]
        private void Navigate(bool isEscalate)
        {
            if (Design.IsDesignMode) return;

            _logger.LogInformation("Navigating to Updating Support screen");
            var vm = _router!.GoTo<UpdatingSupportCaseViewModel>();

            // With isEscalate true and two worked suggestions, the first flag is true; with
            // isEscalate false and none, the second is true; the two mixed cases leave both flags
            // false.
            vm.IsFinishWithEscalateAndSuggestion = isEscalate && WorkedSuggestions.Count > 0;
            vm.IsFinishWithoutEscalateAndSuggestion = !isEscalate && WorkedSuggestions.Count == 0;
            vm.NewZendeskTicketNumber = NewZendeskTicketNumber;
        }

        [RelayCommand]
        private async Task Submit()
        {
            if (Design.IsDesignMode)
            {
                // In design mode the command only waits five seconds and sends nothing.
                await Task.Delay(5000);
                return;
            }

            if (IsEscalate)
            {
                await Escalate();
                return;
            }

            await SendWorkedSuggestions();
        }

        private async Task SendWorkedSuggestions()
        {
            _logger.LogInformation("Preparing to send worked suggestions to the server");
            // The platform flag picks the hub; both calls take the upload request held in memory
            // storage plus the selected suggestion texts.
            var response = Constants.IsWindows
                ? await _reporterMessageClient.HubServerWindows.SendWorkedSuggestions(_memoryStorage.GetUploadUrlRequest, WorkedSuggestions)
                : await _reporterMessageClient.HubServerMac.SendWorkedSuggestions(_memoryStorage.GetUploadUrlRequest, WorkedSuggestions);

            // The flag is read after the await, so if it was cleared while the request was
            // pending, the reply is ignored and no state changes.
            if (!IsSending)
            {
                _logger.LogInformation("User click the cancel button!");
                return;
            }

            // Server receives our message and returns a response
            if (response.Status != ObvotoHubResponseStatusEnum.Success || response.Result is null)
            {
                // A failed status or a missing result leaves IsResponseSuccess and the ticket
                // number as they were.
                _logger.LogInformation("Failed to send worked suggestions to the server");
                return;
            }

            _logger.LogDebug("Successfully sent worked suggestions to the server: {@Result}", response.Result);

            // Directly make the window successful, because the server can't determine which suggestion is available.
            IsResponseSuccess = true;
            // No ticket is created on this path, so any number from an earlier escalation is
            // cleared and Navigate passes an empty value.
            NewZendeskTicketNumber = string.Empty;
        }
        private async Task Escalate()
        {
            _logger.LogInformation("Preparing to escalate to the server");
            var response = Constants.IsWindows
                ? await _reporterMessageClient.HubServerWindows.Escalate(_memoryStorage.GetUploadUrlRequest)
                : await _reporterMessageClient.HubServerMac.Escalate(_memoryStorage.GetUploadUrlRequest);

            if (!IsSending)
            {
                _logger.LogInformation("User click the cancel button!");
                return;
            }

            // Server receives our message and returns a response
            if (response.Status != ObvotoHubResponseStatusEnum.Success || response.Result is null)
            {
                _logger.LogInformation("Failed to escalate to the server");
                return;
            }

            _logger.LogDebug("Successfully escalate to the server: {@Result}", response.Result.Body);

            IsResponseSuccess = true;
            // Interpolation turns the returned ticket number into text, giving an empty string if
            // it is null.
            NewZendeskTicketNumber = $"{response.Result.ZendeskTicketNumber}";
        }
    }
}
