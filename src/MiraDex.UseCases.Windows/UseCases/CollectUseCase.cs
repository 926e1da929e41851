/*
 * Runs a chosen set of diagnostic collectors in parallel into one fresh temporary folder, then
 * zips that folder when asked. Execute first creates the folder and opens a shared support log
 * there. It then sends every requested state except the zip step through GetTaskFromKey, which
 * maps each state to one injected collector. Summary states wait on a one-shot signal that their
 * prerequisite collector sets when it finishes. The zip step runs last, after the parallel loop
 * has ended. Progress is reported once per finished state, counted against the full requested
 * list.
 */
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases;
using MiraDex.Core.UseCases.CreateTempDirectory;
using MiraDex.Core.UseCases.StreamDeck;
using MiraDex.Core.WebSocket;
using MiraDex.Core.UseCases.ZipDirectory;
using MiraDex.UseCases.Windows.UseCases.AppData;
using MiraDex.UseCases.Windows.UseCases.Device;
using MiraDex.UseCases.Windows.UseCases.DeviceInstall;
using MiraDex.UseCases.Windows.UseCases.DirectXDiagnosis;
using MiraDex.UseCases.Windows.UseCases.EventLog;
using MiraDex.UseCases.Windows.UseCases.InstalledApplications;
using MiraDex.UseCases.Windows.UseCases.InstalledUpdates;
using MiraDex.UseCases.Windows.UseCases.InstallationLogs;
using MiraDex.UseCases.Windows.UseCases.Minidump;
using MiraDex.UseCases.Windows.UseCases.Performance;
using MiraDex.UseCases.Windows.UseCases.Process;
using MiraDex.UseCases.Windows.UseCases.ProgramData;
using MiraDex.UseCases.Windows.UseCases.Sentry;
using MiraDex.UseCases.Windows.UseCases.SummaryLogs;
using MiraDex.UseCases.Windows.UseCases.SystemInfo;
using MiraDex.UseCases.Windows.UseCases.USBTree;

namespace MiraDex.UseCases.Windows.UseCases;

/// <summary>
/// Implements the collect use case by fanning requested states out to collectors. It keeps no state
/// between calls apart from the injected collaborators.
/// </summary>
public class CollectUseCase : ICollectUseCase
{
    private readonly ILogger<CollectUseCase> _logger;
    private readonly IDeviceLogUseCase _deviceLogUseCase;
    private readonly IDirectXDiagnosisInfoUseCase _directXDiagnosisInfoUseCase;
    private readonly ISystemInfoLogUseCase _systemInfoLogUseCase;
    private readonly IPerformanceLogUseCase _performanceLogUseCase;
    /// <summary>
    /// Execute initializes this on the output directory before any collector starts, and writes the
    /// opening and closing banner lines.
    /// </summary>
    private readonly IReporterSupportInfoLogger _reporterSupportInfoLogger;
    private readonly ISystemInfoUseCase _systemInfoUseCase;
    private readonly IAppEventLogUseCase _appEventLogUseCase;
    private readonly ISystemEventLogUseCase _systemEventLogUseCase;
    private readonly IInstalledApplicationsListUseCase _installedApplicationsListUseCase;
    private readonly IInstalledApplicationsList64BitUseCase _installedApplicationsList64BitUseCase;
    private readonly IInstalledUpdatesUseCase _installedUpdatesUseCase;
    private readonly IProcessListUseCase _processListUseCase;
    private readonly IUsbTreeUseCase _usbTreeUseCase;
    private readonly IUsbTreeViewUseCase _usbTreeViewUseCase;
    private readonly IMinidumpUseCase _minidumpUseCase;
    private readonly IDeviceInstallLogUseCase _deviceInstallLogUseCase;
    /// <summary>
    /// Its response supplies both paths Execute needs: the folder the collectors write into and the
    /// zip file path.
    /// </summary>
    private readonly ICreateTempDirectoryUseCase _createTempDirectoryUseCase;
    private readonly IProgramDataObvotoUseCase _programDataObvotoUseCase;
    private readonly IProgramDataXSplitUseCase _programDataXSplitUseCase;
    private readonly IObvotoUseCase _obvotoUseCase;
    private readonly IObsStudioUseCase _obsStudioUseCase;
    private readonly IStreamLabsObsUseCase _streamLabsObsUseCase;
    private readonly IStudioUseCase _studioUseCase;
    private readonly IWaveCastUseCase _waveCastUseCase;
    private readonly IStreamDeckPluginLogsUseCase _streamDeckPluginLogsUseCase;
    private readonly IAppXDeploymentServerUseCase _appXDeploymentServerUseCase;
    private readonly IAppxPackagingOMUseCase _appxPackagingOMUseCase;
    private readonly ISentryUseCase _sentryUseCase;
    /// <summary>
    /// Used only after the parallel loop has finished, so the archive is built from files that are
    /// no longer being written.
    /// </summary>
    private readonly IZipDirectoryUseCase _zipDirectoryUseCase;
    private readonly IWaveLinkUseCase _waveLinkUseCase;
    private readonly IMsiInstallLogUseCase _msiInstallLogUseCase;
    private readonly ISetupInstallLogUseCase _setupInstallLogUseCase;
    private readonly IInnoSetupLogUseCase _innoSetupLogUseCase;
    private readonly IStudioSummaryLogsUseCase _studioSummaryLogsUseCase;
    private readonly IWaveLink3SummaryLogsUseCase _waveLink3SummaryLogsUseCase;
    private readonly IWaveCastSummaryLogsUseCase _waveCastSummaryLogsUseCase;

