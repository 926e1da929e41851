/*
 * Builds the dependency injection container for the background service by choosing one of two
 * registration sets based on the platform: a Mac Catalyst set and a Windows set. Each set binds
 * low-level plugins (files, directories, processes, logging, zip, plist, device id, S3) to their
 * interfaces, then registers the collection, upload and update use cases that consume them. Nearly
 * every service is scoped, so each host scope gets one instance per interface. The S3 endpoint is
 * fixed by a constant at registration time.
 */
using MiraDex.Core;
using MiraDex.Core.Plugins.Aws;
using MiraDex.Core.Plugins.DeviceId;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.Plugins.Plist;
using MiraDex.Core.Plugins.Zip;
using MiraDex.Core.UseCases.CreateTempDirectory;
using MiraDex.Core.UseCases.S3Bucket;
using MiraDex.Core.UseCases.StreamDeck;
using MiraDex.Core.UseCases.UpdateApplication;
using MiraDex.Core.UseCases.UploadAttachmentFile;
using MiraDex.Core.UseCases.Version;
using MiraDex.Core.UseCases.ZipDirectory;
using MiraDex.Plugins.Aws;
using MiraDex.Plugins.Collector.MacCatalyst;
using MiraDex.Plugins.Collector.MacCatalyst.Native.FileManager;
using MiraDex.Plugins.Collector.Windows;
using MiraDex.Plugins.DeviceId;
using MiraDex.Plugins.Logger;
using MiraDex.Plugins.Plist;
using MiraDex.Plugins.Zip;
using MiraDex.UseCases.MacCatalyst.Plugins.FileManager;
using MiraDex.UseCases.MacCatalyst.Plugins.NativeApiBinding;
using MiraDex.UseCases.MacCatalyst.Plugins.SpawnProcess;
using MiraDex.UseCases.MacCatalyst.UseCases;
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
using MiraDex.UseCases.MacCatalyst.UseCases.SetPermission;
using MiraDex.UseCases.MacCatalyst.UseCases.Sentry;
using MiraDex.UseCases.MacCatalyst.UseCases.SparkleUpdateLog;
using MiraDex.UseCases.MacCatalyst.UseCases.StreamDeck;
using MiraDex.UseCases.MacCatalyst.UseCases.StudioLog;
using MiraDex.UseCases.MacCatalyst.UseCases.SystemLog;
using MiraDex.UseCases.MacCatalyst.UseCases.ThunderboltDockUtility;
using MiraDex.UseCases.MacCatalyst.UseCases.UpdateApplication;
using MiraDex.UseCases.MacCatalyst.UseCases.VideoCapture;
using MiraDex.UseCases.MacCatalyst.UseCases.WaveLink;
using MiraDex.UseCases.Windows.PluginInterfaces;
using MiraDex.UseCases.Windows.UseCases;
using MiraDex.UseCases.Windows.UseCases.AppData;
using MiraDex.UseCases.Windows.UseCases.Device;
using MiraDex.UseCases.Windows.UseCases.DeviceInstall;
using MiraDex.UseCases.Windows.UseCases.DirectXDiagnosis;
using MiraDex.UseCases.Windows.UseCases.EventLog;
using MiraDex.UseCases.Windows.UseCases.InstallationLogs;
using MiraDex.UseCases.Windows.UseCases.InstalledApplications;
using MiraDex.UseCases.Windows.UseCases.InstalledUpdates;
using MiraDex.UseCases.Windows.UseCases.Minidump;
using MiraDex.UseCases.Windows.UseCases.Performance;
using MiraDex.UseCases.Windows.UseCases.ProgramData;
using MiraDex.UseCases.Windows.UseCases.Process;
using MiraDex.UseCases.Windows.UseCases.Sentry;
using MiraDex.UseCases.Windows.UseCases.SummaryLogs;
using MiraDex.UseCases.Windows.UseCases.SystemInfo;
using MiraDex.UseCases.Windows.UseCases.USBTree;
using Microsoft.Extensions.DependencyInjection;
using CheckUpdateUseCase = MiraDex.UseCases.MacCatalyst.UseCases.UpdateApplication.CheckUpdateUseCase;
using CrashReporterUseCase = MiraDex.UseCases.MacCatalyst.UseCases.CrashLogs.CrashReporterUseCase;

#pragma warning disable CA1506

