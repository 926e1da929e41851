/*
 * Offers to resume a previous session: the constructor has AppStateUtil load saved state into this
 * instance, LoadCache turns the saved LastScreen code into a route on the shared HistoryRouter,
 * and ClearCache instead wipes the saved state and asks the platform's hub server to delete the
 * temp directory. The screen-code switch maps each known code to its view model and sends unknown
 * codes to the Home screen. The design-time subclass passes null for every dependency, so the
 * navigation path returns early in design mode before it touches the logger or router.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.SimpleRouter;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.WebSocket;
using MiraDex.UI.Utils;

namespace MiraDex.UI.ViewModels;

public partial class RestoreAppStateQuestionViewModel : ViewModelBase
{
    private readonly ILogger<RestoreAppStateQuestionViewModel> _logger;
    private readonly HistoryRouter<ViewModelBase> _router;
    private readonly IReporterMessageClient _reporterMessageClient;

    /// <summary>
    /// Screen code of the last visited screen; an empty value means there is nothing to resume, and
    /// OpenLastScreen then leaves the current screen in place.
    /// </summary>
    [ObservableProperty]
    private string _lastScreen = string.Empty;

    public RestoreAppStateQuestionViewModel(
        ILogger<RestoreAppStateQuestionViewModel> logger,
        HistoryRouter<ViewModelBase> router,
        IReporterMessageClient reporterMessageClient)
    {
        _logger = logger;
        _router = router;
        _reporterMessageClient = reporterMessageClient;

        AppStateUtil.Tracker
            .Configure<MainViewModel>()
            .Property(x => x.LastScreen);
            
        AppStateUtil.Load(this);
    }

    [RelayCommand]
    private void LoadCache()
    {
        // Navigates using whatever LastScreen holds when the command runs, including a value
        // loaded at construction.
        OpenLastScreen(LastScreen);
    }

    [RelayCommand]
    private async Task ClearCache()
    {
        // Saved state is cleared before the directory deletion, so it is gone even if the deletion
        // fails; that failure is only logged, and no navigation follows either way.
        _logger.LogInformation("Cache cleared!");
        AppStateUtil.Clear();

        // The same IsWindows flag picks both the directory and the hub endpoint, so the Windows
        // temp path only goes to the Windows hub and the Mac path only to the Mac hub.
        var tempDirectory = Constants.IsWindows
            ? Constants.WindowsTempDirectory
            : Constants.MacTempDirectory;

        var isSuccess = Constants.IsWindows
            ? await _reporterMessageClient.HubServerWindows.DeleteDirectory(tempDirectory)
            : await _reporterMessageClient.HubServerMac.DeleteDirectory(tempDirectory);

        if (!isSuccess)
        {
            _logger.LogError("Failed to delete the TEMP directory: {TempDirectory}", tempDirectory);
        }
    }

    private void OpenLastScreen(string screenCode)
    {
        // Checked before the logger and router are used, because the design-time instance has
        // neither.
        if (Design.IsDesignMode) return;
        
        // A null or empty code logs a warning and returns without navigating.
        if (String.IsNullOrEmpty(screenCode))
        {
            _logger.LogWarning("Empty screen code");
            return;
        }
        
        _logger.LogInformation("Cache detected!");

        // Each case compares against a Common.ScreenCode constant; for example, the SummaryScreen
        // code routes to SummaryViewModel, and a code that matches no case is logged and routed to
        // Home.
        switch (screenCode)
        {
            case Common.ScreenCode.HomeScreen:
                _logger.LogInformation("Navigating to Home screen");
                _router.GoTo<HomeScreenViewModel>();
                break;
            case Common.ScreenCode.CollectingFilesScreen:
                _logger.LogInformation("Navigating to Collecting Files screen");
                _router.GoTo<CollectingFilesViewModel>();
                break;
            case Common.ScreenCode.CaseSelectionScreen:
                _logger.LogInformation("Navigating to Case Selection screen");
                _router.GoTo<CaseSelectionViewModel>();
                break;
            case Common.ScreenCode.TicketDescriptionScreen:
                _logger.LogInformation("Navigating to Ticket Description screen");
                _router.GoTo<TicketDescriptionViewModel>();
                break;
            case Common.ScreenCode.SummaryScreen:
                _logger.LogInformation("Navigating to Summary screen");
                _router.GoTo<SummaryViewModel>();
                break;
            case Common.ScreenCode.ViewFilesScreen:
                // View Files is a dialog of the Summary screen, not a route: resume on Summary.
                _logger.LogInformation("Navigating to View Files screen");
                _router.GoTo<SummaryViewModel>();
                break;
            case Common.ScreenCode.UploadAndWaitScreen:
                _logger.LogInformation("Navigating to Upload And Wait screen");
                _router.GoTo<UploadAndWaitViewModel>();
                break;
            case Common.ScreenCode.SendSuggestionScreen:
                _logger.LogInformation("Navigating to Send Suggestion screen");
                _router.GoTo<SendSuggestionViewModel>();
                break;
            case Common.ScreenCode.AnalysisResultScreen:
                _logger.LogInformation("Navigating to Analysis Result screen");
                _router.GoTo<AnalysisResultViewModel>();
                break;
            case Common.ScreenCode.UpdatingSupportCaseScreen:
                _logger.LogInformation("Navigating to Updating Support Case screen");
                _router.GoTo<UpdatingSupportCaseViewModel>();
                break;
            default:
                _logger.LogWarning("Invalid screen code: {ScreenCode}", screenCode);
                _router.GoTo<HomeScreenViewModel>();
                break;
        }
    }
}

public class DesignRestoreAppStateQuestionViewModel : RestoreAppStateQuestionViewModel
{
    /// <summary>
    /// Passes null for every dependency so the designer can build the view model without any
    /// services.
    /// </summary>
    public DesignRestoreAppStateQuestionViewModel() : base(null!, null!, null!)
    {
    }
}
