/*
 * Drives the Mac application update by asking the reporter message client's HubServerMac to
 * download, unzip and run the installer, using the version and download URL kept in MemoryStorage.
 * Each step is its own command, and no command calls another, so the order is set by whoever
 * invokes them. All three use the shared MacUpdateDirectory, so later steps work on what earlier
 * ones placed there. After every step, IsUpdateApplicationFailed reflects only the most recent
 * outcome: it is true on a false result or an exception, and false on success.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiraDex.UI.Common;
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.WebSocket;
using System;
using System.Threading.Tasks;

namespace MiraDex.UI.ViewModels
{
    public partial class UpdateApplicationViewModel : ViewModelBase
    {
        private readonly ILogger<UpdateApplicationViewModel> _logger;
        private readonly IReporterMessageClient _reporterMessageClient;
        private readonly MemoryStorage _memoryStorage;
        /// <summary>
        /// Step and StepContent start empty in the constructor, and no code here changes them.
        /// </summary>
        [ObservableProperty] string _step;
        [ObservableProperty] string _stepContent;
        [ObservableProperty] bool _isUpdateApplicationFailed;

        /// <summary>
        /// If the version info or its NewVersion is missing, this returns an empty string instead
        /// of throwing.
        /// </summary>
        public string TargetVersion => _memoryStorage.VersionInfomationApplication?.NewVersion?.ToString() ?? string.Empty;

        public UpdateApplicationViewModel(ILogger<UpdateApplicationViewModel> logger, IReporterMessageClient reporterMessageClient, MemoryStorage memoryStorage)
        {
            _logger = logger;
            _reporterMessageClient = reporterMessageClient;
            _memoryStorage = memoryStorage;
            this._step = string.Empty;
            this._stepContent = string.Empty;
        }
        /// <summary>
        /// The toolkit generates DownloadInstallerCommand from this method and drops the Async
        /// suffix; the other two methods follow the same pattern.
        /// </summary>
        [RelayCommand]
        private async Task DownloadInstallerAsync()
        {
            _logger.LogInformation("Downloading installer...");
            var output = Core.Constants.MacUpdateDirectory;
            try
            {
                // When the version info is missing, empty strings are passed for both version and
                // URL. The call is still made, and any failure is seen only in its result.
                var response = await _reporterMessageClient.HubServerMac.DownloadInstaller(output, _memoryStorage.VersionInfomationApplication?.NewVersion?.ToString() ?? string.Empty, _memoryStorage.VersionInfomationApplication?.DownloadURL ?? string.Empty);
                if (!response.Result)
                {
                    _logger.LogError("Failed to download the installer");
                    IsUpdateApplicationFailed = true;
                    return;
                }
                // Clearing the flag on success lets a retry after an earlier failure remove the
                // error state.
                IsUpdateApplicationFailed = false;
                _logger.LogInformation("Installer downloaded successfully to {Output}", output);
            }
            catch (Exception ex)
            {
                IsUpdateApplicationFailed = true;
                // Only the exception message is logged, so the stack trace is lost.
                _logger.LogError(ex.Message);
            }
        }

        [RelayCommand]
        private async Task UnzipInstallerAsync()
        {
            _logger.LogInformation("Unzipping installer...");

            var output = Core.Constants.MacUpdateDirectory;

            try
            {
                // Unzipping uses the same directory and version string as the download, which is
                // how it finds the downloaded file.
                var response = await _reporterMessageClient.HubServerMac.UnzipInstaller(output, _memoryStorage.VersionInfomationApplication?.NewVersion?.ToString() ?? string.Empty);
                if (!response.Result)
                {
                    _logger.LogError("Failed to extract the installer");
                    IsUpdateApplicationFailed = true;
                    return;
                }
                IsUpdateApplicationFailed = false;
                _logger.LogInformation("Installer unzipped successfully to {Output}", output);
            }
            catch (Exception ex)
            {
                IsUpdateApplicationFailed = true;
                _logger.LogError(ex.Message);
            }
        }

        [RelayCommand]
        private async Task RunInstallerAsync()
        {
            _logger.LogInformation("Running installer...");
            var directory = Core.Constants.MacUpdateDirectory;
            // The installer path is built by plain concatenation of directory, separator and file
            // name, and it does not depend on the version.
            var installerPath = directory + Core.Constants.PathSeparator + Core.Constants.MacInstallerFileName;
            try
            {
                var response = await _reporterMessageClient.HubServerMac.RunInstaller(installerPath);
                if (!response.Result)
                {
                    _logger.LogError("Failed to run the installer: " + installerPath);
                    IsUpdateApplicationFailed = true;
                    return;
                }
                IsUpdateApplicationFailed = false;
                _logger.LogInformation("Installer executed successfully: " + installerPath);
            }
            catch (Exception ex)
            {
                IsUpdateApplicationFailed = true;
                _logger.LogError(ex.Message);
            }
        }
    }
}