namespace MiraDex.BackgroundService;

/// <summary>
/// Extension methods on IServiceCollection; each method returns the same collection it received so
/// calls can be chained from host setup.
/// </summary>
public static class DependencyInjection
{
	/// <summary>
	/// Any platform that is not Windows falls through to the Mac set. Only one set should be
	/// applied: with AddScoped, a later registration of the same interface wins when a single
	/// service is resolved, so calling both methods would silently mix platforms for shared
	/// interfaces like IFileSystem.
	/// </summary>
	public static IServiceCollection RegisterServices(this IServiceCollection services)
	{
		return Constants.IsWindows
			? RegisterServicesWindows(services)
			: RegisterServicesMac(services);
	}

	public static IServiceCollection RegisterServicesMac(this IServiceCollection services)
	{
		// Registration order does not matter for dependencies, because the container resolves
		// constructor parameters lazily at resolution time; order matters only when the same
		// interface is registered twice.
		services.AddScoped<INativeApiBinding, NativeApiBinding>();
		services.AddScoped<IFileManager, FileManager>();
		// The property's static type is TimeProvider, so the instance is registered under
		// TimeProvider and shared by every consumer. Because the container did not create it, the
		// container will not dispose it.
		services.AddSingleton(TimeProvider.System);
		// Implementations are namespace-qualified because the Windows collector defines types with
		// the same names and both namespaces are imported.
		services.AddScoped<IDirectorySystem, Plugins.Collector.MacCatalyst.DirectorySystem>();
		services.AddScoped<IFileSystem, Plugins.Collector.MacCatalyst.FileSystem>();
		// Both the Mac and Windows ISpawnProcess interfaces are imported, so each side must be
		// fully qualified or the line is ambiguous.
		services.AddScoped<UseCases.MacCatalyst.Plugins.SpawnProcess.ISpawnProcess, Plugins.Collector.MacCatalyst.SpawnProcess>();
		
		// Open generic registrations serve every closed type, so ILogger<Foo> resolves to
		// MacMiraDexLogger<Foo> without registering each T.
		services.AddScoped(typeof(IConsoleLogger<>), typeof(ConsoleLogger<>));
		services.AddScoped(typeof(IReporterSentryLogger<>), typeof(ReporterSentryLogger<>));
		// The Core logger interface is fully qualified so it binds the MiraDex ILogger<T> and not
		// another ILogger type in scope.
		services.AddScoped(typeof(MiraDex.Core.Plugins.Logger.ILogger<>), typeof(MacMiraDexLogger<>));
		
		services.AddScoped<IZip, Zip>();
		services.AddScoped<IPlist, Plist>();
		services.AddScoped<IDeviceId, Plugins.DeviceId.DeviceId>();
		// The endpoint is chosen once, when the container is built. Both branches bind the same
		// interface, so exactly one IS3Bucket exists, and switching endpoints needs a rebuilt
		// container.
		if (Constants.IsUsingStagingEndpoint)
		{
			services.AddScoped<IS3Bucket, StagingS3Bucket>();
		}
		else
		{
			services.AddScoped<IS3Bucket, ProductionS3Bucket>();
		}
		
		// Qualified with the Mac namespace because the Windows use cases define a
		// CreateTempDirectoryUseCase with the same name.
		services.AddScoped<ICreateTempDirectoryUseCase, UseCases.MacCatalyst.UseCases.CreateDirectory.CreateTempDirectoryUseCase>();
		// Resolves through the alias at the top of the file, which pins the name to the Mac
		// crash-logs type.
		services.AddScoped<ICrashReporterUseCase, CrashReporterUseCase>();
		services.AddScoped<IUserCrashReporterUseCase, UserCrashReporterUseCase>();
		services.AddScoped<IDiagnosticReportsUseCase, DiagnosticReportsUseCase>();
		services.AddScoped<IUserDiagnosticReportsUseCase, UserDiagnosticReportsUseCase>();
		services.AddScoped<IDiagnosticReportsRetiredUseCase, DiagnosticReportsRetiredUseCase>();
		services.AddScoped<ISparkleUpdateLogUseCase, SparkleUpdateLogUseCase>();
		services.AddScoped<IAppleSystemProfilerUseCase, AppleSystemProfilerUseCase>();
		services.AddScoped<IAppleSystemProfilerLogsUseCase, AppleSystemProfilerLogsUseCase>();
		services.AddScoped<IAppleSystemProfilerFullUseCase, AppleSystemProfilerFullUseCase>();
		services.AddScoped<IIoregUseCase, IoregUseCase>();
		services.AddScoped<IQuickTimeComponentsUseCase, QuickTimeComponentsUseCase>();
		services.AddScoped<IUserQuickTimeComponentsUseCase, UserQuickTimeComponentsUseCase>();
		services.AddScoped<ISystemLogUseCase, SystemLogUseCase>();
		services.AddScoped<IThunderboltDockUtilityPreferencesUseCase, ThunderboltDockUtilityPreferencesUseCase>();
		services.AddScoped<IGameCaptureHdPreferencesUseCase, GameCaptureHdPreferencesUseCase>();
		services.AddScoped<IGameCaptureHdLibraryStructureUseCase, GameCaptureHdLibraryStructureUseCase>();
		services.AddScoped<IGameCaptureHdLibraryPermissionsUseCase, GameCaptureHdLibraryPermissionsUseCase>();
		services.AddScoped<IVideoCapturePreferencesUseCase, VideoCapturePreferencesUseCase>();
		services.AddScoped<IStreamDeckPreferencesUseCase, StreamDeckPreferencesUseCase>();
		// Windows AppData also has a StreamDeckPluginLogsUseCase, and both namespaces are
		// imported, so the Mac one is named in full.
		services.AddScoped<IStreamDeckPluginLogsUseCase, UseCases.MacCatalyst.UseCases.StreamDeck.StreamDeckPluginLogsUseCase>();
		services.AddScoped<IWaveLinkPreferencesUseCase, WaveLinkPreferencesUseCase>();
		services.AddScoped<IWaveLinkSettingsUseCase, WaveLinkSettingsUseCase>();
		services.AddScoped<IControlCenterPreferencesUseCase, ControlCenterPreferencesUseCase>();
		services.AddScoped<IObsLinkApplicationSupportUseCase, ObsLinkApplicationSupportUseCase>();
		services.AddScoped<ICameraHubPreferencesUseCase, CameraHubPreferencesUseCase>();
		services.AddScoped<ICameraHubSettingsUseCase, CameraHubSettingsUseCase>();
		services.AddScoped<ICameraHubAppSettingsUseCase, CameraHubAppSettingsUseCase>();
		services.AddScoped<IScreenLinkLogsUseCase, ScreenLinkLogsUseCase>();
		services.AddScoped<IEpocCamLogsUseCase, EpocCamLogsUseCase>();
		services.AddScoped<ILaunchServicesUseCase, LaunchServicesUseCase>();
		services.AddScoped<ILaunchItemsUseCase, LaunchItemsUseCase>();
		// Sentry use cases exist for both platforms under the same interface name, so both the
		// interface and the class are qualified.
		services.AddScoped<UseCases.MacCatalyst.UseCases.Sentry.ISentryUseCase, UseCases.MacCatalyst.UseCases.Sentry.SentryUseCase>();
		services.AddScoped<ISetPermissionUseCase, SetPermissionUseCase>();
		services.AddScoped<IZipDirectoryUseCase, ZipDirectoryUseCase>();
		services.AddScoped<IS3BucketUseCase, S3BucketUseCase>();
		services.AddScoped<IUploadAttachmentFileUseCase, UploadAttachmentFileUseCase>();
		
		// Each platform has its own ICollectUseCase. Consumers must depend on the Mac interface
		// type here, or resolution fails.
		services.AddScoped<UseCases.MacCatalyst.UseCases.ICollectUseCase, UseCases.MacCatalyst.UseCases.CollectUseCase>();
		// The only singleton use case in the Mac set. Its dependencies must themselves be
		// singleton or transient; with scope validation enabled, the container throws if a
		// singleton captures a scoped service.
		services.AddSingleton<ICollectVersionUseCase, UseCases.MacCatalyst.UseCases.Version.CollectVersionUseCase>();
		services.AddScoped<IObvotoLogsUseCase, ObvotoLogsUseCase>();
		services.AddScoped<IStudioLogUseCase, StudioLogUseCase>();
		services.AddScoped<IWaveLink3UseCase, WaveLink3UseCase>();
		services.AddScoped<IWaveLink3ConfigUseCase, WaveLink3ConfigUseCase>();
		
		// The Mac update path has four parts: download, unzip, run and check. The unzip step has
		// no Windows counterpart.
		services.AddScoped<IDownloadInstallerUseCase, DownloadInstallerUseCase>();
		services.AddScoped<IUnzipInstallerUseCase, UnzipInstallerUseCase>();
		services.AddScoped<IRunInstallerUseCase, RunInstallerUseCase>();
		// The CheckUpdateUseCase alias at the top binds this to the Mac implementation.
		services.AddScoped<ICheckUpdateUseCase, CheckUpdateUseCase>();
		
		return services;
	}

