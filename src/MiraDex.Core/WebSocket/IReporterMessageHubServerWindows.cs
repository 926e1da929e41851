using MiraDex.Core.UseCases;
using MiraDex.Core.UseCases.UpdateApplication;

namespace MiraDex.Core.WebSocket;

/// <summary>
/// Defines a contract for collecting diagnostic information and managing installation packages on Microsoft Windows systems.
/// </summary>
/// <remarks>
/// Use this interface to automate the retrieval of device and system logs, diagnostic data, and asynchronous operations related to installer management on Windows platforms.
/// Implementations are expected to provide methods for gathering logs, handling update and installation tasks, and aggregating results in structured <see cref="ObvotoHubResponse{T}"/> objects.
/// Inherits base hub operations from <see cref="IReporterMessageHubServerBase"/>.
/// </remarks>
public interface IReporterMessageHubServerWindows : IReporterMessageHubServerBase
{
    /// <summary>
    /// isCrashDumps chooses whether crash dumps are included with the selected items.
    /// </summary>
    Task<ObvotoHubResponse<CollectUseCaseResponse>> CollectAll(List<CollectStateEnum> listUseCaseNeedToCollect,
        bool isCrashDumps);
    
    /// <summary>
    /// Each Collect method writes into the given path and reports success as a bool.
    /// </summary>
    Task<ObvotoHubResponse<bool>> CollectDeviceLog(string path);
    
    Task<ObvotoHubResponse<bool>> CollectPerformanceLog(string path);
    
    Task<ObvotoHubResponse<bool>> CollectDirectXDiagnosis(string path);
    
    Task<ObvotoHubResponse<bool>> CollectSystemInfoLog(string path);
    
    Task<ObvotoHubResponse<bool>> CollectSystemInfoNfo(string path);
    
    Task<ObvotoHubResponse<bool>> CollectAppEventLog(string path);
    
    Task<ObvotoHubResponse<bool>> CollectSystemEventLog(string path);
    
    /// <summary>
    /// The 32-bit and 64-bit application lists are collected separately and both are needed for a
    /// full inventory.
    /// </summary>
    Task<ObvotoHubResponse<bool>> CollectApplicationsList32Bit(string path);
    
    Task<ObvotoHubResponse<bool>> CollectApplicationsList64Bit(string path);
    
    Task<ObvotoHubResponse<bool>> CollectInstalledUpdates(string path);
    
    Task<ObvotoHubResponse<bool>> CollectProcessList(string path);
    
    Task<ObvotoHubResponse<bool>> CollectUsbTree(string path);
    
    /// <summary>
    /// Separate from CollectUsbTree; each writes its own output.
    /// </summary>
    Task<ObvotoHubResponse<bool>> CollectUsbTreeView(string path);
    
    Task<ObvotoHubResponse<bool>> CollectMinidump(string path);
    
    Task<ObvotoHubResponse<bool>> CollectDeviceInstallLog(string path);
    
    Task<ObvotoHubResponse<bool>> CollectProgramDataObvoto(string path);
    
    Task<ObvotoHubResponse<bool>> CollectProgramDataXSplit(string path);
    
    /// <summary>
    /// addSoftDump chooses whether a soft dump is added alongside the app data logs.
    /// </summary>
    Task<ObvotoHubResponse<bool>> CollectAppDataObvoto(string path, bool addSoftDump);
    
    Task<ObvotoHubResponse<bool>> CollectAppDataObsStudio(string path);
    
    Task<ObvotoHubResponse<bool>> CollectAppDataSlobs(string path);
    
    Task<ObvotoHubResponse<bool>> CollectAppDataStudio(string path);
    
    Task<ObvotoHubResponse<bool>> CollectAppDataWaveLink(string path);
    
    Task<ObvotoHubResponse<bool>> CollectAppDataWaveCast(string path);
    
    /// <summary>
    /// These two use-case methods collect into the path like the Collect methods do.
    /// </summary>
    Task<ObvotoHubResponse<bool>> AppXDeploymentServerUseCase(string path);
    
    Task<ObvotoHubResponse<bool>> AppxPackagingOMUseCase(string path);
    
    /// <summary>
    /// First step of the update flow; the version it returns feeds DownloadInstaller and
    /// UnzipInstaller.
    /// </summary>
    Task<ObvotoHubResponse<GetVersionApplicationResponse>> GetUpdateInformation();
    
    /// <summary>
    /// Download, unzip and run are separate calls and must run in that order for the same version
    /// and path.
    /// </summary>
    Task<ObvotoHubResponse<bool>> DownloadInstaller(string path, string version, string downloadInstallerUrl);

    /// <summary>
    /// Uses the same path and version given to DownloadInstaller to find the downloaded file.
    /// </summary>
    Task<ObvotoHubResponse<bool>> UnzipInstaller(string path, string version);
    
    /// <summary>
    /// Takes the path of the unpacked installer, not the download folder.
    /// </summary>
    Task<ObvotoHubResponse<bool>> RunInstaller(string installerPath);
}