    /// <summary>
    /// Only assigns the injected collaborators. The programDataUseCase argument becomes
    /// _programDataObvotoUseCase, which serves the ProgramData state.
    /// </summary>
    public CollectUseCase(
        ILogger<CollectUseCase> logger,
        IDeviceLogUseCase deviceLogUseCase,
        IDirectXDiagnosisInfoUseCase directXDiagnosisInfoUseCase,
        ISystemInfoLogUseCase systemInfoLogUseCase,
        IPerformanceLogUseCase performanceLogUseCase,
        IReporterSupportInfoLogger reporterSupportInfoLogger,
        ISystemInfoUseCase systemInfoUseCase,
        IAppEventLogUseCase appEventLogUseCase,
        ISystemEventLogUseCase systemEventLogUseCase,
        IInstalledApplicationsListUseCase installedApplicationsListUseCase,
        IInstalledApplicationsList64BitUseCase installedApplicationsList64BitUseCase,
        IInstalledUpdatesUseCase installedUpdatesUseCase,
        IProcessListUseCase processListUseCase,
        IUsbTreeUseCase usbTreeUseCase,
        IUsbTreeViewUseCase usbTreeViewUseCase,
        IMinidumpUseCase minidumpUseCase,
        IDeviceInstallLogUseCase deviceInstallLogUseCase,
        ICreateTempDirectoryUseCase createTempDirectoryUseCase,
        IProgramDataObvotoUseCase programDataUseCase,
        IProgramDataXSplitUseCase programDataXSplitUseCase,
        IObvotoUseCase obvotoUseCase,
        IObsStudioUseCase obsStudioUseCase,
        IStreamLabsObsUseCase streamLabsObsUseCase,
        IStudioUseCase studioUseCase,
        IWaveCastUseCase waveCastUseCase,
        IStreamDeckPluginLogsUseCase streamDeckPluginLogsUseCase,
        IAppXDeploymentServerUseCase appXDeploymentServerUseCase,
        IAppxPackagingOMUseCase appxPackagingOMUseCase,
        ISentryUseCase sentryUseCase, 
        IZipDirectoryUseCase zipDirectoryUseCase, 
        IWaveLinkUseCase waveLinkUseCase, 
        IMsiInstallLogUseCase msiInstallLogUseCase, 
        ISetupInstallLogUseCase setupInstallLogUseCase, 
        IInnoSetupLogUseCase innoSetupLogUseCase, IStudioSummaryLogsUseCase studioSummaryLogsUseCase, IWaveLink3SummaryLogsUseCase waveLink3SummaryLogsUseCase, IWaveCastSummaryLogsUseCase waveCastSummaryLogsUseCase)
    {
        _logger = logger;
        _deviceLogUseCase = deviceLogUseCase;
        _directXDiagnosisInfoUseCase = directXDiagnosisInfoUseCase;
        _systemInfoLogUseCase = systemInfoLogUseCase;
        _performanceLogUseCase = performanceLogUseCase;
        _reporterSupportInfoLogger = reporterSupportInfoLogger;
        _systemInfoUseCase = systemInfoUseCase;
        _appEventLogUseCase = appEventLogUseCase;
        _systemEventLogUseCase = systemEventLogUseCase;
        _installedApplicationsListUseCase = installedApplicationsListUseCase;
        _installedApplicationsList64BitUseCase = installedApplicationsList64BitUseCase;
        _installedUpdatesUseCase = installedUpdatesUseCase;
        _processListUseCase = processListUseCase;
        _usbTreeUseCase = usbTreeUseCase;
        _usbTreeViewUseCase = usbTreeViewUseCase;
        _minidumpUseCase = minidumpUseCase;
        _deviceInstallLogUseCase = deviceInstallLogUseCase;
        _createTempDirectoryUseCase = createTempDirectoryUseCase;
        _programDataObvotoUseCase = programDataUseCase;
        _programDataXSplitUseCase = programDataXSplitUseCase;
        _obvotoUseCase = obvotoUseCase;
        _obsStudioUseCase = obsStudioUseCase;
        _streamLabsObsUseCase = streamLabsObsUseCase;
        _studioUseCase = studioUseCase;
        _waveCastUseCase = waveCastUseCase;
        _streamDeckPluginLogsUseCase = streamDeckPluginLogsUseCase;
        _appXDeploymentServerUseCase = appXDeploymentServerUseCase;
        _appxPackagingOMUseCase = appxPackagingOMUseCase;
        _sentryUseCase = sentryUseCase;
        _zipDirectoryUseCase = zipDirectoryUseCase;
        _waveLinkUseCase = waveLinkUseCase;
        _msiInstallLogUseCase = msiInstallLogUseCase;
        _setupInstallLogUseCase = setupInstallLogUseCase;
        _innoSetupLogUseCase = innoSetupLogUseCase;
        _studioSummaryLogsUseCase = studioSummaryLogsUseCase;
        _waveLink3SummaryLogsUseCase = waveLink3SummaryLogsUseCase;
        _waveCastSummaryLogsUseCase = waveCastSummaryLogsUseCase;
    }

