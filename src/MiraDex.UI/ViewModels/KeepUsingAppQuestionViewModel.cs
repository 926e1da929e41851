/*
 * Exposes two commands. ClearCache wipes the saved app state, asks the platform's hub server to
 * delete the temp directory, logs a failed delete, and then runs CloseApplicationCommand.
 * CloseApplication shuts the app down through the classic desktop lifetime. ClearCache
 * dereferences both injected fields, so it needs non-null constructor arguments.
 */
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.WebSocket;
using Avalonia.Controls.ApplicationLifetimes;
using MiraDex.UI.Utils;
using System;
using System.Threading.Tasks;
using Avalonia;

namespace MiraDex.UI.ViewModels;

public partial class KeepUsingAppQuestionViewModel : ViewModelBase
{
    private readonly ILogger<KeepUsingAppQuestionViewModel> _logger;
    private readonly IReporterMessageClient _reporterMessageClient;

    
    public KeepUsingAppQuestionViewModel(ILogger<KeepUsingAppQuestionViewModel> logger, IReporterMessageClient reporterMessageClient)
    {
        _logger = logger;
        _reporterMessageClient = reporterMessageClient;
    }

    [RelayCommand]
    private async Task ClearCache()
    {
        _logger.LogInformation("Cache cleared!");
        AppStateUtil.Clear();

        string tempDirectory = Constants.IsWindows ? Constants.WindowsTempDirectory : Constants.MacTempDirectory;
        bool isSuccess = false;

        // The same IsWindows check picks both the directory path and the hub server, so one delete
        // request is awaited per call.
        if (Constants.IsWindows)
            isSuccess = await _reporterMessageClient.HubServerWindows.DeleteDirectory(tempDirectory);
        else
            isSuccess = await _reporterMessageClient.HubServerMac.DeleteDirectory(tempDirectory);
        
        // A failed delete is only logged, and the app still closes.
        if (!isSuccess)
            _logger.LogError("Failed to delete the TEMP directory: {TempDirectory}", tempDirectory);

        CloseApplicationCommand.Execute(null);
    }

    [RelayCommand]
    private void CloseApplication()
    {
        _logger.LogInformation("Close application!");

        // With no current Application, or a lifetime that is not a classic desktop one, the
        // command does nothing.
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.Shutdown();
        }
    }
}
