/*
 * Gathers a chosen set of support-diagnostic items into one temporary folder and, when asked, zips
 * that folder. Execute creates the temporary directories first. It then runs every requested
 * collector except ZipFiles concurrently through GetTaskFromKey, which maps each enum value to one
 * injected collector that writes into the shared output path. Zipping runs only after all
 * collectors finish, because it packs what they wrote. One shared counter tracks progress across
 * both phases, and ReportProgress sends it as a count and a percentage of the whole requested
 * list.
 */
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases;
using MiraDex.Core.UseCases.CreateTempDirectory;
using MiraDex.Core.UseCases.StreamDeck;
using MiraDex.Core.UseCases.ZipDirectory;
using MiraDex.Core.WebSocket;
using MiraDex.UseCases.MacCatalyst.UseCases.AppleSystemProfiler;
using MiraDex.UseCases.MacCatalyst.UseCases.CameraHub;
using MiraDex.UseCases.MacCatalyst.UseCases.ControlCenter;
using MiraDex.UseCases.MacCatalyst.UseCases.CrashLogs;
using MiraDex.UseCases.MacCatalyst.UseCases.ObvotoLogs;
using MiraDex.UseCases.MacCatalyst.UseCases.EpocCam;
using MiraDex.UseCases.MacCatalyst.UseCases.FullAppleSystemProfiler;
using MiraDex.UseCases.MacCatalyst.UseCases.GameCaptureHd;
using MiraDex.UseCases.MacCatalyst.UseCases.Ioreg;
using MiraDex.UseCases.MacCatalyst.UseCases.LaunchTask;
using MiraDex.UseCases.MacCatalyst.UseCases.ObsLink;
using MiraDex.UseCases.MacCatalyst.UseCases.QuickTimeComponents;
using MiraDex.UseCases.MacCatalyst.UseCases.ScreenLink;
using MiraDex.UseCases.MacCatalyst.UseCases.Sentry;
using MiraDex.UseCases.MacCatalyst.UseCases.SetPermission;
using MiraDex.UseCases.MacCatalyst.UseCases.SparkleUpdateLog;
using MiraDex.UseCases.MacCatalyst.UseCases.StreamDeck;
using MiraDex.UseCases.MacCatalyst.UseCases.StudioLog;
using MiraDex.UseCases.MacCatalyst.UseCases.SystemLog;
using MiraDex.UseCases.MacCatalyst.UseCases.ThunderboltDockUtility;
using MiraDex.UseCases.MacCatalyst.UseCases.VideoCapture;
using MiraDex.UseCases.MacCatalyst.UseCases.WaveLink;

namespace MiraDex.UseCases.MacCatalyst.UseCases;

