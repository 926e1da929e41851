/*
 * Hosts the main window's routed content, remembers the last visited screen, and runs the
 * update-or-quit flow. The constructor logs version details and hooks the router so each
 * navigation swaps Content and, after the first one, saves LastScreen through AppStateUtil. It
 * then loads the saved state and navigates home, handing over the restored LastScreen.
 * UpdateApplication either goes straight to the save-state question or shows a confirm dialog. The
 * dialog's Closing handler reads the static Constants.Confirm to choose between the upgrade and
 * that question. On Windows the upgrade starts an external upgrader and exits. On macOS it shows
 * an update window and exits when that window closes, unless the update reports failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.SimpleRouter;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UI.Common;
using MiraDex.UI.Models;
using MiraDex.UI.Utils;
using MiraDex.UI.Windows;

namespace MiraDex.UI.ViewModels
{
    public partial class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Pause between showing the closing popup and starting the upgrader, so the popup gets
        /// time to render before the process exits.
        /// </summary>
        private const int ClosingPopupRenderDelayMs = 250;
        private readonly ILogger<MainViewModel> _logger;
        private readonly MemoryStorage _memoryStorage;
        
        /// <summary>
        /// Confirm definitions looked up by Key in ShowConfirmDialog. The lookup hands back these
        /// same instances, so edits made through Constants.Confirm change the entries in this list.
        /// </summary>
        private readonly List<ConfirmModel> _confirms = [
            new() {
                Content = LanguageUtils.GetLanguageResource("ConfirmAutoUpdateContent"),
                Title = LanguageUtils.GetLanguageResource("ConfirmAutoUpdateTitle"),
                NoTitle = LanguageUtils.GetLanguageResource("ConfirmAutoUpdateNoTitle"),
                YesTitle = LanguageUtils.GetLanguageResource("ConfirmAutoUpdateYesTitle"),
                Key = ConfirmKey.AutoUpdate,
                IsDanger = false
            }
        ];

        /// <summary>
        /// The router's current view model. Only the CurrentViewModelChanged handler sets it.
        /// </summary>
        [ObservableProperty]
        private ViewModelBase? _content;

        /// <summary>
        /// Starts false. The first router event after construction only sets Content and flips this
        /// flag, so the LastScreen restored by AppStateUtil.Load is not overwritten until a later
        /// navigation.
        /// </summary>
        [ObservableProperty]
        private bool _isReadyToUpdateLastScreen;

        [ObservableProperty]
        private bool _isOverlay;

        /// <summary>
        /// Holds a ScreenCode value that AppStateUtil persists. Empty means no screen is recorded,
        /// which OpenSaveAppStateQuestion treats like the home screen.
        /// </summary>
        [ObservableProperty]
        private string _lastScreen = string.Empty;

        /// <summary>
        /// Holds the entry assembly version, or "Unknown" when the process path is unavailable.
        /// </summary>
        [ObservableProperty]
        private string _applicationVersion = string.Empty;

        public MainViewModel(ILogger<MainViewModel> logger, HistoryRouter<ViewModelBase> router, MemoryStorage memoryStorage)
        {
            _logger = logger;
            _memoryStorage = memoryStorage;

            // Log executable path and build timestamp
            string? execPath = Environment.ProcessPath;
            if (!string.IsNullOrEmpty(execPath))
            {
                // The executable's file creation time is reported as the build time.
                DateTime creationTime = string.IsNullOrEmpty(execPath) ? DateTime.MinValue : File.GetCreationTime(execPath);
                string buildTime = creationTime.ToString("MMM dd yyyy HH:mm:ss");
                string assemblyVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;
                // The log prefers the file's ProductVersion and falls back to the assembly
                // version, while ApplicationVersion always shows the assembly version.
                string dynamicVersion = FileVersionInfo.GetVersionInfo(execPath).ProductVersion ?? assemblyVersion;
                
                ApplicationVersion = assemblyVersion;

                _logger.LogInformation("""

                                       ================================================================================
                                           APPLICATION             MiraDex
                                           VERSION                 {DynamicVersion}
                                           BUILD TIME              {BuildTime}
                                           PATH                    {ExecPath}
                                       ================================================================================
                                       """, dynamicVersion, buildTime, execPath);
            }
            else
            {
                ApplicationVersion = "Unknown";
            }

            // UpdateLastScreen runs before Content is replaced. The first event skips it because
            // the flag is still false.
            router.CurrentViewModelChanged += viewModel =>
            {
                if (IsReadyToUpdateLastScreen)
                    UpdateLastScreen(viewModel);

                Content = viewModel;
                IsReadyToUpdateLastScreen = true;
            };
            
            // LastScreen must be registered with the tracker before Load, so Load can restore it
            // into this instance.
            AppStateUtil.Tracker
                .Configure<MainViewModel>()
                .Property(x => x.LastScreen);
            AppStateUtil.Load(this);

            _logger.LogInformation("Navigating to Home screen");
            // GoTo returns the home view model, which receives the LastScreen just loaded from
            // saved state.
            router.GoTo<HomeScreenViewModel>().LastScreen = LastScreen;
        }
        
        private void UpdateLastScreen(ViewModelBase viewModelBase)
        {
            // Maps the view model's type name to a ScreenCode. For example, navigating to
            // SummaryViewModel sets LastScreen to ScreenCode.SummaryScreen. An unlisted type keeps
            // the previous value.
            LastScreen = viewModelBase.GetType().Name switch
            {
                nameof(HomeScreenViewModel) => ScreenCode.HomeScreen,
                nameof(CollectingFilesViewModel) => ScreenCode.CollectingFilesScreen,
                nameof(CaseSelectionViewModel)  => ScreenCode.CaseSelectionScreen,
                nameof(TicketDescriptionViewModel) => ScreenCode.TicketDescriptionScreen,
                nameof(SummaryViewModel) => ScreenCode.SummaryScreen,
                nameof(ViewFilesViewModel) => ScreenCode.ViewFilesScreen,
                nameof(UploadAndWaitViewModel) => ScreenCode.UploadAndWaitScreen,
                nameof(AnalysisResultViewModel) => ScreenCode.AnalysisResultScreen,
                nameof(UpdatingSupportCaseViewModel) => ScreenCode.UpdatingSupportCaseScreen,
                nameof(SendSuggestionViewModel) => ScreenCode.SendSuggestionScreen,
                _ => LastScreen
            };
                
            _logger.LogInformation("Last screen updated to {LastScreen}", LastScreen);
            // Saves on every navigation after the first, even when LastScreen did not change.
            AppStateUtil.Save(this);
        }

        [RelayCommand]
        private async Task UpdateApplication()
        {
            _logger.LogInformation("Checking if application update is required");

            // When the reminder flag is false, pending version info is dropped and the quit flow
            // starts directly. Otherwise the auto-update confirmation is shown.
            if (_memoryStorage.IsRemindUpdateApplication == false)
            {
                _memoryStorage.IsRemindUpdateApplication = false;
                _memoryStorage.VersionInfomationApplication = null;

                await OpenSaveAppStateQuestion();
            }
            else
            {
                ShowConfirmDialogCommand.Execute(ConfirmKey.AutoUpdate);
            }
        }

        [RelayCommand]
        private void ShowConfirmDialog(string key)
        {
            // The dialog needs a desktop lifetime and a window named "Main" as its owner. Without
            // either, the method returns without showing anything.
            if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
                return;

            var mainWindow = desktop.Windows.FirstOrDefault(x => 
                x.Name != null && x.Name.Equals("Main"));
            if (mainWindow == null)
                return;

            // The chosen model goes into the static Constants.Confirm slot, which the Closing
            // handler and ExecuteYesAction read later. An unknown key leaves it null and ends
            // here.
            Constants.Confirm = _confirms.FirstOrDefault(x => 
                !string.IsNullOrEmpty(x.Key) && x.Key.Equals(key));

            if (Constants.Confirm == null)
                return;

            // If the confirmation is for Auto Update, replace the {0} token with the new version
            if (key == ConfirmKey.AutoUpdate && Constants.Confirm.Content != null)
            {
                // Fills the {0} token with the new version, or with an empty string when no
                // version info is stored. For example, a NewVersion of 2.1.0 yields the template
                // text with 2.1.0 in place of {0}. The result is written back into the shared
                // model.
                Constants.Confirm.Content = string.Format(Constants.Confirm.Content, _memoryStorage.VersionInfomationApplication?.NewVersion?.ToString() ?? string.Empty);
                // When the reminder flag is true, the No button reads as a quit action. Otherwise
                // it keeps the default "no" text.
                Constants.Confirm.NoTitle = _memoryStorage.IsRemindUpdateApplication == true
                    ? LanguageUtils.GetLanguageResource("QuitButtonText") 
                    : LanguageUtils.GetLanguageResource("ConfirmAutoUpdateNoTitle");
            }

            var confirmWindow = new ConfirmWindow();
            // Runs when the dialog closes and decides the follow-up from
            // Constants.Confirm.IsYesAction, which this method never sets.
            confirmWindow.Closing += async (_, _) =>
            {
                if (Constants.Confirm == null)
                    return;

                if (!Constants.Confirm.IsYesAction)
                {
                    // Declining the update clears the pending version info and moves on to the
                    // save-state question or shutdown.
                    if (key == ConfirmKey.AutoUpdate)
                    {
                        _logger.LogInformation("User choosed to remind about update later");

                        _memoryStorage.IsRemindUpdateApplication = false;
                        _memoryStorage.VersionInfomationApplication = null;

                        await OpenSaveAppStateQuestion();
                    }

                    return;
                }

                _logger.LogInformation("User confirmed the action");

                // The Yes path goes through ExecuteYesAction, which dispatches on
                // Constants.Confirm.Key.
                ExecuteYesActionCommand.Execute(null);
            };
            
            // ShowDialog is not awaited, so this method returns at once and all follow-up happens
            // in the Closing handler.
            confirmWindow.ShowDialog(mainWindow);
        }

        [RelayCommand]
        private void ExecuteYesAction()
        {
            // AutoUpdate is the only key with a Yes action; any other key does nothing here.
            if (Constants.Confirm?.Key == ConfirmKey.AutoUpdate)
            {
                AutoUpdateApplication();
            }
        }


        private void AutoUpdateApplication()
        {
            if (Core.Constants.IsWindows)
            {
                AutoUpdateApplicationWindows();
            }
            else
            {
                AutoUpdateApplicationMac();
            }
        }

        /// <summary>
        /// async void, so callers cannot await it. Errors inside the try are only logged, and the
        /// success path ends the process with Environment.Exit.
        /// </summary>
        private async void AutoUpdateApplicationWindows()
        {
            _logger.LogInformation("Launching MiraDex.Upgrader...");

            try
            {
                // Memory cache version info
                var version = _memoryStorage.VersionInfomationApplication;
                // Requires Version and DownloadURL. NewVersion is not checked and is passed as an
                // empty string when missing.
                if (version?.Version == null || string.IsNullOrEmpty(version.DownloadURL))
                {
                    _logger.LogError("Version information is incomplete for upgrade");
                    return;
                }

                int pid = Environment.ProcessId;
                
                // Prepare output path for update
                string outputPath = Core.Constants.WindowsUpdateDirectory;
                
                // Prepare protocol path
                string protocolPath = Core.Constants.WindowsMainAppProtocol;

                // Check if the upgrader executable exists
                var mainDir = Path.GetDirectoryName(Environment.ProcessPath ?? string.Empty) ?? string.Empty;
                var exeName = Core.Constants.WindowsUpgraderExecutableName;
                // First looks in the upgrader folder beside the executable. For example, with the
                // executable in <root>/bin it tries <root>/bin/<UpgraderDirectoryName>/<exe>, then
                // <root>/<UpgraderDirectoryName>/<exe>. The fallback path is not checked, so a
                // missing file surfaces as a Process.Start exception in the catch.
                string upgraderPath = Path.Combine(mainDir, Core.Constants.UpgraderDirectoryName, exeName);
                
                if (!File.Exists(upgraderPath))
                {
                    // Try ../Upgrader/ relative to root if publish structure differs
                    upgraderPath = Path.Combine(Path.GetDirectoryName(mainDir) ?? mainDir, Core.Constants.UpgraderDirectoryName, exeName);
                }

                // Build arguments
                var arguments = new List<string>
                {
                    "--version", version.NewVersion?.ToString() ?? string.Empty,
                    "--download-url", version.DownloadURL,
                    "--output", outputPath,
                    "--main-process-id", pid.ToString(),
                    "--main-app-protocol", protocolPath,
                    "--platform", "win"
                };
                // The joined string is used only for logging. The process gets each flag and value
                // as a separate ArgumentList entry, so values containing spaces are not split.
                string args = string.Join(" ", arguments);

                _logger.LogInformation("Starting Upgrader at: {UpgraderPath} with args: {Arguments}", upgraderPath, args);

                var psi = new ProcessStartInfo
                {
                    FileName = upgraderPath,
                    UseShellExecute = false
                };
                foreach (var argument in arguments)
                    psi.ArgumentList.Add(argument);

                // Order matters: show the popup, wait for it to render, start the upgrader, and
                // only then clear state and exit.
                ShowClosingApplicationWindow();
                await Task.Delay(ClosingPopupRenderDelayMs);
                Process.Start(psi);

                // Clear cache
                AppStateUtil.Clear();

                _memoryStorage.IsRemindUpdateApplication = false;
                _memoryStorage.VersionInfomationApplication = null;

                _logger.LogInformation("Upgrader launched. Exiting Main App.");
                // Ends the process immediately rather than going through the desktop lifetime's
                // Shutdown.
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to launch MiraDex.Upgrader");
            }
        }

        /// <summary>
        /// Shows the popup non-modally, owned by the Main window when one is found. Any failure is
        /// only logged, so the update continues without the popup.
        /// </summary>
        private void ShowClosingApplicationWindow()
        {
            try
            {
                var win = new ClosingApplicationWindow();
                if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
                {
                    var mainWindow = desktop.Windows.FirstOrDefault(x => x.Name != null && x.Name.Equals("Main"));
                    if (mainWindow != null)
                    {
                        win.Show(mainWindow);
                    }
                    else
                    {
                        win.Show();
                    }
                }
                else
                {
                    win.Show();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to show ClosingApplicationWindow");
            }
        }

        /// <summary>
        /// The macOS update runs inside a modal UpdateApplicationWindow. Whether the app exits is
        /// decided in its Closed handler.
        /// </summary>
        private void AutoUpdateApplicationMac()
        {
            _logger.LogInformation("Opening UpdateApplicationWindow for macOS update...");

            try
            {
                if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
                    return;

                var mainWindow = desktop.Windows.FirstOrDefault(x => 
                    x.Name != null && x.Name.Equals("Main"));

                if (mainWindow == null)
                    return;

                // The window's view model comes from the Ioc.Default container and is later read
                // back from DataContext in the Closed handler.
                var vm = Ioc.Default.GetRequiredService<UpdateApplicationViewModel>();
                var updateApplicationWindow = new UpdateApplicationWindow
                {
                    DataContext = vm
                };

                updateApplicationWindow.Closed += OnUpdateApplicationWindowOnClosed;

                updateApplicationWindow.ShowDialog(mainWindow);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to open UpdateApplicationWindow for macOS");
            }
        }

        /// <summary>
        /// Acts only when the sender is an UpdateApplicationWindow bound to an
        /// UpdateApplicationViewModel. If that view model reports failure, the app keeps running.
        /// Otherwise saved state and update info are cleared and the process exits.
        /// </summary>
        private void OnUpdateApplicationWindowOnClosed(object? sender, EventArgs e)
        {
            try
            {
                if (sender is not UpdateApplicationWindow { DataContext: UpdateApplicationViewModel { IsUpdateApplicationFailed: var isUpdateApplicationFailed } })
                    return;

                if (isUpdateApplicationFailed)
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
                // Detaches this handler from the window and dispatches Close to the UI thread.
                if (sender is Window win)
                {
                    win.Closed -= OnUpdateApplicationWindowOnClosed;
                    
                    Dispatcher.UIThread.Invoke(win.Close);
                }
            }
        }

        /// <summary>
        /// The quit path. An empty LastScreen, the home screen, or the updating-support-case screen
        /// clears saved state and shuts down. Any other screen opens the save-state question as a
        /// modal owned by Main and awaits it.
        /// </summary>
        private async Task OpenSaveAppStateQuestion()
        {
            _logger.LogInformation("Open Save App State Question dialog");

            var appLifetime = Application.Current?.ApplicationLifetime;
            if (appLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
                return;

            var mainWindow = desktop.Windows.FirstOrDefault(x => x.Name != null && x.Name.Equals("Main"));
            if (mainWindow == null)
                return;

            if (string.IsNullOrEmpty(LastScreen) || LastScreen is ScreenCode.HomeScreen or ScreenCode.UpdatingSupportCaseScreen)
            {
                _logger.LogInformation("No need to save application state, clearing cache and closing the application");
                AppStateUtil.Clear();
            
                await Task.Delay(100);

                _logger.LogInformation("Closing the application");
                // Shutdown goes through the desktop lifetime, unlike the upgrade paths, which call
                // Environment.Exit.
                desktop.Shutdown();
            
                return;
            }
            
            var saveAppStateQuestionViewModel = Ioc.Default.GetRequiredService<SaveAppStateQuestionViewModel>();
            await new SaveAppStateQuestionWindow
            {
                DataContext = saveAppStateQuestionViewModel
            }.ShowDialog(mainWindow);
        }
    }

}