	/// <summary>
	/// The Windows set adds OS-specific plugins (registry, event log, performance counters, package
	/// info) and omits the Mac native binding and file manager.
	/// </summary>
	public static IServiceCollection RegisterServicesWindows(this IServiceCollection services)
	{
		// The same shared TimeProvider registration as on Mac.
		services.AddSingleton(TimeProvider.System);
		services.AddScoped<ICreateTempDirectoryUseCase, UseCases.Windows.UseCases.CreateDirectory.CreateTempDirectoryUseCase>();
		// Qualified with the Core namespace so the shared zip use case is chosen explicitly.
		services.AddScoped<IZipDirectoryUseCase, Core.UseCases.ZipDirectory.ZipDirectoryUseCase>();
		
		services.AddScoped<IDeviceLogUseCase, DeviceLogUseCase>();
		services.AddScoped<IDirectXDiagnosisInfoUseCase, DirectXDiagnosisInfoUseCase>();
		services.AddScoped<ISystemInfoLogUseCase, SystemInfoLogUseCase>();
		services.AddScoped<IPerformanceLogUseCase, PerformanceLogUseCase>();
		services.AddScoped<ISystemInfoUseCase, SystemInfoUseCase>();
		services.AddScoped<IAppEventLogUseCase, AppEventLogUseCase>();
		services.AddScoped<ISystemEventLogUseCase, SystemEventLogUseCase>();
		services.AddScoped<IProcessListUseCase, ProcessListUseCase>();
		services.AddScoped<IInstalledApplicationsListUseCase, InstalledApplicationsListUseCase>();
		services.AddScoped<IInstalledApplicationsList64BitUseCase, InstalledApplicationsList64BitUseCase>();
		services.AddScoped<IInstalledUpdatesUseCase, InstalledUpdatesUseCase>();
		services.AddScoped<IUsbTreeUseCase, UsbTreeUseCase>();
		services.AddScoped<IUsbTreeViewUseCase, UsbTreeViewUseCase>();
		services.AddScoped<IMinidumpUseCase, MinidumpUseCase>();
		services.AddScoped<IDeviceInstallLogUseCase, DeviceInstallLogUseCase>();
		// The Windows AppData implementation of the same interface that the Mac set binds to its
		// own class.
		services.AddScoped<IStreamDeckPluginLogsUseCase, UseCases.Windows.UseCases.AppData.StreamDeckPluginLogsUseCase>();
		services.AddScoped<IAppXDeploymentServerUseCase, AppXDeploymentServerUseCase>();
		services.AddScoped<IAppxPackagingOMUseCase, AppxPackagingOMUseCase>();
		services.AddScoped<IMsiInstallLogUseCase, MsiInstallLogUseCase>();
		services.AddScoped<ISetupInstallLogUseCase, SetupInstallLogUseCase>();
		services.AddScoped<IInnoSetupLogUseCase, InnoSetupLogUseCase>();
		// Qualified for the same reason as the Mac Sentry line: both Sentry namespaces are
		// imported.
		services.AddScoped<UseCases.Windows.UseCases.Sentry.ISentryUseCase, UseCases.Windows.UseCases.Sentry.SentryUseCase>();
		services.AddScoped<IProgramDataObvotoUseCase, ProgramDataObvotoUseCase>();
		services.AddScoped<IProgramDataXSplitUseCase, ProgramDataXSplitUseCase>();
		services.AddScoped<IObvotoUseCase, ObvotoUseCase>();
		services.AddScoped<IObsStudioUseCase, ObsStudioUseCase>();
		services.AddScoped<IStreamLabsObsUseCase, StreamLabsObsUseCase>();
		services.AddScoped<IStudioUseCase, StudioUseCase>();
		services.AddScoped<IWaveCastUseCase, WaveCastUseCase>();
		services.AddScoped<IWaveLinkUseCase, WaveLinkUseCase>();
		services.AddScoped<IStudioSummaryLogsUseCase, StudioSummaryLogsUseCase>();
		services.AddScoped<IWaveLink3SummaryLogsUseCase, WaveLink3SummaryLogsUseCase>();
		services.AddScoped<IWaveCastSummaryLogsUseCase, WaveCastSummaryLogsUseCase>();
		
		// Binds the Windows ISpawnProcess, a different interface from the Mac one despite the same
		// name. Use cases must request the Windows type.
		services.AddScoped<UseCases.Windows.PluginInterfaces.ISpawnProcess, Plugins.Collector.Windows.SpawnProcess>();
		services.AddScoped<IDirectorySystem, Plugins.Collector.Windows.DirectorySystem>();
		services.AddScoped<IFileSystem, Plugins.Collector.Windows.FileSystem>();
		services.AddScoped<IStreamWriterPlugin, StreamWriterPlugin>();
		services.AddScoped<IDeviceId, Plugins.DeviceId.DeviceId>();
		
		// Windows-only logger registered alongside the open generic loggers; the Mac set has no
		// equivalent.
		services.AddScoped<IReporterSupportInfoLogger, ReporterSupportInfoLogger>();
		services.AddScoped(typeof(IConsoleLogger<>), typeof(ConsoleLogger<>));
		services.AddScoped(typeof(IReporterSentryLogger<>), typeof(ReporterSentryLogger<>));
		// The same open-generic pattern as on Mac, but ILogger<T> resolves to the Windows logger.
		services.AddScoped(typeof(MiraDex.Core.Plugins.Logger.ILogger<>), typeof(WindowsMiraDexLogger<>));
		
		services.AddScoped<IZip, Zip>();
		services.AddScoped<IProcessSystem, ProcessSystem>();
		services.AddScoped<IRegistrySystem, RegistrySystem>();
		services.AddScoped<ISystemInformation, SystemInformation>();
		services.AddScoped<IEventLog, EventLog>();
		services.AddScoped<IPerformanceCounter, PerformanceCounterPlugin>();
		// Plist support is registered on Windows as well, so any use case that depends on IPlist
		// still resolves here.
		services.AddScoped<IPlist, Plist>();
		services.AddScoped<IPackageInfoManager, PackageInfoManager>();
		// Same one-time endpoint choice as in the Mac set; exactly one IS3Bucket is registered.
		if (Constants.IsUsingStagingEndpoint)
		{
			services.AddScoped<IS3Bucket, StagingS3Bucket>();
		}
		else
		{
			services.AddScoped<IS3Bucket, ProductionS3Bucket>();
		}

		services.AddScoped<IS3BucketUseCase, S3BucketUseCase>();
		// Version reporting is scoped on Windows, unlike the Mac singleton, so a new instance is
		// built per scope.
		services.AddScoped<UseCases.Windows.UseCases.Version.IVersionUseCase, UseCases.Windows.UseCases.Version.VersionUseCase>();
		services.AddScoped<IUploadAttachmentFileUseCase, UploadAttachmentFileUseCase>();
		
		// The Windows collector. It resolves only if its dependencies are among the Windows
		// registrations above.
		services.AddScoped<UseCases.Windows.UseCases.ICollectUseCase, UseCases.Windows.UseCases.CollectUseCase>();
		// The Windows update path has no unzip step; the installer is downloaded and then run
		// directly.
		services.AddScoped<UseCases.Windows.UseCases.UpdateApplication.IDownloadInstallerUseCase, UseCases.Windows.UseCases.UpdateApplication.DownloadInstallerUseCase>();
		services.AddScoped<UseCases.Windows.UseCases.UpdateApplication.IRunInstallerUseCase, UseCases.Windows.UseCases.UpdateApplication.RunInstallerUseCase>();
		
		// Fully qualified because the CheckUpdateUseCase alias at the top points to the Mac class.
		services.AddScoped<ICheckUpdateUseCase, UseCases.Windows.UseCases.UpdateApplication.CheckUpdateUseCase>();
		
		// Returns the same collection so host setup can keep chaining calls.
		return services;
	}
}