/// <summary>
/// Holds one collector per CollectStateEnum value besides ZipFiles, plus the temp-directory and zip
/// steps. It keeps no per-run state in fields; everything that changes during a run is local to
/// Execute.
/// </summary>
public class CollectUseCase : ICollectUseCase
{
    private readonly ILogger<CollectUseCase> _logger;
    /// <summary>
    /// Each collector field below is reached only through its matching case in GetTaskFromKey, so a
    /// field added without a case there is never called.
    /// </summary>
    private readonly IAppleSystemProfilerLogsUseCase _appleSystemProfilerLogsUseCase;
    private readonly IAppleSystemProfilerUseCase _appleSystemProfilerUseCase;
    private readonly ICameraHubAppSettingsUseCase _cameraHubAppSettingsUseCase;
    private readonly ICameraHubPreferencesUseCase _cameraHubPreferencesUseCase;
    private readonly ICameraHubSettingsUseCase _cameraHubSettingsUseCase;
    private readonly IControlCenterPreferencesUseCase _controlCenterPreferencesUseCase;
    private readonly IDiagnosticReportsRetiredUseCase _diagnosticReportsRetiredUseCase;
    private readonly IDiagnosticReportsUseCase _diagnosticReportsUseCase;
    private readonly IUserDiagnosticReportsUseCase _userDiagnosticReportsUseCase;
    /// <summary>
    /// Called once per Execute before any collector, to supply both the folder the collectors write
    /// into and the path of the zip file.
    /// </summary>
    private readonly ICreateTempDirectoryUseCase _createTempDirectoryUseCase;
    private readonly IEpocCamLogsUseCase _epocCamLogsUseCase;
    private readonly IAppleSystemProfilerFullUseCase _appleSystemProfilerFullUseCase;
    private readonly IGameCaptureHdLibraryPermissionsUseCase _gameCaptureHdLibraryPermissionsUseCase;
    private readonly IGameCaptureHdLibraryStructureUseCase _gameCaptureHdLibraryStructureUseCase;
    private readonly IGameCaptureHdPreferencesUseCase _gameCaptureHdPreferencesUseCase;
    private readonly IIoregUseCase _ioregUseCase;
    private readonly ILaunchItemsUseCase _launchItemsUseCase;
    private readonly ILaunchServicesUseCase _launchServicesUseCase;
    private readonly IObsLinkApplicationSupportUseCase _obsLinkApplicationSupportUseCase;
    private readonly IQuickTimeComponentsUseCase _quickTimeComponentsUseCase;
    private readonly IUserQuickTimeComponentsUseCase _userQuickTimeComponentsUseCase;
    private readonly IScreenLinkLogsUseCase _screenLinkLogsUseCase;
    private readonly ISentryUseCase _sentryUseCase;
    private readonly ISetPermissionUseCase _setPermissionUseCase;
    private readonly ISparkleUpdateLogUseCase _sparkleUpdateLogUseCase;
    private readonly IStreamDeckPluginLogsUseCase _streamDeckPluginLogsUseCase;
    private readonly IStreamDeckPreferencesUseCase _streamDeckPreferencesUseCase;
    private readonly ISystemLogUseCase _systemLogUseCase;
    private readonly IThunderboltDockUtilityPreferencesUseCase _thunderboltDockUtilityPreferencesUseCase;
    private readonly IVideoCapturePreferencesUseCase _videoCapturePreferencesUseCase;
    private readonly IWaveLinkPreferencesUseCase _waveLinkPreferencesUseCase;
    private readonly IWaveLinkSettingsUseCase _waveLinkSettingsUseCase;
    private readonly IObvotoLogsUseCase _obvotoLogsUseCase;
    private readonly IStudioLogUseCase _studioLogUseCase;
    private readonly IWaveLink3UseCase _waveLink3UseCase;
    private readonly IWaveLink3ConfigUseCase _waveLink3ConfigUseCase;
    /// <summary>
    /// Used only after the parallel phase has completed, so zipping never overlaps a running
    /// collector.
    /// </summary>
    private readonly IZipDirectoryUseCase _zipDirectoryUseCase;
    private readonly ICrashReporterUseCase _crashReporterUseCase;
    private readonly IUserCrashReporterUseCase _userCrashReporterUseCase;

