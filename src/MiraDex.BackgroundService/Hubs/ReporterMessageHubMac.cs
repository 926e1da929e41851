/*
 * Exposes a macOS SignalR hub that lets a connected client run a diagnostics session. The client
 * can create a temp directory, have per-product use cases collect logs, preferences and system
 * reports into a directory path it supplies, and zip that directory. It can then get an upload
 * URL, upload with live progress, and ask for analysis results, escalation or worked suggestions.
 * It can also check for, download, unzip and run an application installer, and do basic file and
 * directory operations. Each method wraps its work in ObvotoHubConnection.RunWithCancellationToken
 * keyed by the caller's connection id, and CancelCurrentTask cancels the source stored for that
 * same id. OnConnectedAsync and OnDisconnectedAsync add and remove the id, and the hub's own
 * fields are only readonly dependencies set in the constructor.
 */
using System.Reflection;
using MiraDex.Core;
using MiraDex.Core.UseCases;
using MiraDex.Core.UseCases.CreateTempDirectory;
using MiraDex.Core.UseCases.StreamDeck;
using MiraDex.Core.UseCases.UpdateApplication;
using MiraDex.Core.Plugins.Aws;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.WebSocket;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases.S3Bucket;
using MiraDex.Core.UseCases.UploadAttachmentFile;
using MiraDex.Core.UseCases.Version;
using MiraDex.Core.UseCases.ZipDirectory;
using MiraDex.UseCases.MacCatalyst.UseCases;
using MiraDex.UseCases.MacCatalyst.UseCases.AppleSystemProfiler;
using MiraDex.UseCases.MacCatalyst.UseCases.CameraHub;
using MiraDex.UseCases.MacCatalyst.UseCases.ControlCenter;
using MiraDex.UseCases.MacCatalyst.UseCases.CrashLogs;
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
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.UseCases.MacCatalyst.UseCases.StreamDeck;
using MiraDex.UseCases.MacCatalyst.UseCases.SystemLog;
using MiraDex.UseCases.MacCatalyst.UseCases.ThunderboltDockUtility;
using MiraDex.UseCases.MacCatalyst.UseCases.VideoCapture;
using MiraDex.UseCases.MacCatalyst.UseCases.WaveLink;
using MiraDex.UseCases.MacCatalyst.UseCases.ObvotoLogs;
using MiraDex.UseCases.MacCatalyst.UseCases.StudioLog;
using MiraDex.UseCases.MacCatalyst.UseCases.UpdateApplication;
using Microsoft.AspNetCore.SignalR;

namespace MiraDex.BackgroundService.Hubs;

/// <summary>
/// Strongly typed hub: callbacks to the client, such as the progress reports sent by CollectAll and
/// UploadFilesToAnalyzer, go through IReporterMessageHubClient, and this class implements the
/// server contract IReporterMessageHubServerMac.
/// </summary>
public class ReporterMessageHubMac : Hub<IReporterMessageHubClient>, IReporterMessageHubServerMac
{
	#region Private Fields

	/// <summary>
	/// Used only by CollectAll, which hands it the list of CollectStateEnum values and a progress
	/// sink, and returns its response unchanged.
	/// </summary>
	private readonly ICollectUseCase _collectUseCase;

	private readonly ILogger<ReporterMessageHubMac> _logger;

	private readonly IHubContext<ReporterMessageHubMac, IReporterMessageHubClient> _messageHubContext;

	/// <summary>
	/// Backs ResolvePath and the file operations near the end of the class; its calls are
	/// synchronous and are wrapped in tasks before being passed to RunWithCancellationToken.
	/// </summary>
	private readonly IFileSystem _fileSystem;

	/// <summary>
	/// Directory listing and deletion for DirectoryGetFiles, DirectoryGetDirectories and
	/// DeleteDirectory; deletion goes through SafeDelete.
	/// </summary>
	private readonly IDirectorySystem _directorySystem;

