/*
 * Handles the end-of-session question: ClearCache wipes the saved app state, asks the platform's
 * hub server to delete the temp directory, logs a failed deletion and then shuts the app down
 * through the CloseApplication command, while choosing CloseApplication directly shuts down and
 * leaves the saved state in place.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.WebSocket;
using MiraDex.UI.Utils;

namespace MiraDex.UI.ViewModels;

public partial class SaveAppStateQuestionViewModel : ViewModelBase
{
    private readonly ILogger<SaveAppStateQuestionViewModel> _logger;
    private readonly IReporterMessageClient _reporterMessageClient;

    public SaveAppStateQuestionViewModel(
        ILogger<SaveAppStateQuestionViewModel> logger,
        IReporterMessageClient reporterMessageClient)
    {
        _logger = logger;
        _reporterMessageClient = reporterMessageClient;
    }

    [RelayCommand]
    private async Task ClearCache()
    {
        _logger.LogInformation("Cache cleared!");
        AppStateUtil.Clear();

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

        // Runs whether or not the deletion succeeded, so clearing ends by closing the app in both
        // cases.
        CloseApplicationCommand.Execute(null);
    }

    [RelayCommand]
    private void CloseApplication()
    {
        _logger.LogInformation("Close application!");
        // Shutdown happens only under a classic desktop lifetime; under any other lifetime this
        // command only logs.
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.Shutdown();
        }
    }
}

public class DesignSaveAppStateQuestionViewModel : SaveAppStateQuestionViewModel
{
    /// <summary>
    /// Passes null for both dependencies so the designer can construct the view model.
    /// </summary>
    public DesignSaveAppStateQuestionViewModel() : base(null!, null!)
    {
    }
}