    /// <summary>
    /// Only stores each dependency and checks none of them, so the container's registrations decide
    /// which collectors are available.
    /// </summary>
    public CollectUseCase(
        ILogger<CollectUseCase> logger,
        IAppleSystemProfilerLogsUseCase appleSystemProfilerLogsUseCase,
        IAppleSystemProfilerUseCase appleSystemProfilerUseCase,
        ICameraHubAppSettingsUseCase cameraHubAppSettingsUseCase,
        ICameraHubPreferencesUseCase cameraHubPreferencesUseCase,
        ICameraHubSettingsUseCase cameraHubSettingsUseCase,
        IControlCenterPreferencesUseCase controlCenterPreferencesUseCase,
        ICrashReporterUseCase crashReporterUseCase,
        IDiagnosticReportsRetiredUseCase diagnosticReportsRetiredUseCase,
        IDiagnosticReportsUseCase diagnosticReportsUseCase,
        IUserCrashReporterUseCase userCrashReporterUseCase,
        IUserDiagnosticReportsUseCase userDiagnosticReportsUseCase,
        ICreateTempDirectoryUseCase createTempDirectoryUseCase,
        IEpocCamLogsUseCase epocCamLogsUseCase,
        IAppleSystemProfilerFullUseCase appleSystemProfilerFullUseCase,
        IGameCaptureHdLibraryPermissionsUseCase gameCaptureHdLibraryPermissionsUseCase,
        IGameCaptureHdLibraryStructureUseCase gameCaptureHdLibraryStructureUseCase,
        IGameCaptureHdPreferencesUseCase gameCaptureHdPreferencesUseCase,
        IIoregUseCase ioregUseCase,
        ILaunchItemsUseCase launchItemsUseCase,
        ILaunchServicesUseCase launchServicesUseCase,
        IObsLinkApplicationSupportUseCase obsLinkApplicationSupportUseCase,
        IQuickTimeComponentsUseCase quickTimeComponentsUseCase,
        IUserQuickTimeComponentsUseCase userQuickTimeComponentsUseCase,
        IScreenLinkLogsUseCase screenLinkLogsUseCase,
        ISentryUseCase sentryUseCase,
        ISetPermissionUseCase setPermissionUseCase,
        ISparkleUpdateLogUseCase sparkleUpdateLogUseCase,
        IStreamDeckPluginLogsUseCase streamDeckPluginLogsUseCase,
        IStreamDeckPreferencesUseCase streamDeckPreferencesUseCase,
        ISystemLogUseCase systemLogUseCase,
        IThunderboltDockUtilityPreferencesUseCase thunderboltDockUtilityPreferencesUseCase,
        IVideoCapturePreferencesUseCase videoCapturePreferencesUseCase,
        IWaveLinkPreferencesUseCase waveLinkPreferencesUseCase,
        IWaveLinkSettingsUseCase waveLinkSettingsUseCase,
        IObvotoLogsUseCase obvotoLogsUseCase,
        IStudioLogUseCase studioLogUseCase,
        IWaveLink3UseCase waveLink3UseCase,
        IWaveLink3ConfigUseCase waveLink3ConfigUseCase,
        IZipDirectoryUseCase zipDirectoryUseCase)
    {
        _logger = logger;
        _appleSystemProfilerLogsUseCase = appleSystemProfilerLogsUseCase;
        _appleSystemProfilerUseCase = appleSystemProfilerUseCase;
        _cameraHubAppSettingsUseCase = cameraHubAppSettingsUseCase;
        _cameraHubPreferencesUseCase = cameraHubPreferencesUseCase;
        _cameraHubSettingsUseCase = cameraHubSettingsUseCase;
        _controlCenterPreferencesUseCase = controlCenterPreferencesUseCase;
        // The parameter order differs from the field order; assignments are matched by name, so
        // reordering either list changes nothing.
        _crashReporterUseCase = crashReporterUseCase;
        _diagnosticReportsRetiredUseCase = diagnosticReportsRetiredUseCase;
        _diagnosticReportsUseCase = diagnosticReportsUseCase;
        _userDiagnosticReportsUseCase = userDiagnosticReportsUseCase;
        _userCrashReporterUseCase = userCrashReporterUseCase;
        _createTempDirectoryUseCase = createTempDirectoryUseCase;
        _epocCamLogsUseCase = epocCamLogsUseCase;
        _appleSystemProfilerFullUseCase = appleSystemProfilerFullUseCase;
        _gameCaptureHdLibraryPermissionsUseCase = gameCaptureHdLibraryPermissionsUseCase;
        _gameCaptureHdLibraryStructureUseCase = gameCaptureHdLibraryStructureUseCase;
        _gameCaptureHdPreferencesUseCase = gameCaptureHdPreferencesUseCase;
        _ioregUseCase = ioregUseCase;
        _launchItemsUseCase = launchItemsUseCase;
        _launchServicesUseCase = launchServicesUseCase;
        _obsLinkApplicationSupportUseCase = obsLinkApplicationSupportUseCase;
        _quickTimeComponentsUseCase = quickTimeComponentsUseCase;
        _userQuickTimeComponentsUseCase = userQuickTimeComponentsUseCase;
        _screenLinkLogsUseCase = screenLinkLogsUseCase;
        _sentryUseCase = sentryUseCase;
        _setPermissionUseCase = setPermissionUseCase;
        _sparkleUpdateLogUseCase = sparkleUpdateLogUseCase;
        _streamDeckPluginLogsUseCase = streamDeckPluginLogsUseCase;
        _streamDeckPreferencesUseCase = streamDeckPreferencesUseCase;
        _systemLogUseCase = systemLogUseCase;
        _thunderboltDockUtilityPreferencesUseCase = thunderboltDockUtilityPreferencesUseCase;
        _videoCapturePreferencesUseCase = videoCapturePreferencesUseCase;
        _waveLinkPreferencesUseCase = waveLinkPreferencesUseCase;
        _waveLinkSettingsUseCase = waveLinkSettingsUseCase;
        _obvotoLogsUseCase = obvotoLogsUseCase;
        _studioLogUseCase = studioLogUseCase;
        _waveLink3UseCase = waveLink3UseCase;
        _waveLink3ConfigUseCase = waveLink3ConfigUseCase;
        _zipDirectoryUseCase = zipDirectoryUseCase;
    }