	/// <summary>
	/// Backs the whole upload flow: upload URL, file upload with progress, analysis result,
	/// escalation and worked suggestions, all taking an S3BucketGetUploadUrlRequest or the response
	/// it produced.
	/// </summary>
	private readonly IS3BucketUseCase _s3BucketUseCase;

	/// <summary>
	/// Used only by ZipDirectory, whose bool result goes straight back to the client.
	/// </summary>
	private readonly IZipDirectoryUseCase _zipDirectoryUseCase;

	private readonly IAppleSystemProfilerLogsUseCase _appleSystemProfilerLogsUseCase;

	private readonly IAppleSystemProfilerUseCase _appleSystemProfilerUseCase;

	private readonly ICameraHubAppSettingsUseCase _cameraHubAppSettingsUseCase;

	private readonly ICameraHubPreferencesUseCase _cameraHubPreferencesUseCase;

	private readonly ICameraHubSettingsUseCase _cameraHubSettingsUseCase;

	private readonly ICollectVersionUseCase _collectVersionUseCase;

	private readonly IControlCenterPreferencesUseCase _controlCenterPreferencesUseCase;

	private readonly ICrashReporterUseCase _crashReporterUseCase;

	private readonly IDiagnosticReportsRetiredUseCase _diagnosticReportsRetiredUseCase;

	private readonly IDiagnosticReportsUseCase _diagnosticReportsUseCase;

	private readonly IUserCrashReporterUseCase _userCrashReporterUseCase;

	private readonly IUserDiagnosticReportsUseCase _userDiagnosticReportsUseCase;

	/// <summary>
	/// Used only by CreateTempDirectory; its response object is returned to the client without
	/// change.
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

	private readonly IUploadAttachmentFileUseCase _uploadAttachmentFileUseCase;

	private readonly IVideoCapturePreferencesUseCase _videoCapturePreferencesUseCase;

	private readonly IWaveLinkPreferencesUseCase _waveLinkPreferencesUseCase;

	private readonly IWaveLinkSettingsUseCase _waveLinkSettingsUseCase;

	private readonly IObvotoLogsUseCase _obvotoLogsUseCase;

	private readonly IStudioLogUseCase _studioLogUseCase;

	/// <summary>
	/// The installer use cases report an UpdateApplicationResponse, which the hub methods below
	/// reduce to a bool that is true only for Success.
	/// </summary>
	private readonly IDownloadInstallerUseCase _downloadInstallerUseCase;
	private readonly IUnzipInstallerUseCase _unzipInstallerUseCase;

	private readonly IRunInstallerUseCase _runInstallerUseCase;
	/// <summary>
	/// Provides the update information that GetUpdateInformation returns unchanged.
	/// </summary>
	private readonly ICheckUpdateUseCase _checkUpdateUseCase;

	/// <summary>
	/// Used only by CollectWaveLink3, separate from the two Wave Link use cases that
	/// CollectWaveLink calls.
	/// </summary>
	private readonly IWaveLink3UseCase _waveLink3UseCase;
	#endregion


	#region Public Methods

