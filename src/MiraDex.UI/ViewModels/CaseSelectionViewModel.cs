/*
 * Backs the case selection screen. It shows the size of the support info zip held in the current
 * working temp directory, copies that zip into a folder the user picks, and moves on to the ticket
 * description screen. File size and copy requests go through the reporter message client, using
 * the Windows or Mac hub server depending on Constants.IsWindows. The constructor registers
 * SupportInfoFileSize with AppStateUtil's tracker and restores it, and every later property change
 * saves it again. After a successful copy, a modal question window opens over the main window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using Avalonia.SimpleRouter;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases.CreateTempDirectory;
using MiraDex.Core.WebSocket;
using MiraDex.UI.Common;
using MiraDex.UI.Utils;
using MiraDex.UI.Windows;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Threading.Tasks;
using Constants = MiraDex.Core.Constants;

namespace MiraDex.UI.ViewModels
{
    public partial class CaseSelectionViewModel : ViewModelBase
    {
        private readonly ILogger<CaseSelectionViewModel> _logger;
        private readonly HistoryRouter<ViewModelBase> _router;
        private readonly MemoryStorage _memoryStorage;
        private readonly IReporterMessageClient _reporterMessageClient;

        [ObservableProperty]
        private bool _isOverlay = false;

        /// <summary>
        /// Holds formatted text such as "1.5 MB", and is set to empty when there is no zip path to
        /// measure.
        /// </summary>
        [ObservableProperty]
        private string _supportInfoFileSize = string.Empty;

        public CaseSelectionViewModel(ILogger<CaseSelectionViewModel> logger, HistoryRouter<ViewModelBase> router, MemoryStorage memoryStorage, IReporterMessageClient reporterMessageClient)
        {
            _logger = logger;
            _router = router;
            _memoryStorage = memoryStorage;
            _reporterMessageClient = reporterMessageClient;

            // Config State Manager
            AppStateUtil.Tracker
                .Configure<CaseSelectionViewModel>()
                .Property(x => x.SupportInfoFileSize);

            // Load runs after Configure, so the tracked SupportInfoFileSize can be restored here
            // when the view model is built.
            AppStateUtil.Load(this);
        }

        public void RaisePropertyChanged()
        {
            // The name passed is not a real property, but the event still fires through the
            // override below, so calling this both notifies listeners and triggers a state save.
            OnPropertyChanged(nameof(RaisePropertyChanged));
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Saving before base raises the event means the tracked state is stored before any
            // handler reacts to the change.
            AppStateUtil.Save(this);
            base.OnPropertyChanged(e);
        }

        [RelayCommand]
        private async Task UpdateSupportInfoFileSize()
        {
            // In the designer there is no working directory or hub connection to query, so nothing
            // is updated.
            if (Design.IsDesignMode)
            {
                return;
            }
            _logger.LogDebug("Updating support info file size");
            var currentWorkingTempDirectory = _memoryStorage.CurrentWorkingTempDirectory;
            // Covers both a missing working directory and a missing zip path, and clears the shown
            // size so an old value does not stay on screen.
            if (string.IsNullOrEmpty(currentWorkingTempDirectory?.SupportInfoZipFilePath))
            {
                _logger.LogInformation("SupportInfoZipFilePath is null or empty");
                SupportInfoFileSize = string.Empty;
                return;
            }

            _logger.LogInformation("Getting support info file size");
            var fileSizeInBytes = Constants.IsWindows
                    ? await _reporterMessageClient.HubServerWindows.GetFileSize(currentWorkingTempDirectory.SupportInfoZipFilePath)
                    : await _reporterMessageClient.HubServerMac.GetFileSize(currentWorkingTempDirectory.SupportInfoZipFilePath);
            _logger.LogInformation("File size in bytes: {fileSizeInBytes}", fileSizeInBytes);

            double len = fileSizeInBytes;
            var sizes = new System.Collections.Generic.List<string> { "bytes", "KB", "MB", "GB", "TB" };
            int order = 0;
            // Dividing continues while the rounded quotient is at least 1, so 1,572,864 bytes
            // becomes 1536 (KB), then 1.5 (MB), and stops there because Round(1.5/1024) is 0.
            // Values above 512 already step up a unit, so 600 bytes shows as 0.59 KB.
            while (Math.Round(len / 1024) >= 1)
            {
                len /= 1024;
                order++;
            }
            SupportInfoFileSize = $"{Math.Round(len, 2)} {sizes[order]}";
            // The generated setter raises a change (and so a save) only when the text differs, so
            // this explicit save also covers an unchanged value.
            AppStateUtil.Save(this);
            _logger.LogInformation("Support info file size: {supportInfoFileSize}", SupportInfoFileSize);
            return;
        }

        [RelayCommand]
        private async Task OpenFolderDialog()
        {
            var lifetime = Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            if (lifetime is null)
            {
                _logger.LogError("Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime");
                return;
            }

            // The main window is found by its Name "Main", and the cast yields null if that window
            // is not a MainWindow.
            var mainWindow = lifetime.Windows.FirstOrDefault(x => x.Name?.Equals("Main") ?? false) as MainWindow;
            if (mainWindow is null)
            {
                _logger.LogError("Main window is null");
                return;
            }

            var storageProvider = mainWindow.StorageProvider;
            if (storageProvider is null)
            {
                _logger.LogError("StorageProvider is not available on the main window.");
                return;
            }

            var folderPickerOpenOptions = new FolderPickerOpenOptions
            {
                Title = LanguageUtils.GetLanguageResource("CaseSelectionTitleFolderPickerText"),
                AllowMultiple = false
            };

            var folders = await storageProvider.OpenFolderPickerAsync(folderPickerOpenOptions);
            // Cancelling the picker returns no folders, so the path ends up null and the method
            // stops here.
            var selectedPath = folders?.FirstOrDefault()?.Path.LocalPath;
            if (string.IsNullOrEmpty(selectedPath))
            {
                _logger.LogError("Selected path is null or empty");
                return;
            }

            if (string.IsNullOrEmpty(_memoryStorage?.CurrentWorkingTempDirectory?.SupportInfoZipFilePath))
            {
                _logger.LogError("SupportInfo directory path is null");
                return;
            }

            var splitPath = _memoryStorage.CurrentWorkingTempDirectory.SupportInfoZipFilePath.Split(Constants.PathSeparator);
            // The zip's file name is the last segment of its path, and it is appended to the
            // chosen folder. For example, a path ending in SupportInfo.zip and a picked folder D
            // give D, then the separator, then SupportInfo.zip.
            selectedPath += Constants.PathSeparator + splitPath.Last();

            // The hub server copies the file and reports success as a boolean.
            var copyResult = Constants.IsWindows
                ? await _reporterMessageClient.HubServerWindows.CopyFile(_memoryStorage.CurrentWorkingTempDirectory.SupportInfoZipFilePath, selectedPath)
                : await _reporterMessageClient.HubServerMac.CopyFile(_memoryStorage.CurrentWorkingTempDirectory.SupportInfoZipFilePath, selectedPath);
            if (!copyResult)
            {
                _logger.LogError("Failed to copy SupportInfo.zip to the selected path: " + selectedPath);
                return;
            }

            // This is reached only after a successful copy.
            OpenKeepUsingAppQuestionWindow();
        }

        private void OpenKeepUsingAppQuestionWindow()
        {
            var lifetime = Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            if (lifetime is null)
            {
                _logger.LogError("Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime");
                return;
            }

            var mainWindow = lifetime.Windows.FirstOrDefault(x => x.Name?.Equals("Main") ?? false) as MainWindow;
            if (mainWindow is null)
            {
                _logger.LogError("Main window is null");
                return;
            }

            // GetRequiredService throws if KeepUsingAppQuestionViewModel is not registered in the
            // container.
            var viewModel = Ioc.Default.GetRequiredService<KeepUsingAppQuestionViewModel>();
            var keepUsingAppQuestionWindow = new KeepUsingAppQuestionWindow
            {
                DataContext = viewModel
            };

            // The returned task is not awaited, so this method returns as soon as the modal window
            // is shown.
            keepUsingAppQuestionWindow.ShowDialog(mainWindow);
        }

        [RelayCommand]
        private void Navigate(string parameter = "")
        {
            // Any other parameter, including the default empty string, leaves the screen
            // unchanged.
            if (parameter == ScreenCode.TicketDescriptionScreenWithTicket || parameter == ScreenCode.TicketDescriptionScreenWithoutTicket)
            {
                _logger.LogInformation("Navigating to Ticket Description screen");
                // GoTo returns the new view model, and IsHaveATicket is true only for the
                // with-ticket screen code.
                _router.GoTo<TicketDescriptionViewModel>().IsHaveATicket = ScreenCode.TicketDescriptionScreenWithTicket.Equals(parameter);
            }
        }
    }
}