    /// <summary>
    /// Returns UnknownError without collecting anything when no output folder is available;
    /// otherwise it returns Success together with the temp-directory response. Cancellation and
    /// collector exceptions are not caught here and propagate to the caller.
    /// </summary>
    public async Task<CollectUseCaseResponse> Execute(
        List<CollectStateEnum> listUseCaseNeedToCollect,
        IProgress<ProgressReport<CollectStateEnum>>? progress = null,
        CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Execute Collect Use Case...");

        // Checked before the directory is created, so a request that is already cancelled leaves
        // nothing on disk.
        cancellationToken.ThrowIfCancellationRequested();

        CreateTempDirectoryUseCaseResponse createTempDirectoryUseCaseResponse =
            await _createTempDirectoryUseCase.Create(cancellationToken).ConfigureAwait(false);

        // Every collector shares this one folder, so each must write under its own file or
        // subfolder name, or their copies can collide.
        string? outputPath = createTempDirectoryUseCaseResponse.SupportInfoDirectoryPath;

        // A null or empty path means there is no usable folder. Returning here keeps collectors
        // from building their targets as "/name" from an empty output.
        if (string.IsNullOrEmpty(outputPath))
        {
            _logger.LogWarning("Invalid support info directory path.");

            return new CollectUseCaseResponse
            {
                Status = CollectUseCaseResponseStatusEnum.UnknownError
            };
        }

        // At most one worker per logical processor runs a collector at a time. With the token set
        // here, Parallel.ForEachAsync stops starting new items and throws
        // OperationCanceledException once cancellation is requested.
        ParallelOptions parallelOptions = new()
        {
            MaxDegreeOfParallelism = Environment.ProcessorCount,
            CancellationToken = cancellationToken
        };

        // Shared by all workers and later by the zip step. It counts finished items, not started
        // ones, so reported progress never runs ahead of completed work.
        int completedUseCaseCount = 0;

        // ZipFiles is filtered out because it must run after every collector has written its
        // files. Duplicate entries are not removed, so a repeated value runs its collector again
        // and is counted twice. If any collector throws, the loop stops scheduling items and
        // rethrows, which skips zipping and the success response.
        await Parallel.ForEachAsync(
            listUseCaseNeedToCollect.Where(x => x != CollectStateEnum.ZipFiles),
            parallelOptions, async (state, currentCancellationToken) =>
            {
                // This is the loop's own token, which is also cancelled when another item fails,
                // so items that have not started yet stop early.
                currentCancellationToken.ThrowIfCancellationRequested();

                await GetTaskFromKey(state, outputPath, currentCancellationToken).ConfigureAwait(false);

                // Checked again after the collector returns, so work that finished after
                // cancellation is not reported as completed.
                currentCancellationToken.ThrowIfCancellationRequested();

                // Interlocked gives each finishing worker a distinct count. For example, with four
                // requested items including ZipFiles, the three collectors get 1, 2 and 3 in
                // whatever order they finish.
                int currentCompletedCount = Interlocked.Increment(ref completedUseCaseCount);

                // Total is the full list count with ZipFiles included, so the parallel phase alone
                // stops short of 100% when zipping was requested. Reports come from worker threads
                // and can reach the handler out of order.
                ReportProgress(progress, listUseCaseNeedToCollect.Count, currentCompletedCount, state);
            }).WaitAsync(cancellationToken);

        // Contains is checked on the original list, so ZipFiles anywhere in it, even first or
        // repeated, runs last and exactly once.
        if (listUseCaseNeedToCollect.Contains(CollectStateEnum.ZipFiles))
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The zip packs the same folder the collectors wrote into, and its target path comes
            // from the same temp-directory response.
            string supportInfoDirectoryPath = createTempDirectoryUseCaseResponse?.SupportInfoDirectoryPath ??
                                              string.Empty;
            string supportInfoZipFilePath = createTempDirectoryUseCaseResponse?.SupportInfoZipFilePath ?? string.Empty;

            await _zipDirectoryUseCase.Execute(supportInfoDirectoryPath, supportInfoZipFilePath, cancellationToken);

            // A plain increment is enough because the parallel loop has fully completed. In the
            // four-item example, this makes the zip step report 4 of 4, which is 100%.
            completedUseCaseCount++;

            ReportProgress(
                progress,
                listUseCaseNeedToCollect.Count,
                completedUseCaseCount,
                CollectStateEnum.ZipFiles);
        }

        _logger.LogInformation("Execute Collect Use Case end!");