	/// <summary>
	/// Every parameter comes from dependency injection. SignalR creates a hub instance for each hub
	/// method call and for each connect and disconnect, so this constructor runs per invocation,
	/// not once per connection. The native binding is used here and not kept in a field.
	/// </summary>
	public ReporterMessageHubMac(
		ILogger<ReporterMessageHubMac> logger,
		IHubContext<ReporterMessageHubMac, IReporterMessageHubClient> messageHubContext,
		UseCases.MacCatalyst.Plugins.NativeApiBinding.INativeApiBinding nativeApiBinding,
		IFileSystem fileSystem,
		IDirectorySystem directorySystem,
		IAppleSystemProfilerLogsUseCase appleSystemProfilerLogsUseCase,
		IAppleSystemProfilerUseCase appleSystemProfilerUseCase,
		ICameraHubAppSettingsUseCase cameraHubAppSettingsUseCase,
		ICameraHubPreferencesUseCase cameraHubPreferencesUseCase,
		ICameraHubSettingsUseCase cameraHubSettingsUseCase,
		ICollectVersionUseCase collectVersionUseCase,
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
		IS3BucketUseCase s3BucketUseCase,
		IScreenLinkLogsUseCase screenLinkLogsUseCase,
		ISentryUseCase sentryUseCase,
		ISetPermissionUseCase setPermissionUseCase,
		ISparkleUpdateLogUseCase sparkleUpdateLogUseCase,
		IStreamDeckPluginLogsUseCase streamDeckPluginLogsUseCase,
		IStreamDeckPreferencesUseCase streamDeckPreferencesUseCase,
		ISystemLogUseCase systemLogUseCase,
		IThunderboltDockUtilityPreferencesUseCase thunderboltDockUtilityPreferencesUseCase,
		IUploadAttachmentFileUseCase uploadAttachmentFileUseCase,
		IVideoCapturePreferencesUseCase videoCapturePreferencesUseCase,
		IWaveLinkPreferencesUseCase waveLinkPreferencesUseCase,
		IWaveLinkSettingsUseCase waveLinkSettingsUseCase,
		IObvotoLogsUseCase obvotoLogsUseCase,
		IStudioLogUseCase studioLogUseCase,
		IDownloadInstallerUseCase downloadInstallerUseCase,
		IUnzipInstallerUseCase unzipInstallerUseCase,
		IRunInstallerUseCase runInstallerUseCase,
		ICheckUpdateUseCase checkUpdateUseCase,
		IWaveLink3UseCase waveLink3UseCase,
		IZipDirectoryUseCase zipDirectoryUseCase,
		ICollectUseCase collectUseCase)
	{
		// This logger is passed to every RunWithCancellationToken call below as well as used for
		// the connect and disconnect messages.
		_logger = logger;
		_messageHubContext = messageHubContext;

		// Initialize runs before the remaining fields are assigned, and because hubs are recreated
		// per call it is called again on every activation over the life of the service.
		nativeApiBinding.Initialize();
		_fileSystem = fileSystem;
		_directorySystem = directorySystem;
		_s3BucketUseCase = s3BucketUseCase;
		_zipDirectoryUseCase = zipDirectoryUseCase;
		_appleSystemProfilerLogsUseCase = appleSystemProfilerLogsUseCase;
		_appleSystemProfilerUseCase = appleSystemProfilerUseCase;
		_cameraHubAppSettingsUseCase = cameraHubAppSettingsUseCase;
		_cameraHubPreferencesUseCase = cameraHubPreferencesUseCase;
		_cameraHubSettingsUseCase = cameraHubSettingsUseCase;
		_collectVersionUseCase = collectVersionUseCase;
		_controlCenterPreferencesUseCase = controlCenterPreferencesUseCase;
		_crashReporterUseCase = crashReporterUseCase;
		_diagnosticReportsRetiredUseCase = diagnosticReportsRetiredUseCase;
		_diagnosticReportsUseCase = diagnosticReportsUseCase;
		_userCrashReporterUseCase = userCrashReporterUseCase;
		_userDiagnosticReportsUseCase = userDiagnosticReportsUseCase;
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
		_uploadAttachmentFileUseCase = uploadAttachmentFileUseCase;
		_videoCapturePreferencesUseCase = videoCapturePreferencesUseCase;
		_waveLinkPreferencesUseCase = waveLinkPreferencesUseCase;
		_waveLinkSettingsUseCase = waveLinkSettingsUseCase;
		_obvotoLogsUseCase = obvotoLogsUseCase;
		_studioLogUseCase = studioLogUseCase;
		_downloadInstallerUseCase = downloadInstallerUseCase;
		_unzipInstallerUseCase = unzipInstallerUseCase;
		_runInstallerUseCase = runInstallerUseCase;
		_checkUpdateUseCase = checkUpdateUseCase;
		_waveLink3UseCase = waveLink3UseCase;
		_collectUseCase = collectUseCase;
	}
	#endregion


