/*
 * Drives the home screen: it keeps the two dump check boxes persisted through AppStateUtil, hands
 * them to the collecting-files screen, and runs the update flow. CheckUpdate asks the platform hub
 * for version data and ValidateVersion filters it. ShowConfirmDialog then publishes the matching
 * ConfirmModel through the shared Constants.Confirm, which ConfirmViewModel reads, and opens
 * ConfirmWindow. The window's Closed handler either records a remind-later choice or posts
 * ExecuteYesAction, which starts the Windows upgrader process or opens the macOS update window; on
 * success, both paths clear saved state and exit. Whenever no update goes ahead, CheckAppState
 * offers to restore the last screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.SimpleRouter;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases.UpdateApplication;
using MiraDex.Core.WebSocket;
using MiraDex.UI.Common;
using MiraDex.UI.Models;
using MiraDex.UI.Utils;
using MiraDex.UI.Windows;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using WindowsProcess = System.Diagnostics.Process;

namespace MiraDex.UI.ViewModels;

public partial class HomeScreenViewModel : ViewModelBase
{
    /// <summary>
    /// Wait, in milliseconds, that gives the closing popup time to draw before the upgrader starts
    /// and the process exits.
    /// </summary>
    private const int ClosingPopupRenderDelayMs = 250;

    private readonly ILogger<HomeScreenViewModel> _logger;
    private readonly HistoryRouter<ViewModelBase> _router;
    private readonly IReporterMessageClient _reporterMessageClient;
    private readonly MemoryStorage _memoryStorage;
    /// <summary>
    /// Confirm definitions that ShowConfirmDialog looks up by Key; only the auto-update entry
    /// exists.
    /// </summary>
    private readonly List<ConfirmModel> _confirms;

    [ObservableProperty] private bool _isBsodDumpsChecked;
    [ObservableProperty] private bool _isCrashDumpsChecked;
    /// <summary>
    /// Name of the screen to restore; a non-empty value makes CheckAppState open the restore
    /// prompt, and changes to it never trigger a save.
    /// </summary>
    [ObservableProperty] private string _lastScreen = string.Empty;

    public HomeScreenViewModel(
        ILogger<HomeScreenViewModel> logger,
        HistoryRouter<ViewModelBase> router,
        IReporterMessageClient reporterMessageClient,
        MemoryStorage memoryStorage)
    {
        _confirms =
        [
            new()
            {
                // The content text is used as a format string later, when ShowConfirmDialog
                // inserts the new version number.
                Content = LanguageUtils.GetLanguageResource("ConfirmAutoUpdateContent"),
                Title = LanguageUtils.GetLanguageResource("ConfirmAutoUpdateTitle"),
                NoTitle = LanguageUtils.GetLanguageResource("ConfirmAutoUpdateNoTitle"),
                YesTitle = LanguageUtils.GetLanguageResource("ConfirmAutoUpdateYesTitle"),
                Key = ConfirmKey.AutoUpdate,
                IsDanger = false
            }
        ];
        
        _logger = logger;
        _router = router;
        _reporterMessageClient = reporterMessageClient;
        _memoryStorage = memoryStorage;

        // Only these two check-box properties are registered with the tracker, and Load runs
        // before Save, so Save writes whatever Load applied rather than the field defaults.
        AppStateUtil.Tracker
            .Configure<HomeScreenViewModel>()
            .Property(x => x.IsBsodDumpsChecked)
            .Property(x => x.IsCrashDumpsChecked);

        AppStateUtil.Load(this);
        AppStateUtil.Save(this);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        // LastScreen is not a tracked property, so no save is needed when it changes; every other
        // change saves the tracked state at once.
        if (e.PropertyName == nameof(LastScreen))
        {
            return;
        }
        
        AppStateUtil.Save(this);
    }

    [RelayCommand]
    private void Navigate()
    {
        _logger.LogInformation("Navigating to Collecting Files screen");

        // GoTo is assumed to return the new screen's view model; the current check-box choices are
        // copied onto it so both screens start out in agreement.
        var viewModel = _router.GoTo<CollectingFilesViewModel>()!;
        viewModel.IsCrashDumpsChecked = IsCrashDumpsChecked;
        viewModel.IsBsodDumpsChecked = IsBsodDumpsChecked;
    }

    [RelayCommand]
    private async Task CheckUpdate()
    {
        if (Design.IsDesignMode)
        {
            return;
        }

        // The remind flag and the version data are reset before the request, so a failed or
        // rejected check never leaves data from an earlier check in place.
        _memoryStorage.IsRemindUpdateApplication = false;
        _memoryStorage.VersionInfomationApplication = null;
        _logger.LogInformation("Getting the version information from the server");
        var response = MiraDex.Core.Constants.IsWindows
            ? await _reporterMessageClient.HubServerWindows.GetUpdateInformation()
            : await _reporterMessageClient.HubServerMac.GetUpdateInformation();
        // A rejected response is not stored; ValidateVersion has already logged the reason and
        // started the restore-state check.
        if (!ValidateVersion(response.Result))
        {
            _logger.LogWarning("The version validation failed");
            return;
        }

        _memoryStorage.VersionInfomationApplication = response.Result;
        _logger.LogInformation($"New version {_memoryStorage.VersionInfomationApplication?.NewVersion} is available");
        // Goes through the command rather than a direct call, passing the auto-update key that
        // selects the matching entry in _confirms.
        ShowConfirmDialogCommand.Execute(ConfirmKey.AutoUpdate);
    }
    
    private bool ValidateVersion(GetVersionApplicationResponse result)
    {
        var currentOsVersion = Environment.OSVersion.Version;
        // All five conditions are computed while the array is built, so each one is written to
        // cope with a null result; the loop then reports only the first one that holds. For
        // example, with NewVersion equal to OldVersion, the second check matches, logs its message
        // and returns false.
        var checks = new[]
        {
            (result?.NewVersion == null, (Action)(() => _logger.LogError("Failed to get the version of application from the server"))),
            (result?.NewVersion <= result?.OldVersion, () => _logger.LogInformation("New version is less than or equal to old version")),
            (result?.SupportedOSVersionGT > currentOsVersion, () => _logger.LogInformation("The current OS version is less than the minimum supported OS version")),
            (result?.SupportedOSVersionLT is not null && result.SupportedOSVersionLT < currentOsVersion, () => _logger.LogInformation("The current OS version is greater than the maximum supported OS version")),
            (string.IsNullOrEmpty(result?.DownloadURL), () => _logger.LogInformation("No download URL available for the current platform/architecture"))
        };

        foreach (var (condition, action) in checks)
        {
            if (!condition)
            {
                continue;
            }
            
            action();
            // Every rejection leads to the restore-state prompt, the same follow-up as a
            // remind-later answer.
            CheckAppStateCommand.Execute(null);
            return false;
        }

        return true;
    }

    [RelayCommand]
    private void ShowConfirmDialog(string key)
    {
        if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
        {
            return;
        }

        // The dialog needs an owner, so without a desktop lifetime or a window named Main nothing
        // is shown and Constants.Confirm stays unchanged.
        var mainWindow = desktop.Windows.FirstOrDefault(x => x.Name != null && x.Name.Equals("Main"));
        if (mainWindow is null)
        {
            return;
        }

        // Stored in the shared Constants.Confirm before the window is created, because
        // ConfirmViewModel reads that value when it is constructed, and the Closed handler and
        // ExecuteYesAction read it afterwards.
        Constants.Confirm = _confirms.Find(x => !string.IsNullOrEmpty(x.Key) && x.Key.Equals(key));
        if (Constants.Confirm is null)
        {
            return;
        }

        if (key == ConfirmKey.AutoUpdate && Constants.Confirm.Content is not null)
        {
            // Fills the format placeholders in the localized text with the version saved by
            // CheckUpdate; a null version leaves them empty.
            Constants.Confirm.Content = string.Format(
                Constants.Confirm.Content,
                _memoryStorage.VersionInfomationApplication?.NewVersion);
        }

        var confirmWindow = new ConfirmWindow();
        confirmWindow.Closed += (_,_) =>
        {
            // Anything other than an explicit yes, including a cleared Confirm, counts as
            // declining; for the update, that sets the remind flag and moves on to the
            // restore-state check.
            if (Constants.Confirm?.IsYesAction != true)
            {
                if (key == ConfirmKey.AutoUpdate)
                {
                    _logger.LogInformation("User choosed to remind about update later");
                    _memoryStorage.IsRemindUpdateApplication = true;
                    CheckAppStateCommand.Execute(null);
                }
                
                return;
            }
            
            _logger.LogInformation("User confirmed the action");
            _memoryStorage.IsRemindUpdateApplication = false;
            // Posted rather than run inline, so the yes action starts after the Closed handler has
            // finished on the UI thread.
            Dispatcher.UIThread.Post(() => ExecuteYesActionCommand.Execute(null));
        };
        // ShowDialog is not awaited; all follow-up happens in the Closed handler above.
        confirmWindow.ShowDialog(mainWindow);
    }

    [RelayCommand]
    private void ExecuteYesAction()
    {
        // Dispatches on the key of the confirm last shown; keys other than auto-update have no
        // action.
        if (Constants.Confirm?.Key == ConfirmKey.AutoUpdate)
        {
            AutoUpdateApplication();
        }
    }

    private void AutoUpdateApplication()
    {
        if (MiraDex.Core.Constants.IsWindows)
        {
            AutoUpdateApplicationWindows();
        }
        else
        {
            AutoUpdateApplicationMac();
        }
    }

    /// <summary>
    /// Declared async void, so any exception must be caught here; the catch only logs it and the
    /// app keeps running.
    /// </summary>
    private async void AutoUpdateApplicationWindows()
    {
        _logger.LogInformation("Launching MiraDex.Upgrader...");
        try
        {
            var versionInfo = _memoryStorage.VersionInfomationApplication;
            // Both a version and a download URL are required before the upgrader is launched.
            if (versionInfo?.Version is null || string.IsNullOrEmpty(versionInfo.DownloadURL))
            {
                _logger.LogError("Version information is incomplete for upgrade");
                return;
            }

            var currentProcessId = WindowsProcess.GetCurrentProcess().Id;
            var outputDirectory = MiraDex.Core.Constants.WindowsUpdateDirectory;
            var mainAppProtocol = Core.Constants.WindowsMainAppProtocol;

            var mainAppDir = Path.GetDirectoryName(Environment.ProcessPath ?? string.Empty) ?? string.Empty;
            const string upgraderExe = Core.Constants.WindowsUpgraderExecutableName;
            
            // Looks for the upgrader in a subfolder beside the executable, then in the same
            // subfolder one level up; for an app in App/bin, it tries App/bin/<dir>/<exe> and then
            // App/<dir>/<exe>. The second path is not checked, so a missing file makes
            // Process.Start throw into the catch.
            var upgraderPath = Path.Combine(mainAppDir, Core.Constants.UpgraderDirectoryName, upgraderExe);
            if (!File.Exists(upgraderPath))
            {
                upgraderPath = Path.Combine(Path.GetDirectoryName(mainAppDir) ?? mainAppDir, Core.Constants.UpgraderDirectoryName, upgraderExe);
            }

            // This string only feeds the log line; the process gets the same values through
            // ArgumentList, which quotes each item on its own.
            var arguments = $"--version \"{versionInfo.NewVersion}\" " +
                            $"--download-url \"{versionInfo.DownloadURL}\" " +
                            $"--output \"{outputDirectory}\" " +
                            $"--main-process-id {currentProcessId} " +
                            $"--main-app-protocol \"{mainAppProtocol}\" " +
                            $"--platform win";

            _logger.LogInformation(
                "Starting Upgrader at: {UpgraderPath} with args: {Arguments}",
                upgraderPath,
                arguments);

            var psi = new ProcessStartInfo
            {
                FileName = upgraderPath,
                UseShellExecute = false,
            };
            string[] argumentList =
            [
                "--version", $"{versionInfo.NewVersion}",
                "--download-url", $"{versionInfo.DownloadURL}",
                "--output", $"{outputDirectory}",
                "--main-process-id", $"{currentProcessId}",
                "--main-app-protocol", mainAppProtocol,
                "--platform", "win"
            ];
            foreach (var argument in argumentList)
            {
                psi.ArgumentList.Add(argument);
            }
            
            ShowClosingApplicationWindow();
            
            // The popup is shown first and given time to draw, because the process exits right
            // after the upgrader starts.
            await Task.Delay(ClosingPopupRenderDelayMs);
            WindowsProcess.Start(psi);

            // Saved state and update data are cleared before exit, so the next launch starts fresh
            // rather than restoring the old screen or re-prompting.
            AppStateUtil.Clear();
            _memoryStorage.IsRemindUpdateApplication = false;
            _memoryStorage.VersionInfomationApplication = null;

            _logger.LogInformation("Upgrader launched. Exiting Main App.");
            Environment.Exit(0);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to launch MiraDex.Upgrader");
        }
    }

    /// <summary>
    /// Attaches the popup to the main window when one exists, otherwise shows it on its own;
    /// failures are only logged so the upgrade goes on.
    /// </summary>
    private void ShowClosingApplicationWindow()
    {
        try
        {
            var closingWindow = new ClosingApplicationWindow();

            if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                var mainWindow = desktop.Windows
                    .FirstOrDefault(x => x.Name?.Equals("Main") == true);

                if (mainWindow != null)
                {
                    closingWindow.Show(mainWindow);
                    return;
                }
            }

            closingWindow.Show();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to show ClosingApplicationWindow");
        }
    }

    private void AutoUpdateApplicationMac()
    {
        _logger.LogInformation("Opening UpdateApplicationWindow for macOS update...");
        try
        {
            if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
            {
                return;
            }

            var mainWindow = desktop.Windows.FirstOrDefault(x => x.Name != null && x.Name.Equals("Main"));
            if (mainWindow is null)
            {
                return;
            }

            // The view model comes from the IoC container, and the window's Closed handler reads
            // its IsUpdateApplicationFailed flag.
            var viewModel = Ioc.Default.GetRequiredService<UpdateApplicationViewModel>();

            var updateWindow = new UpdateApplicationWindow
            {
                DataContext = viewModel
            };

            updateWindow.Closed += OnUpdateApplicationWindowOnClosed;
            updateWindow.ShowDialog(mainWindow);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to open UpdateApplicationWindow for macOS");
        }
    }

    private void OnUpdateApplicationWindowOnClosed(object? sender, EventArgs e)
    {
        try
        {
            // Acts only when the sender carries an UpdateApplicationViewModel; a failed update
            // just logs and leaves the app running with its saved state kept.
            if (sender is not UpdateApplicationWindow { DataContext: UpdateApplicationViewModel viewModel })
            {
                return;
            }

            if (viewModel.IsUpdateApplicationFailed)
            {
                _logger.LogWarning("Update application failed.");
                return;
            }

            AppStateUtil.Clear();
            _memoryStorage.IsRemindUpdateApplication = false;
            _memoryStorage.VersionInfomationApplication = null;
            _logger.LogInformation("Closing the application");
            Environment.Exit(0);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error occurred while closing the UpdateApplicationWindow");
        }
        finally
        {
            // The handler is detached before Close is invoked on the UI thread, so that Close
            // cannot run this handler a second time.
            if (sender is Window window)
            {
                window.Closed -= OnUpdateApplicationWindowOnClosed;
                Dispatcher.UIThread.Invoke(window.Close);
            }
        }
    }
    
    [RelayCommand]
    private async Task CheckAppState()
    {
        if (Design.IsDesignMode)
        {
            return;
        }

        // Without a recorded last screen, no prompt is needed.
        if (string.IsNullOrEmpty(LastScreen))
        {
            return;
        }
        
        await OpenRestoreAppStateQuestionWindow();
    }
    
    private async Task OpenRestoreAppStateQuestionWindow()
    {
        if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
        {
            _logger.LogError("Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime");
            return;
        }

        // The owner must be the main window of type MainWindow, and a window already named after
        // RestoreAppStateQuestionWindow blocks a second copy of the prompt.
        if (desktop.Windows.FirstOrDefault(x =>
                x.Name?.Equals("Main") == true) is not MainWindow mainWindow)
        {
            _logger.LogError("Main window is null");
            return;
        }

        var dialogWindow = desktop.Windows.FirstOrDefault(x =>
            x.Name?.Equals(nameof(RestoreAppStateQuestionWindow)) == true);

        if (dialogWindow is not null)
        {
            _logger.LogError("Dialog window is not null");
            return;
        }

        var viewModel = Ioc.Default.GetRequiredService<RestoreAppStateQuestionViewModel>();
        // Passes the screen to restore to the dialog's view model; the task completes when the
        // dialog closes.
        viewModel.LastScreen = LastScreen;
        var restoreWindow = new RestoreAppStateQuestionWindow
        {
            DataContext = viewModel
        };
        await restoreWindow.ShowDialog(mainWindow);
    }
}