        // TempDirectory hands the created paths back so the caller can find the collected folder
        // and the zip file.
        return new CollectUseCaseResponse
        {
            Status = CollectUseCaseResponseStatusEnum.Success,
            TempDirectory = createTempDirectoryUseCaseResponse
        };
    }

    /// <summary>
    /// Maps one state to the task of its collector, passing every collector the same output folder
    /// and token. The typed responses the collectors return are discarded, so a FileNotFound result
    /// such as WaveLinkPreferencesUseCase's still counts as completed.
    /// </summary>
    private Task GetTaskFromKey(
        CollectStateEnum state,
        string outputPath,
        CancellationToken cancellationToken = default)
    {
        switch (state)
        {
            case CollectStateEnum.AppleSystemProfiler:
                return _appleSystemProfilerUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.AppleSystemProfilerLogs:
                return _appleSystemProfilerLogsUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.CameraHubAppSettings:
                return _cameraHubAppSettingsUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.CameraHubPreferences:
                return _cameraHubPreferencesUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.CameraHubSettings:
                return _cameraHubSettingsUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.ControlCenterPreferences:
                return _controlCenterPreferencesUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.CrashReporter:
                return _crashReporterUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.DiagnosticReportsRetired:
                return _diagnosticReportsRetiredUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.DiagnosticReports:
                return _diagnosticReportsUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.UserCrashReporter:
                return _userCrashReporterUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.UserDiagnosticReports:
                return _userDiagnosticReportsUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.EpocCamLogs:
                return _epocCamLogsUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.AppleSystemProfilerFull:
                return _appleSystemProfilerFullUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.GameCaptureHdLibraryPermissions:
                return _gameCaptureHdLibraryPermissionsUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.GameCaptureHdLibraryStructure:
                return _gameCaptureHdLibraryStructureUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.GameCaptureHdPreferences:
                return _gameCaptureHdPreferencesUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.Ioreg:
                return _ioregUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.LaunchItems:
                return _launchItemsUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.LaunchServices:
                return _launchServicesUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.ObsLinkApplicationSupport:
                return _obsLinkApplicationSupportUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.QuickTimeComponents:
                return _quickTimeComponentsUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.UserQuickTimeComponents:
                return _userQuickTimeComponentsUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.ScreenLinkLogs:
                return _screenLinkLogsUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.SparkleUpdateLog:
                return _sparkleUpdateLogUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.StreamDeckPluginLogs:
                return _streamDeckPluginLogsUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.StreamDeckPreferences:
                return _streamDeckPreferencesUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.SystemLog:
                return _systemLogUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.ThunderboltDockUtilityPreferences:
                return _thunderboltDockUtilityPreferencesUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.VideoCapturePreferences:
                return _videoCapturePreferencesUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.WaveLinkPreferences:
                return _waveLinkPreferencesUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.WaveLinkSettings:
                return _waveLinkSettingsUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.ObvotoLogs:
                return _obvotoLogsUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.StudioLogs:
                return _studioLogUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.WaveLink3:
                return _waveLink3UseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.WaveLink3Config:
                return _waveLink3ConfigUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.Sentry:
                return _sentryUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.SetPermission:
                // SetPermission is the only case that calls Execute rather than Collect. It runs
                // concurrently with the other collectors in no fixed order.
                return _setPermissionUseCase.Execute(outputPath, cancellationToken);
            // ZipFiles never reaches this branch because Execute filters it out. Any other
            // unmapped value logs a warning and completes at once, so it still counts toward
            // progress.
            default:
                _logger.LogWarning("Unknown use case for key: @Key", state);
                return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Builds one report per finished item. Dividing by total cannot hit zero, because this is only
    /// called after an item from a non-empty list has finished. Integer division truncates, so 1 of
    /// 3 gives 33 and 2 of 3 gives 66.
    /// </summary>
    private void ReportProgress(
        IProgress<ProgressReport<CollectStateEnum>>? progress,
        int total,
        int completedCount,
        CollectStateEnum state)
    {
        // A null progress means the caller wants no reports; Execute still advances the count.
        if (progress == null)
        {
            return;
        }

        // AdditionContent names the item that just finished, not the one running next.
        ProgressReport<CollectStateEnum> progressReport = new()
        {
            Total = total,
            Current = completedCount,
            PercentageComplete = completedCount * 100 / total,
            AdditionContent = state
        };

        progress.Report(progressReport);
    }
}