	#region Public Methods

	/// <summary>
	/// Resolve path.
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<string>> ResolvePath(string path)
	{
		// Task.Run moves the synchronous resolve onto the thread pool. Because the token is given
		// to Task.Run, a token already cancelled keeps the delegate from starting, but a resolve
		// already running is not interrupted.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, cancellationToken =>
			Task.Run(() =>
			{
				return _fileSystem.ResolvePath(path);
			}, cancellationToken), _logger
		);
	}


	/// <summary>
	/// Create temp directory.
	/// /var/folders/wy/hh93877x2k34x5zh72mkqlk00000gn/T/sac
	/// </summary>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<CreateTempDirectoryUseCaseResponse>> CreateTempDirectory()
	{
		// The token goes to the use case itself, and its response object becomes the hub result
		// without change.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, cancellationToken =>
			_createTempDirectoryUseCase.Create(cancellationToken), _logger
		);
	}


	/// <summary>
	/// Collect Apple System Profiler
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectAppleSystemProfiler(string directoryPath)
	{
		// The two profiler collectors run one after the other into the same directory; if the
		// first throws, the second never runs and true is never produced, so true means both
		// finished.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _appleSystemProfilerLogsUseCase.Collect(directoryPath, cancellationToken);
			await _appleSystemProfilerUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Collect Camera Hub.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectCameraHub(string directoryPath)
	{
		// The three Camera Hub collectors run in this order against directoryPath, and true is
		// produced only after all three complete without an exception.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _cameraHubAppSettingsUseCase.Collect(directoryPath, cancellationToken);
			await _cameraHubPreferencesUseCase.Collect(directoryPath, cancellationToken);
			await _cameraHubSettingsUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Collect Control Center.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectControlCenter(string directoryPath)
	{
		// True here reports only that Collect returned; Collect yields no value, so nothing about
		// what was found is passed back.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _controlCenterPreferencesUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Collect Crash Logs.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectCrashLogs(string directoryPath)
	{
		// The five crash-log sources are collected in this fixed order, and an exception from any
		// one skips the rest. For example, a failure in the retired diagnostic reports means
		// neither user-level collector runs.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _crashReporterUseCase.Collect(directoryPath, cancellationToken);
			await _diagnosticReportsUseCase.Collect(directoryPath, cancellationToken);
			await _diagnosticReportsRetiredUseCase.Collect(directoryPath, cancellationToken);
			await _userCrashReporterUseCase.Collect(directoryPath, cancellationToken);
			await _userDiagnosticReportsUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}

	/// <summary>
	/// This method has the same shape as the other single-collector methods: it awaits one Collect
	/// and then returns true.
	/// </summary>
	public async Task<ObvotoHubResponse<bool>> CollectEpocCam(string directoryPath)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _epocCamLogsUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}

	/// <summary>
	/// Not called by CollectAppleSystemProfiler, so a client that wants both the regular and full
	/// profiler output must call both methods.
	/// </summary>
	public async Task<ObvotoHubResponse<bool>> CollectAppleSystemProfilerFull(string directoryPath)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _appleSystemProfilerFullUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}

	/// <summary>
	/// Permissions, structure and preferences are gathered in that order into one directory; an
	/// exception from an earlier step stops the later ones.
	/// </summary>
	public async Task<ObvotoHubResponse<bool>> CollectGameCaptureHd(string directoryPath)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _gameCaptureHdLibraryPermissionsUseCase.Collect(directoryPath, cancellationToken);
			await _gameCaptureHdLibraryStructureUseCase.Collect(directoryPath, cancellationToken);
			await _gameCaptureHdPreferencesUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Collect Ioreg.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectIoreg(string directoryPath)
	{
		// Only the ioreg collector runs here, and the result carries nothing beyond successful
		// completion.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _ioregUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Collect Launch Task.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectLaunchTask(string directoryPath)
	{
		// Launch items are collected before launch services, both into directoryPath.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _launchItemsUseCase.Collect(directoryPath, cancellationToken);
			await _launchServicesUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Collect OBS Link.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectObsLink(string directoryPath)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _obsLinkApplicationSupportUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Collect Quick Time Components.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectQuickTimeComponents(string directoryPath)
	{
		// The system-wide components are collected first, then the user's, both written under the
		// same directoryPath.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _quickTimeComponentsUseCase.Collect(directoryPath, cancellationToken);
			await _userQuickTimeComponentsUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Collect Screen Link.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectScreenLink(string directoryPath)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _screenLinkLogsUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Collect Sentry.
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> SentryUseCase(string path)
	{
		// The parameter is named path rather than directoryPath, but it reaches Collect exactly as
		// the directory does in the other collectors.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _sentryUseCase.Collect(path, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Set permission folder.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> SetPermission(string directoryPath)
	{
		// This calls Execute, not Collect, so it acts on directoryPath rather than gathering into
		// it; the outcome is reduced to true on completion.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _setPermissionUseCase.Execute(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Collect Sparkle Update Log.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectSparkUpdateLog(string directoryPath)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _sparkleUpdateLogUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Collect Stream Deck.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectStreamDeck(string directoryPath)
	{
		// Plugin logs are collected before preferences; if the plugin logs step throws,
		// preferences are not collected.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _streamDeckPluginLogsUseCase.Collect(directoryPath, cancellationToken);
			await _streamDeckPreferencesUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Collect System Log.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectSystemLog(string directoryPath)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _systemLogUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Collect Thunderbolt Dock Utility.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectThunderboltDockUtility(string directoryPath)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _thunderboltDockUtilityPreferencesUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Get package version.
	/// </summary>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<CollectVersionResponse>> GetVersions()
	{
		// The use case's version list is returned with one more entry appended after its own
		// entries.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			var collectVersions = await _collectVersionUseCase.Collect(cancellationToken);
			// GetExecutingAssembly is the assembly that holds this hub, so the added entry
			// describes the background service, not the connected client.
			var executingAssemblyName = Assembly.GetExecutingAssembly().GetName();
			// Key takes the assembly's simple name while Name is a fixed label. ToString(4)
			// renders all four version parts as major.minor.build.revision, and a null Version
			// yields an empty string instead of null.
			collectVersions.LibraryVersions.Add(new LibraryVersion
			{
				Key = executingAssemblyName.Name,
				Name = $"BackgroundService",
				Version = executingAssemblyName.Version?.ToString(4) ?? string.Empty
			});
			return collectVersions;
		}, _logger);
	}


	/// <summary>
	/// This is a single collector for video capture preferences; it returns true once Collect
	/// completes.
	/// </summary>
	public async Task<ObvotoHubResponse<bool>> CollectVideoCapture(string directoryPath)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _videoCapturePreferencesUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}


	/// <summary>
	/// Collect Wave Link.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectWaveLink(string directoryPath)
	{
		// Preferences are collected before settings, and both must finish for the method to return
		// true.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _waveLinkPreferencesUseCase.Collect(directoryPath, cancellationToken);
			await _waveLinkSettingsUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}
	
	
	/// <summary>
	/// Collect Obvoto Logs.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectObvotoLogs(string directoryPath)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _obvotoLogsUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}
	
	/// <summary>
	/// Collect Studio Logs.
	/// </summary>
	/// <param name="directoryPath"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> CollectStudioLogs(string directoryPath)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _studioLogUseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}

	/// <summary>
	/// Separate from CollectWaveLink; neither method calls the other's collectors.
	/// </summary>
	public async Task<ObvotoHubResponse<bool>> CollectWaveLink3(string directoryPath)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			await _waveLink3UseCase.Collect(directoryPath, cancellationToken);
			return true;
		}, _logger);
	}

	public async Task<ObvotoHubResponse<GetVersionApplicationResponse>> GetUpdateInformation()
	{
		// The use case's GetVersionApplicationResponse is returned unchanged inside the hub
		// response.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			return await _checkUpdateUseCase.Execute(cancellationToken);
		}, _logger);
	}

	/// <summary>
	/// Download installer
	/// </summary>
	/// <param name="path"></param>
	/// <param name="version"></param>
	/// <param name="downloadInstallerUrl"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> DownloadInstaller(string path, string version, string downloadInstallerUrl)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			// Only UpdateApplicationResponse.Success maps to true. Every other value becomes
			// false, so the client does not learn which failure occurred.
			UpdateApplicationResponse response = await _downloadInstallerUseCase.Execute(path, version, downloadInstallerUrl, cancellationToken);
			return response == UpdateApplicationResponse.Success;
		}, _logger);
	}

	/// <summary>
	/// Unzip installer
	/// </summary>
	/// <param name="path"></param>
	/// <param name="version"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> UnzipInstaller(string path, string version)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			// Takes the same path and version pair as DownloadInstaller and reduces the use case
			// outcome to a bool the same way.
			UpdateApplicationResponse response = await _unzipInstallerUseCase.Execute(path, version, cancellationToken);
			return response == UpdateApplicationResponse.Success;
		}, _logger);
	}

	/// <summary>
	/// Run installer.
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> RunInstaller(string path)
	{
		// The token is discarded and Execute is called without one, so CancelCurrentTask does not
		// reach the installer run itself.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async _ =>
		{
			UpdateApplicationResponse response = await _runInstallerUseCase.Execute(path);
			return response == UpdateApplicationResponse.Success;
		}, _logger);
	}

	public async Task<ObvotoHubResponse<bool>> ZipDirectory(string sourceDirectoryName, string destinationArchiveFileName)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			// The use case's own bool is returned, unlike the collectors, which return a fixed
			// true.
			return await _zipDirectoryUseCase.Execute(sourceDirectoryName, destinationArchiveFileName, cancellationToken);
		}, _logger);
	}

	/// <summary>
	/// Collect all selected files
	/// </summary>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<CollectUseCaseResponse>> CollectAll(List<CollectStateEnum> listUseCaseNeedToCollect)
	{
		#region Get Progress
		// A new Progress instance is created per call. With no synchronization context in ASP.NET
		// Core, its handler runs on the thread pool, and Report does not wait for it, so some
		// reports may reach the client after this method has returned.
		Progress<ProgressReport<CollectStateEnum>> progress = new();
		// The handler is an async lambda bound to an event, so it is async void and nothing awaits
		// it. That is why every exception is caught inside the handler instead of being allowed to
		// escape.
		progress.ProgressChanged += async (_, report) =>
		{
			try
			{
				// Each report goes only to the connection that called CollectAll, not to other
				// connected clients.
				await Clients.Caller.ReceiveCollectFilesReport(report).ConfigureAwait(false);
			}
			catch (ObjectDisposedException)
			{
				// Ignore the exception if the client connection is already disposed
			}
			catch (Exception ex)
			{
				// Log the exception if the client throws an exception
				_logger.LogError(ex, ex.Message);
			}
		};
		#endregion


		// The same Progress instance is handed to the collect use case, which raises the reports;
		// the use case's response is returned as is.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId,
			cancellationToken => _collectUseCase.Execute(listUseCaseNeedToCollect, progress, cancellationToken), _logger);
	}
	
	/// <summary>
	/// Upload File to Attachment
	/// </summary>
	/// <param name="sourceFileName"></param>
	/// <param name="destinationFileName"></param>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> UploadAttachmentFile(string sourceFileName, string destinationFileName)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			// Both file names are passed through unchanged, and true means only that Execute
			// completed without throwing.
			await _uploadAttachmentFileUseCase.Execute(sourceFileName, destinationFileName);
			return true;
		}, _logger);
	}
	
	/// <summary>
	/// Get Upload Url
	/// </summary>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<S3BucketGetUploadUrlResponse>> GetUploadUrl(S3BucketGetUploadUrlRequest getUploadUrlRequest)
	{
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, async cancellationToken =>
		{
			// The request is passed through unchanged; the response is the same type that
			// UploadFilesToAnalyzer takes as getUploadUrlResponse.
			var response = await _s3BucketUseCase.GetUploadUrl(getUploadUrlRequest, cancellationToken);

			return response;
		}, _logger);
	}
	
	
	/// <summary>
	/// Upload attachment file to Analyzer
	/// </summary>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<bool>> UploadFilesToAnalyzer(string zipFilePath, S3BucketGetUploadUrlResponse getUploadUrlResponse, string attachmentsFilePath = "")
	{
		#region Get Progress
		// A separate non-generic ProgressReport is used for uploads. It is sent through
		// ReceiveUploadingFilesReport with the same exception handling as CollectAll, for the same
		// async void reason.
		Progress<ProgressReport> progress = new();
		progress.ProgressChanged += async (_, report) =>
		{
			try
			{
				await Clients.Caller.ReceiveUploadingFilesReport(report).ConfigureAwait(false);
			}
			catch (ObjectDisposedException)
			{
				// Ignore the exception if the client connection is already disposed
			}
			catch (Exception ex)
			{
				// Log the exception if the client throws an exception
				_logger.LogError(ex, ex.Message);
			}
		};
		#endregion
		
		// The zip path, the upload URL response and the optional attachments path all go to
		// UploadFiles unchanged, together with the progress sink.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId,
			cancellationToken => _s3BucketUseCase.UploadFiles(zipFilePath, getUploadUrlResponse, attachmentsFilePath, progress, cancellationToken), 
			_logger);
	}
	
	/// <summary>
	/// Get Analysis Suggestion
	/// </summary>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<S3BucketGetAnalysisResultResponse>> GetAnalysisSuggestion(S3BucketGetUploadUrlRequest getUploadUrlRequest)
	{
		// Takes the same request type as GetUploadUrl, and the use case's analysis result is
		// returned without change.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId,
			cancellationToken => _s3BucketUseCase.GetAnalysisResult(getUploadUrlRequest, cancellationToken), 
			_logger);
	}
	
	/// <summary>
	/// Send escalate
	/// </summary>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<S3BucketEscalateResultResponse>> Escalate(S3BucketGetUploadUrlRequest getUploadUrlRequest)
	{
		// Escalation uses the same request type, again passed straight to the use case.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId,
			cancellationToken => _s3BucketUseCase.Escalate(getUploadUrlRequest, cancellationToken),
			_logger);
	}
	
	/// <summary>
	/// Send worked suggestions
	/// </summary>
	/// <returns></returns>
	public async Task<ObvotoHubResponse<S3BucketSendWorkedSuggestionsResponse>> SendWorkedSuggestions(S3BucketGetUploadUrlRequest getUploadUrlRequest, List<string> workedSuggestions)
	{
		// workedSuggestions is forwarded as given; this method neither checks nor rejects an empty
		// list.
		return await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId,
			cancellationToken => _s3BucketUseCase.SendWorkedSuggestions(getUploadUrlRequest, workedSuggestions, cancellationToken), 
			_logger);
	}
	
	/// <summary>
	/// Cancel current task
	/// </summary>
	public async Task CancelCurrentTask()
	{
		// The id is read once, so the lookup and the swap below refer to the same connection.
		var connectionId = Context.ConnectionId;

		var cancellationTokenSource = ObvotoHubConnection.GetCancellationTokenSource(connectionId);
		// A null source leaves nothing to cancel, so the call returns quietly without touching the
		// stored entry.
		if (cancellationTokenSource == null)
		{
			return;
		}
		
		// CancelAsync cancels every token from this source, and awaiting it lets registered
		// callbacks finish before the swap. TryUpdate passes the cancelled source as the
		// comparison value, so if the entry was already replaced by another call, the newer source
		// is left alone.
		await cancellationTokenSource.CancelAsync().ConfigureAwait(false);
		// The runs in progress keep the cancelled source; a later run gets a fresh one, even when nothing was running.
		ObvotoHubConnection.ConnectionDictionary.TryUpdate(connectionId, new CancellationTokenSource(), cancellationTokenSource);
	}

	#region D A N C E
	/// <summary>
	/// Delete File.
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public async Task<bool> DeleteFile(string path)
	{
		// Delete runs synchronously on the hub's thread, and Task.FromResult only wraps its bool;
		// the token is not used. Methods in this region return the bare value from result.Result
		// instead of the ObvotoHubResponse wrapper used above.
		var result = await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, cancellationToken =>
		{
			return Task.FromResult(_fileSystem.Delete(path));
		}, _logger);

		// Only Result is returned, so anything else the response carries is not sent to the
		// client.
		return result.Result;
	}
	
	/// <summary>
	/// Directory get files.
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public async Task<string[]> DirectoryGetFiles(string path)
	{
		var result = await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, cancellationToken =>
		{
			return Task.FromResult(_directorySystem.GetFiles(path));
		}, _logger);

		// A null Result becomes an empty array, so the client never receives null from this
		// method.
		return result.Result ?? [];
	}
	
	/// <summary>
	/// Directory get directories.
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public async Task<string[]> DirectoryGetDirectories(string path)
	{
		var result = await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, cancellationToken =>
		{
			return Task.FromResult(_directorySystem.GetDirectories(path));
		}, _logger);

		// Follows the same null-to-empty-array rule as DirectoryGetFiles.
		return result.Result ?? [];
	}
	
	/// <summary>
	/// Delete Directory.
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public async Task<bool> DeleteDirectory(string path)
	{
		var result = await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, cancellationToken =>
		{
			// The bool from SafeDelete is what the client receives.
			return Task.FromResult(_directorySystem.SafeDelete(path));
		}, _logger);

		return result.Result;
	}
	
	/// <summary>
	/// Get File Size.
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public async Task<long> GetFileSize(string path)
	{
		var result = await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, cancellationToken =>
		{
			// The long from the file system's GetFileSize is returned as is through the wrapper.
			return Task.FromResult(_fileSystem.GetFileSize(path));
		}, _logger);

		return result.Result;
	}
	
	/// <summary>
	/// Copy File.
	/// </summary>
	/// <param name="sourceFileName"></param>
	/// <param name="destFileName"></param>
	/// <returns></returns>
	public async Task<bool> CopyFile(string sourceFileName, string destFileName)
	{
		var result = await ObvotoHubConnection.RunWithCancellationToken(Context.ConnectionId, cancellationToken =>
		{
			// Copy returns nothing, so true only means the copy did not throw.
			_fileSystem.Copy(sourceFileName, destFileName);
			return Task.FromResult(true);
		}, _logger);

		return result.Result;
	}
	
	#endregion
	
	#endregion


	public override Task OnConnectedAsync()
	{
		// Registers this connection id with ObvotoHubConnection. CancelCurrentTask and every
		// RunWithCancellationToken call look up by this same id.
		ObvotoHubConnection.AddConnection(Context.ConnectionId);
		_logger.LogInformation($"Device {Context.ConnectionId} connected!");
		return base.OnConnectedAsync();
	}


	public override Task OnDisconnectedAsync(Exception? exception)
	{
		// Removes the id when the connection ends. exception is null on a clean close and is
		// passed on to the base implementation.
		ObvotoHubConnection.RemoveConnection(Context.ConnectionId);
		_logger.LogInformation($"Device {Context.ConnectionId} disconnected!");
		return base.OnDisconnectedAsync(exception);
	}
}
