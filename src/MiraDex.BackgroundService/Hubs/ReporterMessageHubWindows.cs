/*
 * Lets a connected SignalR client drive diagnostic collection, installer updates, file handling
 * and uploads on a Windows machine. Each hub method forwards its arguments to one injected use
 * case or file-system plugin and wraps the call in ObvotoHubConnection.RunWithCancellationToken,
 * keyed by the caller's connection id. SignalR builds a new hub instance for every invocation, so
 * per-connection state lives in the static ObvotoHubConnection instead. OnConnectedAsync registers
 * the id, OnDisconnectedAsync removes it, and CancelCurrentTask cancels and replaces the token
 * source stored for it. CollectAll and UploadFilesToAnalyzer push progress reports back to the
 * calling client while they run.
 */
using MiraDex.Core;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases;
using MiraDex.Core.UseCases.CreateTempDirectory;
using MiraDex.Core.UseCases.S3Bucket;
using MiraDex.Core.UseCases.UpdateApplication;
using MiraDex.Core.UseCases.UploadAttachmentFile;
using MiraDex.Core.UseCases.Version;
using MiraDex.Core.UseCases.ZipDirectory;
using MiraDex.Core.WebSocket;
using MiraDex.UseCases.Windows.UseCases;
using MiraDex.UseCases.Windows.UseCases.AppData;
using MiraDex.UseCases.Windows.UseCases.Device;
using MiraDex.UseCases.Windows.UseCases.DeviceInstall;
using MiraDex.UseCases.Windows.UseCases.DirectXDiagnosis;
using MiraDex.UseCases.Windows.UseCases.EventLog;
using MiraDex.UseCases.Windows.UseCases.InstalledApplications;
using MiraDex.UseCases.Windows.UseCases.InstalledUpdates;
using MiraDex.UseCases.Windows.UseCases.Minidump;
using MiraDex.UseCases.Windows.UseCases.Performance;
using MiraDex.UseCases.Windows.UseCases.Process;
using MiraDex.UseCases.Windows.UseCases.ProgramData;
using MiraDex.UseCases.Windows.UseCases.Sentry;
using MiraDex.UseCases.Windows.UseCases.SystemInfo;
using MiraDex.UseCases.Windows.UseCases.USBTree;
using Microsoft.AspNetCore.SignalR;
using System.Reflection;
using UpdateApplicationResponse = MiraDex.Core.UseCases.UpdateApplication.UpdateApplicationResponse;

namespace MiraDex.BackgroundService.Hubs;