    /// <summary>
    /// Returns CreateTempDirectoryFailed if no folder path was produced, and otherwise Success with
    /// the temp directory response. The progress total counts every requested entry, ZipFiles
    /// included, so the final report reaches 100 percent only when the zip step was requested and
    /// ran.
    /// </summary>
    public async Task<CollectUseCaseResponse> Execute(
        List<CollectStateEnum> listUseCaseNeedToCollect,
        bool isCrashDumps,
        IProgress<ProgressReport<CollectStateEnum>>? progress = null,
        CancellationToken cancellationToken = default
    )
    {
        _logger.LogInformation("Execute Collect Use Case...");
        // Checking here means a cancelled call does not create a directory.
        cancellationToken.ThrowIfCancellationRequested();

        // Create ReporterSupportInfo/ directory
        var createTempDirectoryUseCaseResponse = await _createTempDirectoryUseCase.Create(cancellationToken).ConfigureAwait(false);
        var outputPath = createTempDirectoryUseCaseResponse.SupportInfoDirectoryPath;
        // Returns before the shared log is initialized and before any collector runs, so nothing
        // is written.
        if (string.IsNullOrEmpty(outputPath))
        {
            return new CollectUseCaseResponse()
            {
                Status = CollectUseCaseResponseStatusEnum.CreateTempDirectoryFailed
            };
        }

        // Open global log
        _reporterSupportInfoLogger.Initialize(outputPath);
        _reporterSupportInfoLogger.AppendLine("--------------------------------------------------------------------------------");
        _reporterSupportInfoLogger.AppendLine("MiraDex started");
        _reporterSupportInfoLogger.AppendLine("--------------------------------------------------------------------------------");
        // Local time, not UTC.
        _reporterSupportInfoLogger.AppendLine("Date: " + DateTime.Now);

        // Caps concurrent collectors at the core count; for example, on 8 cores at most 8 states
        // run at once. The token lets the loop stop scheduling new states when the caller cancels.
        var parallelOptions = new ParallelOptions
        {
            MaxDegreeOfParallelism = Environment.ProcessorCount,
            CancellationToken = cancellationToken
        };

        // Maps each summary state to the collector whose output it reads. A summary must not start
        // before that collector has finished.
        var summaryDependencies = new Dictionary<CollectStateEnum, CollectStateEnum>
        {
            { CollectStateEnum.StudioSummaryLogs,  CollectStateEnum.Studio},
            { CollectStateEnum.WaveLink3SummaryLogs, CollectStateEnum.WaveLink3 },
            { CollectStateEnum.WaveCastSummaryLogs, CollectStateEnum.WaveCast }
        };

        // Keyed by prerequisite state. An entry exists only when that prerequisite was actually
        // requested.
        var completionSignals = new Dictionary<CollectStateEnum, TaskCompletionSource>();

        foreach (var requiredEnum in summaryDependencies.Values.Distinct())
        {
            // Example: if Studio and StudioSummaryLogs are both requested, a signal is created for
            // Studio. If only StudioSummaryLogs is requested, there is no signal, and the summary
            // runs immediately on whatever is already present.
            if (listUseCaseNeedToCollect.Contains(requiredEnum))
            {
                // RunContinuationsAsynchronously keeps the waiting summary from resuming inline on
                // the prerequisite's thread. The prerequisite's iteration can then finish its own
                // counting and progress report first.
                completionSignals[requiredEnum] = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            }
        }

        // Shared by all loop iterations. It is incremented atomically inside the loop because
        // several iterations can finish at the same time.
        var completedUseCaseCount = 0;
        // SaveLogsInZipFile is left out here because it must run only after every collector has
        // finished writing. Summaries are taken last (the order is otherwise kept), so every log
        // they wait on has been handed a slot before any summary takes one.
        await Parallel.ForEachAsync(
            listUseCaseNeedToCollect.Where(x => x != CollectStateEnum.ZipFiles).OrderBy(summaryDependencies.ContainsKey),
            parallelOptions,
            async (state, currentCancellationToken) =>
            {
                // Lets an iteration that has not started yet stop as soon as cancellation or a
                // loop failure is signalled.
                currentCancellationToken.ThrowIfCancellationRequested();

                // Verify for Summary log, if we need to wait the prerequisite 
                if (summaryDependencies.TryGetValue(state, out var dependency) 
                    && completionSignals.TryGetValue(dependency, out var signal))
                {
                    // While a summary waits it holds one of the ProcessorCount slots, so on a
                    // machine with few cores a waiting summary can delay the summaries after it.
                    await signal.Task.WaitAsync(currentCancellationToken).ConfigureAwait(false);
                }

                // Each state's collector result is discarded. Only completion or an exception
                // affects the loop.
                await GetTaskFromKey(state, isCrashDumps, outputPath, currentCancellationToken).ConfigureAwait(false);

                // A cancellation seen here skips both the signal and the progress report for this
                // state, so a waiting summary ends through its own token instead.
                currentCancellationToken.ThrowIfCancellationRequested();

                // If this state is a prerequisite for other tasks, notify them of their completion
                if (completionSignals.TryGetValue(state, out var s))
                {
                    // Indicate this state is ready
                    s.TrySetResult();
                }

                // The counter uses Interlocked because of concurrent iterations. The value passed
                // on may already include later completions from other iterations.
                Interlocked.Increment(ref completedUseCaseCount);
                // The total is the full requested count, so zipping, when requested, is the last
                // step.
                ReportProgress(progress, listUseCaseNeedToCollect.Count, completedUseCaseCount, state);
            }).WaitAsync(cancellationToken);

        // Runs only after every other requested state has completed, so the archive contains all
        // collected files.
        if (listUseCaseNeedToCollect.Contains(CollectStateEnum.ZipFiles))
        {
			cancellationToken.ThrowIfCancellationRequested();
            // Both paths come from the same response that supplied outputPath. The archive
            // therefore covers exactly the folder the collectors wrote into.
            var sourcePath = createTempDirectoryUseCaseResponse?.SupportInfoDirectoryPath ?? string.Empty;
            var destinationPath = createTempDirectoryUseCaseResponse?.SupportInfoZipFilePath ?? string.Empty;
            await _zipDirectoryUseCase.Execute(sourcePath, destinationPath, cancellationToken);
            // A plain increment is enough here because the parallel loop has already finished.
            completedUseCaseCount++;
            ReportProgress(progress, listUseCaseNeedToCollect.Count, completedUseCaseCount, CollectStateEnum.ZipFiles);
        }

        // Close global log
        _reporterSupportInfoLogger.AppendLine("--------------------------------------------------------------------------------");
        // The closing banner is written only on a normal finish. A cancellation or exception
        // escapes before reaching this point.
        _reporterSupportInfoLogger.AppendLine("MiraDex closed");
        _reporterSupportInfoLogger.AppendLine("--------------------------------------------------------------------------------");

        _logger.LogInformation("Execute Collect Use Case end!");
        // TempDirectory lets the caller find both the folder and the zip path.
        return new CollectUseCaseResponse()
        {
            Status = CollectUseCaseResponseStatusEnum.Success,
            TempDirectory = createTempDirectoryUseCaseResponse
        };
    }

