/*
 * Drives the upgrader's steps from the upgrade arguments and three injected use cases, each step
 * exposed as a CommunityToolkit relay command. ExecuteUpgradeAsync only waits for the main
 * application to exit, using the timeout and poll interval from Constants. Downloading and
 * installing run as their own commands; each returns a bool and raises IsUpdateFailed when it
 * fails. ResetSteps puts the three step states and texts back to Pending before another attempt,
 * and two commands end the process.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Upgrader.Common;
using MiraDex.UseCases.Windows.UseCases.UpdateApplication;
using MiraDex.UseCases.Windows.UseCases.ProcessManagement;
using MiraDex.Core.UseCases.UpdateApplication;
using Polly.Timeout;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace MiraDex.Upgrader.ViewModels;

public partial class UpgraderViewModel
{

    private readonly ILogger<UpgraderViewModel> _logger;
    /// <summary>
    /// Supplies the version, download URL, output folder and main process id that the commands
    /// read.
    /// </summary>
    private readonly UpgradeArguments _args;
    private readonly IDownloadInstallerUseCase _downloadInstallerUseCase;
    private readonly IRunInstallerUseCase _runInstallerUseCase;
    private readonly IWaitForProcessExitUseCase _waitForProcessExitUseCase;


    public UpgraderViewModel(
        ILogger<UpgraderViewModel> logger,
        UpgradeArguments args,
        IDownloadInstallerUseCase downloadInstallerUseCase,
        IRunInstallerUseCase runInstallerUseCase,
        IWaitForProcessExitUseCase waitForProcessExitUseCase)
    {
        _logger = logger;
        _args = args;
        _downloadInstallerUseCase = downloadInstallerUseCase;
        _runInstallerUseCase = runInstallerUseCase;
        _waitForProcessExitUseCase = waitForProcessExitUseCase;
    }

    public string TargetVersion => _args.Version;

    /// <summary>
    /// Clears the failure flag, sets FailedStepIndex to 0 and returns all three steps to Pending
    /// with matching text. StatusText is left as it was.
    /// </summary>
    public void ResetSteps()
    {
        IsUpdateFailed = false;
        FailedStepIndex = 0;
        WaitForAppCloseState = StepState.Pending;
        DownloadInstallerState = StepState.Pending;
        RunInstallerState = StepState.Pending;
        WaitForAppCloseStatusText = "Pending";
        DownloadInstallerStatusText = "Pending";
        RunInstallerStatusText = "Pending";
    }


    /// <summary>
    /// RelayCommand generates ExecuteUpgradeCommand for this method and passes the command's
    /// cancellation token through.
    /// </summary>
    [RelayCommand]
    public async Task ExecuteUpgradeAsync(CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Starting upgrade execution for version {Version}", _args.Version);

        IsUpdateFailed = false;

        try
        {
            // Step 1: Wait for the main app process to exit
            StatusText = "Waiting for application to close...";
            _logger.LogInformation("Waiting for main process {ProcessId} to exit (timeout: {TimeoutSeconds}s)",
                _args.MainProcessId, Constants.MainProcessExitTimeoutSeconds);

            // Passes the 30 second limit and the 500 ms poll interval. A false result is treated
            // as the process still running at the deadline.
            var exited = await _waitForProcessExitUseCase.Execute(
                _args.MainProcessId,
                Constants.MainProcessExitTimeoutSeconds,
                Constants.ProcessPollIntervalMs,
                cancellationToken);

            // A false result marks the update failed and returns early, so IsUpdateFailed is true
            // when the method ends.
            if (!exited)
            {
                _logger.LogWarning("Main application (PID {ProcessId}) did not exit within {TimeoutSeconds}s",
                    _args.MainProcessId, Constants.MainProcessExitTimeoutSeconds);
                StatusText = "Main application did not exit in time.";
                IsUpdateFailed = true;
                return;
            }

            _logger.LogInformation("Main application exited successfully, proceeding with update pipeline");
        }
        catch (Exception ex)
        {
            // Any exception from the wait is logged at information level as a process that already
            // exited, and the method returns with IsUpdateFailed still false.
            _logger.LogInformation(ex, "Main process {ProcessId} already exited, continuing with upgrade",
                _args.MainProcessId);
        }
    }


    [RelayCommand]
    public async Task ExitAsync(CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Exiting upgrader application");
        // The one second pause comes before the exit. Cancelling the token makes Task.Delay throw,
        // and the process is then not ended.
        await Task.Delay(1000, cancellationToken);
        Environment.Exit(0);
    }

    [RelayCommand]
    public void CloseApp()
    {
        _logger.LogInformation("Closing upgrader application");
        // Ends the process at once with code 0, without the delay that ExitAsync adds.
        Environment.Exit(0);
    }


    [RelayCommand]
    public async Task<bool> DownloadInstallerAsync(CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Starting download of update package from {DownloadUrl}", _args.DownloadUrl);
        StatusText = "Downloading update package...";

        // Any response other than Success counts as a failure, and so does a download that is
        // still retried when the use case's timeout ends it.
        bool downloadSuccess;
        try
        {
            downloadSuccess = await _downloadInstallerUseCase.Execute(
                _args.Output,
                _args.Version,
                _args.DownloadUrl,
                cancellationToken) == UpdateApplicationResponse.Success;
        }
        catch (TimeoutRejectedException)
        {
            downloadSuccess = false;
        }

        // Reached after Success, another response or a timeout. Any other exception leaves the
        // method before IsUpdateFailed is touched.
        if (!downloadSuccess)
        {
            _logger.LogError("Failed to download update package from {DownloadUrl}", _args.DownloadUrl);
            IsUpdateFailed = true;
            return false;
        }
        else
        {
            _logger.LogInformation("Successfully downloaded update package for version {Version}", _args.Version);
            return downloadSuccess;
        }
    }


    [RelayCommand]
    public async Task<bool> RunInstallerAsync(CancellationToken cancellationToken = default)
    {
        StatusText = "Installing update and restarting app...";

        // Build the MSIX installer path: {Output}\MiraDex.msix
        var installerFileName = Constants.InstallerFileName;
        // Joins Output, the core path separator and the installer name by plain concatenation.
        // Output is the same folder that was handed to the download use case.
        var installerPath = _args.Output + Core.Constants.PathSeparator + installerFileName;

        _logger.LogInformation("Running installer at {InstallerPath}", installerPath);

        // Unlike the download, no exception is caught here, so one thrown by the use case
        // propagates and leaves IsUpdateFailed unchanged.
        var installSuccess = await _runInstallerUseCase.Execute(installerPath, cancellationToken) == UpdateApplicationResponse.Success;

        if (!installSuccess)
        {
            _logger.LogError("Failed to run installer at {InstallerPath}", installerPath);
            IsUpdateFailed = true;
            return false;
        }
        else
        {
            _logger.LogInformation("Installer completed successfully");
            return installSuccess;
        }
    }
}