/// <summary>
/// Dependency injection resolves these primary-constructor parameters for each hub instance, so
/// nothing captured here outlives one call. Some parameter types are written with full namespaces
/// so that the Windows or Core interface is chosen explicitly, whatever the using directives above
/// import.
/// </summary>
public class ReporterMessageHubWindows(
        ILogger<ReporterMessageHubWindows> logger,
        IHubContext<ReporterMessageHubWindows, 
        IReporterMessageHubClient> messageHubContext,
        IZipDirectoryUseCase zipDirectoryUseCase, 
        IDeviceLogUseCase deviceLogUseCase,
        IDirectXDiagnosisInfoUseCase directXDiagnosisInfoUseCase,
        ISystemInfoLogUseCase systemInfoLogUseCase,
        IPerformanceLogUseCase performanceLogUseCase,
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
        IProgramDataObvotoUseCase programDataObvotoUseCase,
        IProgramDataXSplitUseCase programDataXSplitUseCase,
        MiraDex.UseCases.Windows.UseCases.AppData.IObvotoUseCase obvotoUseCase,
        IObsStudioUseCase obsStudioUseCase,
        IStreamLabsObsUseCase streamLabsObsUseCase,
        IStudioUseCase studioUseCase,
        IWaveCastUseCase waveCastUseCase,
        ISentryUseCase sentryUseCase,
        MiraDex.Core.UseCases.S3Bucket.IS3BucketUseCase s3BucketUseCase,
        ICollectUseCase collectUseCase,
        MiraDex.UseCases.Windows.UseCases.Version.IVersionUseCase versionUseCase,
        IUploadAttachmentFileUseCase uploadAttachmentFileUseCase,
        IFileSystem fileSystem,
        IDirectorySystem directorySystem,
        IAppXDeploymentServerUseCase appXDeploymentServerUseCase,
        IAppxPackagingOMUseCase appxPackagingOMUseCase,
        MiraDex.UseCases.Windows.UseCases.UpdateApplication.IDownloadInstallerUseCase downloadInstallerUseCase,
        MiraDex.UseCases.Windows.UseCases.UpdateApplication.IRunInstallerUseCase runInstallerUseCase,
        ICheckUpdateUseCase checkUpdateUseCase,
        IWaveLinkUseCase waveLinkUseCase) 
    : Hub<IReporterMessageHubClient>, IReporterMessageHubServerWindows
{

        // The client-chosen path goes to the use case unchanged, and the boolean in the response
        // carries no detail beyond the collection having completed.
        public async Task<ObvotoHubResponse<bool>> CollectDeviceLog(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        // The token comes from RunWithCancellationToken for this connection id, so
                        // a CancelCurrentTask call from the same client can stop this collection.
                        // True is returned only after Collect finishes, and the single-source
                        // collectors below repeat this pattern.
                        await deviceLogUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> CollectPerformanceLog(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await performanceLogUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> CollectDirectXDiagnosis(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await directXDiagnosisInfoUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        





        public async Task<ObvotoHubResponse<bool>> CollectSystemInfoLog(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await systemInfoLogUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> CollectSystemInfoNfo(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await systemInfoUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }

        public async Task<ObvotoHubResponse<bool>> CollectAppEventLog(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await appEventLogUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }

        public async Task<ObvotoHubResponse<bool>> CollectSystemEventLog(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await systemEventLogUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        // Only the list produced by installedApplicationsListUseCase is written here; the 64-bit
        // list needs a separate call to CollectApplicationsList64Bit.
        public async Task<ObvotoHubResponse<bool>> CollectApplicationsList32Bit(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await installedApplicationsListUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        // This goes through installedApplicationsList64BitUseCase, a different injected dependency
        // from the 32-bit method above, so the two lists can be collected independently.
        public async Task<ObvotoHubResponse<bool>> CollectApplicationsList64Bit(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await installedApplicationsList64BitUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> CollectInstalledUpdates(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await installedUpdatesUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> CollectProcessList(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await processListUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> CollectUsbTree(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await usbTreeUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        // CollectUsbTreeView uses usbTreeViewUseCase rather than usbTreeUseCase, so the client
        // requests each USB output with its own call.
        public async Task<ObvotoHubResponse<bool>> CollectUsbTreeView(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId, 
                    async cancellationToken =>
                    {
                        await usbTreeViewUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> CollectMinidump(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await minidumpUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> CollectDeviceInstallLog(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await deviceInstallLogUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> CollectProgramDataObvoto(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await programDataObvotoUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> CollectProgramDataXSplit(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await programDataXSplitUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        // This is the only single-source collector here that lets the client set the extra flag;
        // addSoftDump is passed through to the use case as received.
        public async Task<ObvotoHubResponse<bool>> CollectAppDataObvoto(string path, bool addSoftDump)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await obvotoUseCase.Collect(path, addSoftDump, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> CollectAppDataObsStudio(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await obsStudioUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> CollectAppDataSlobs(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await streamLabsObsUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> CollectAppDataStudio(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        // The second argument is fixed at false, unlike CollectAppDataObvoto,
                        // which forwards the client's addSoftDump value.
                        await studioUseCase.Collect(path, false, cancellationToken);
                        return true;
                    }, logger);
        }

        public async Task<ObvotoHubResponse<bool>> CollectAppDataWaveLink(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        // As in CollectAppDataStudio, the flag argument is hard-coded to false, so
                        // the client has no way to change it through this method.
                        await waveLinkUseCase.Collect(path, false, cancellationToken);
                        return true;
                    }, logger);
        }

        public async Task<ObvotoHubResponse<bool>> CollectAppDataWaveCast(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        // Same fixed false flag as the other AppData collectors that accept one,
                        // except CollectAppDataObvoto.
                        await waveCastUseCase.Collect(path, false, cancellationToken);
                        return true;
                    }, logger);
        }
        
        // The method is named after the use case it calls, but it follows the same
        // collect-then-return-true pattern as the Collect methods.
        public async Task<ObvotoHubResponse<bool>> SentryUseCase(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await sentryUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> AppXDeploymentServerUseCase(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await appXDeploymentServerUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> AppxPackagingOMUseCase(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        await appxPackagingOMUseCase.Collect(path, cancellationToken);
                        return true;
                    }, logger);
        }

        // The update check result is passed back as returned by checkUpdateUseCase, with no
        // mapping, inside the hub response wrapper.
        public async Task<ObvotoHubResponse<GetVersionApplicationResponse>> GetUpdateInformation()
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                        async cancellationToken  => {
                            var response = await checkUpdateUseCase.Execute(cancellationToken);
                            return response;
                        }, logger);
        }

        public async Task<ObvotoHubResponse<bool>> DownloadInstaller(string path, string version, string downloadInstallerUrl)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                        async cancellationToken  => {
                            var response = await downloadInstallerUseCase.Execute(path, version, downloadInstallerUrl, cancellationToken);
                            // The enum is collapsed to a bool, so only Success gives true and
                            // every other UpdateApplicationResponse value becomes false. The using
                            // alias pins this name to the Core UpdateApplication namespace.
                            return response == UpdateApplicationResponse.Success;
                        }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> UnzipInstaller(string path, string version)
        {
            var response = await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken => { return await Task.FromResult(true); }, logger);

            return response;
        }
        
        public async Task<ObvotoHubResponse<bool>> RunInstaller(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                        async cancellationToken => { 
                            // The installer path is handed to runInstallerUseCase unchanged, and
                            // its enum result is reduced to a bool in the same way as in
                            // DownloadInstaller.
                            var response = await runInstallerUseCase.Execute(path, cancellationToken);
                            return response == UpdateApplicationResponse.Success;
                        }, logger);
        }

        public async Task<ObvotoHubResponse<bool>> ZipDirectory(string sourceDirectoryName, string destinationArchiveFileName)
        {
            // Unlike the Collect methods, the bool here is whatever zipDirectoryUseCase.Execute
            // returns, not a fixed true.
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken => await zipDirectoryUseCase.Execute(sourceDirectoryName, destinationArchiveFileName, cancellationToken), 
                    logger);
        }
        
        public async Task<ObvotoHubResponse<string>> ResolvePath(string path)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    cancellationToken => Task.Run(() => fileSystem.ResolvePath(path), cancellationToken), logger);
        }

        public async Task<ObvotoHubResponse<CreateTempDirectoryUseCaseResponse>> CreateTempDirectory()
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId, cancellationToken => createTempDirectoryUseCase.Create(cancellationToken), logger);
        }

        public async Task<ObvotoHubResponse<CollectUseCaseResponse>> CollectAll(List<CollectStateEnum> listUseCaseNeedToCollect, bool isCrashDumps)
        {
            // The Progress instance is created per call, so each report is tied to the client that
            // invoked CollectAll and stops mattering once this method returns.
            Progress<ProgressReport<CollectStateEnum>> progress = new Progress<ProgressReport<CollectStateEnum>>();
            // ProgressChanged handlers run as async void, so an exception escaping here could not
            // be observed by any caller. The try/catch keeps a failed send from going unhandled.
            progress.ProgressChanged += async (_, report) =>
            {
                try
                {
                    // Clients.Caller targets only the connection that started this collection, so
                    // other connected clients never receive these reports.
                    await Clients.Caller.ReceiveCollectFilesReport(report).ConfigureAwait(false);
                }
                catch (ObjectDisposedException)
                {
                    // Ignore the exception if the client connection is already disposed
                }
                catch (Exception ex)
                {
                    // Log the exception if the client throws an exception
                    logger.LogError(ex, ex.Message);
                }
            };
            
            // The list of sources, the crash-dump flag and the progress reporter all go to
            // collectUseCase. Which items are collected, and when reports fire, is decided there.
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    cancellationToken => collectUseCase.Execute(listUseCaseNeedToCollect, isCrashDumps, progress, cancellationToken), logger);
        }
        
        
        public async Task<ObvotoHubResponse<CollectVersionResponse>> GetVersions()
        {
            var response = await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
                {
                    // The versions collected by the Windows version use case come first, and this
                    // service's own entry is appended afterwards, so it is always the last item in
                    // LibraryVersions.
                    var response = await versionUseCase.Collect(cancellationToken);

                    // GetExecutingAssembly refers to the assembly holding this hub, so the entry
                    // describes the background service itself rather than a caller or a use-case
                    // library.
                    var assemblyName = Assembly.GetExecutingAssembly().GetName();
                    response.LibraryVersions.Add(new LibraryVersion()
                    {
                        Key = assemblyName.Name!,
                        Name = "BackgroundService",
                        Version = assemblyName.Version?.ToString(4) ?? string.Empty
                    });
                    
                    return response;
                }, logger);
            
            return response;
        }
        
        public async Task<ObvotoHubResponse<bool>> UploadAttachmentFile(string sourceFileName, string destinationFileName)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    async cancellationToken =>
                    {
                        // Execute receives no cancellation token here, so the upload runs
                        // independently of the connection's token source. True is returned once it
                        // completes.
                        await uploadAttachmentFileUseCase.Execute(sourceFileName, destinationFileName);
                        return true;
                    }, logger);
        }
        
        
        public async Task<ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlResponse>> GetUploadUrl(global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlRequest getUploadUrlRequest)
        {
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId, 
                    async cancellationToken => {
                        // The request is passed straight to s3BucketUseCase, and the response it
                        // returns is relayed unchanged inside the hub wrapper.
                        var response = await s3BucketUseCase.GetUploadUrl(getUploadUrlRequest, cancellationToken);
                        return response;
                    }, logger);
        }
        
        public async Task<ObvotoHubResponse<bool>> UploadFilesToAnalyzer(string zipFilePath, global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlResponse getUploadUrlResponse, string attachmentsFilePath = "")
        {
            // This uses the non-generic ProgressReport, unlike CollectAll, and reports go to
            // ReceiveUploadingFilesReport instead of ReceiveCollectFilesReport.
            Progress<ProgressReport> progress = new Progress<ProgressReport>();
            progress.ProgressChanged += async (_, report) =>
            {
                try
                {
                    // Same guarded send as in CollectAll: a disposed connection is ignored and any
                    // other failure is only logged, so the upload itself keeps going.
                    await Clients.Caller.ReceiveUploadingFilesReport(report).ConfigureAwait(false);
                }
                catch (ObjectDisposedException)
                {
                    // Ignore the exception if the client connection is already disposed
                }
                catch (Exception ex)
                {
                    // Log the exception if the client throws an exception
                    logger.LogError(ex, ex.Message);
                }
            };
            
            // attachmentsFilePath defaults to an empty string when the client omits it, and that
            // value is passed on as is. How an empty path is treated is up to UploadFiles.
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId, cancellationToken => s3BucketUseCase.UploadFiles(zipFilePath, getUploadUrlResponse, attachmentsFilePath,  progress, cancellationToken), logger);
        }
        
        public async Task<ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketGetAnalysisResultResponse>> GetAnalysisSuggestion(global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlRequest getUploadUrlRequest)
        {
            // Takes the same request type as GetUploadUrl, so a client can reuse the request it
            // built for the upload when asking for the analysis result.
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId, 
                    cancellationToken => s3BucketUseCase.GetAnalysisResult(getUploadUrlRequest, cancellationToken), logger);
        }
        
        public async Task<ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketEscalateResultResponse>> Escalate(global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlRequest getUploadUrlRequest)
        {
            // Escalate also reuses S3BucketGetUploadUrlRequest, and the use case's response is
            // returned unchanged.
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId, 
                    cancellationToken => s3BucketUseCase.Escalate(getUploadUrlRequest, cancellationToken), logger);
        }
        
        public async Task<ObvotoHubResponse<global::MiraDex.Core.Plugins.Aws.S3BucketSendWorkedSuggestionsResponse>> SendWorkedSuggestions(global::MiraDex.Core.Plugins.Aws.S3BucketGetUploadUrlRequest getUploadUrlRequest, List<string> workedSuggestions)
        {
            // The list of worked suggestions is forwarded as received; the use case decides what
            // an empty list or a list with duplicates means.
            return await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId, 
                    cancellationToken => s3BucketUseCase.SendWorkedSuggestions(getUploadUrlRequest, workedSuggestions, cancellationToken), logger);
        }

        public async Task CancelCurrentTask()
        {
            var connectionId = Context.ConnectionId;
            // This looks up the source stored under the same connection id that every other method
            // passes to RunWithCancellationToken.
            var cancellationTokenSource = ObvotoHubConnection.GetCancellationTokenSource(connectionId);
            // When no source is stored for this id, there is nothing to cancel and the dictionary
            // is left untouched.
            if (cancellationTokenSource == null)
                return;
            
            // Awaiting CancelAsync lets the callbacks registered on the source's tokens run before
            // the source is swapped out.
            await cancellationTokenSource.CancelAsync().ConfigureAwait(false);
            // The runs in progress keep the cancelled source; a later run gets a fresh one, even when nothing was running.
            ObvotoHubConnection.ConnectionDictionary.TryUpdate(connectionId, new CancellationTokenSource(), cancellationTokenSource);
        }
        
        public async Task<bool> DeleteFile(string path)
        {
            // These file helpers run synchronously inside Task.FromResult, so the token is not
            // consulted. They still go through the wrapper so that failures are handled the same
            // way as everywhere else.
            var response = await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    cancellationToken => Task.FromResult(fileSystem.Delete(path)), logger);

            // Only Result is returned, so the client gets a plain bool and none of the other data
            // the hub response wrapper carries.
            return response.Result;
        }

        public async Task<string[]> DirectoryGetFiles(string path)
        {
            var response = await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                cancellationToken => Task.FromResult(directorySystem.GetFiles(path)), logger);

            // A null Result becomes an empty array, so the client always receives an array it can
            // enumerate.
            return response.Result ?? [];
        }
        
        public async Task<string[]> DirectoryGetDirectories(string path)
        {
            var response = await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    cancellationToken => Task.FromResult(directorySystem.GetDirectories(path)), logger);
            
            // Same null-to-empty mapping as DirectoryGetFiles, applied to the subdirectory list.
            return response.Result ?? [];
        }
        
        public async Task<bool> DeleteDirectory(string path)
        {
            var response = await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    cancellationToken => Task.FromResult(directorySystem.SafeDelete(path)), logger);
            
            return response.Result;
        }
        
        public async Task<long> GetFileSize(string path)
        {
            var response = await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    cancellationToken => Task.FromResult(fileSystem.GetFileSize(path)), logger);
            
            // The size is whatever fileSystem.GetFileSize returns, unwrapped from the response as
            // a long.
            return response.Result;
        }
        
        
        public async Task<bool> CopyFile(string sourceFileName, string destFileName)
        {
            var response = await ObvotoHubConnection
                .RunWithCancellationToken(Context.ConnectionId,
                    cancellationToken =>
                    {
                        // Copy returns nothing, so true is produced only when Copy returns without
                        // throwing; the thrown case is left to RunWithCancellationToken.
                        fileSystem.Copy(sourceFileName, destFileName);
                        return Task.FromResult(true);
                    }, logger);
            
            return response.Result;
        }
        
        
        
        
        
        public override Task OnConnectedAsync()
        {
            // Registering the id here is what gives the other methods an entry to look up for this
            // connection.
            ObvotoHubConnection.AddConnection(Context.ConnectionId);
            logger.LogInformation($"Device {Context.ConnectionId} connected!");

            return base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception? exception)
        {
            // Removing the id ends the per-connection state. After this, CancelCurrentTask depends
            // on what GetCancellationTokenSource returns for an id that is no longer stored.
            ObvotoHubConnection.RemoveConnection(Context.ConnectionId);
            logger.LogInformation($"Device {Context.ConnectionId} disconnected!");

            return base.OnDisconnectedAsync(exception);
        }
}
