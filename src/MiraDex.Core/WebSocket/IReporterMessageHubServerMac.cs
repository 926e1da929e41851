using MiraDex.Core.UseCases;
using MiraDex.Core.UseCases.UpdateApplication;

namespace MiraDex.Core.WebSocket;

/// <summary>
/// Defines a contract for interacting with the Mac desktop message hub server, providing methods for collecting system and Obvoto application logs, managing permissions, and handling application updates.
/// </summary>
/// <remarks>
/// Implementations of this interface enable collection of diagnostic and log files from various sources on Mac systems, support update workflows, and manage directory and file permissions as needed.
/// All methods return a generic <see cref="ObvotoHubResponse{T}"/> object to standardize error handling and result reporting.
/// This interface is intended for use by clients that need to automate log collection, update, or permission management on Mac.
/// Inherits base hub operations from <see cref="IReporterMessageHubServerBase"/>.
/// </remarks>
public interface IReporterMessageHubServerMac : IReporterMessageHubServerBase
{
    /// <summary>
    /// Called on a collection directory before writing into it on Mac.
    /// </summary>
    Task<ObvotoHubResponse<bool>> SetPermission(string directoryPath);
    
    /// <summary>
    /// Only the states in the list are collected; the order of the list is passed through
    /// unchanged.
    /// </summary>
    Task<ObvotoHubResponse<CollectUseCaseResponse>> CollectAll(List<CollectStateEnum> listUseCaseNeedToCollect);
    
    Task<ObvotoHubResponse<bool>> CollectCrashLogs(string directoryPath);
    
    /// <summary>
    /// Each Collect method writes its output into the given directory and reports success as a
    /// bool.
    /// </summary>
    Task<ObvotoHubResponse<bool>> CollectSparkUpdateLog(string directoryPath);
    
    Task<ObvotoHubResponse<bool>> CollectAppleSystemProfiler(string directoryPath);
    
    /// <summary>
    /// The full variant collects more than CollectAppleSystemProfiler from the same source.
    /// </summary>
    Task<ObvotoHubResponse<bool>> CollectAppleSystemProfilerFull(string directoryPath);
    
    Task<ObvotoHubResponse<bool>> CollectIoreg(string directoryPath);
    
    Task<ObvotoHubResponse<bool>> CollectQuickTimeComponents(string directoryPath);
    
    Task<ObvotoHubResponse<bool>> CollectSystemLog(string directoryPath);
    
    Task<ObvotoHubResponse<bool>> CollectThunderboltDockUtility(string directoryPath);
    
    Task<ObvotoHubResponse<bool>> CollectGameCaptureHd(string directoryPath);
    
    Task<ObvotoHubResponse<bool>> CollectVideoCapture(string directoryPath);
    
    Task<ObvotoHubResponse<bool>> CollectStreamDeck(string directoryPath);
    
    Task<ObvotoHubResponse<bool>> CollectWaveLink(string directoryPath);
    
    Task<ObvotoHubResponse<bool>> CollectControlCenter(string directoryPath);
    
    Task<ObvotoHubResponse<bool>> CollectObsLink(string directoryPath);

    Task<ObvotoHubResponse<bool>> CollectCameraHub(string directoryPath);

    Task<ObvotoHubResponse<bool>> CollectScreenLink(string directoryPath);

    Task<ObvotoHubResponse<bool>> CollectEpocCam(string directoryPath);
    
    Task<ObvotoHubResponse<bool>> CollectLaunchTask(string directoryPath);
    
    Task<ObvotoHubResponse<bool>> CollectObvotoLogs(string directoryPath);
    
    Task<ObvotoHubResponse<bool>> CollectStudioLogs(string directoryPath);
    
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

    /// <summary>
    /// Separate from CollectWaveLink, which collects the other Wave Link variant.
    /// </summary>
    Task<ObvotoHubResponse<bool>> CollectWaveLink3(string directoryPath);
}