    /// <summary>
    /// Returns each collector's task without awaiting it, and the caller awaits it. Only Obvoto,
    /// Studio, WaveLink3 and WaveCast receive isCrashDumps. The three summary states call Execute
    /// instead of Collect.
    /// </summary>
    private Task GetTaskFromKey(CollectStateEnum state, bool isCrashDumps, string outputPath, CancellationToken cancellationToken = default)
    {
        switch (state)
        {
            case CollectStateEnum.AppEventLog:
                return _appEventLogUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.DeviceInstallLog:
                return _deviceInstallLogUseCase.Collect(outputPath, cancellationToken);
                
            case CollectStateEnum.DeviceLog:
                return _deviceLogUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.DirectXDiagnosisInfo:
                return _directXDiagnosisInfoUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.Obvoto:
                return _obvotoUseCase.Collect(outputPath, isCrashDumps, cancellationToken);

            case CollectStateEnum.InstalledApplicationsList:
                return _installedApplicationsListUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.InstalledApplicationsList64Bit:
                return _installedApplicationsList64BitUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.InstalledUpdates:
                return _installedUpdatesUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.Minidump:
                return _minidumpUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.ObsStudio:
                return _obsStudioUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.PerformanceLog:
                return _performanceLogUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.ProcessList:
                return _processListUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.ProgramData:
                return _programDataObvotoUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.ProgramDataXSplit:
                return _programDataXSplitUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.Sentry:
                return _sentryUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.StreamLabObs:
                return _streamLabsObsUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.Studio:
                return _studioUseCase.Collect(outputPath, isCrashDumps, cancellationToken);

            case CollectStateEnum.WaveLink3:
                return _waveLinkUseCase.Collect(outputPath, isCrashDumps, cancellationToken);

            case CollectStateEnum.WaveCast:
                return _waveCastUseCase.Collect(outputPath, isCrashDumps, cancellationToken);
                
            case CollectStateEnum.StreamDeckPluginLogs:
                return _streamDeckPluginLogsUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.SystemEventLog:
                return _systemEventLogUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.SystemInfo:
                return _systemInfoUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.SystemInfoLog:
                return _systemInfoLogUseCase.Collect(outputPath, cancellationToken);

            // Usb Tree
            case CollectStateEnum.UsbTree:
                return _usbTreeUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.UsbTreeView:
                return _usbTreeViewUseCase.Collect(outputPath, cancellationToken);

            case CollectStateEnum.AppXDeploymentServer:
                return _appXDeploymentServerUseCase.Collect(outputPath, cancellationToken);
            case CollectStateEnum.AppxPackagingOM:
                return _appxPackagingOMUseCase.Collect(outputPath, cancellationToken);
                
            case CollectStateEnum.MsiInstallLog:
                return _msiInstallLogUseCase.Collect(outputPath, cancellationToken);
                
            case CollectStateEnum.SetupInstallLog:
                return _setupInstallLogUseCase.Collect(outputPath, cancellationToken);
                
            case CollectStateEnum.InnoSetupLog:
                return _innoSetupLogUseCase.Collect(outputPath, cancellationToken);
                
            case CollectStateEnum.StudioSummaryLogs:
                return _studioSummaryLogsUseCase.Execute(outputPath, cancellationToken);
                
            case CollectStateEnum.WaveLink3SummaryLogs:
                return _waveLink3SummaryLogsUseCase.Execute(outputPath, cancellationToken);
                
            case CollectStateEnum.WaveCastSummaryLogs:
                return _waveCastSummaryLogsUseCase.Execute(outputPath, cancellationToken);

            // Any state without a case here, such as ZipFiles if it ever reached this method, logs
            // a warning and completes at once. It is still counted as finished for progress.
            default:
                _logger.LogWarning("Unknown use case for key: @Key", state);
                return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Does nothing when no progress sink was given. The percentage uses integer division and
    /// truncates: 2 of 5 gives 2*100/5 = 40, and 1 of 3 gives 33. It is only called after at least
    /// one requested state has finished, so total is at least 1 there.
    /// </summary>
    private void ReportProgress(
        IProgress<ProgressReport<CollectStateEnum>>? progress,
        int total,
        int completedCount,
        CollectStateEnum state)
    {
        if (progress == null) return;
        
        var content = new ProgressReport<CollectStateEnum>
        {
            Total = total,
            Current = completedCount,
            PercentageComplete = completedCount * 100 / total,
            AdditionContent = state
        };
        
        progress.Report(content);
    }
}
