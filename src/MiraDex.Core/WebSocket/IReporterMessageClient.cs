namespace MiraDex.Core.WebSocket;

/// <summary>
/// Defines a contract for a client component responsible for receiving progress reports during file collection and
/// uploading operations.
/// </summary>
/// <remarks>
/// Implementations of this interface provide mechanisms for monitoring and communicating the progress of long-running file operations,
/// such as collecting files from a source or uploading files to a remote destination. Consumers can subscribe to progress and status
/// update events to display real-time feedback to users or automated systems. The client manages the underlying hub connections required
/// for these operations, ensuring that progress notifications are delivered efficiently and reliably.
/// </remarks>
public interface IReporterMessageClient
{
    /// <summary>
    /// Raised for each collection step report, typed by the step currently being collected.
    /// </summary>
    event EventHandler<ProgressReport<CollectStateEnum>>? ReceiveCollectFilesReportEvent;
    
    event EventHandler<ProgressReport>? ReceiveUploadingFilesReportEvent;
    
    /// <summary>
    /// Null until the client connects for that platform; only the server for the running OS is
    /// expected to be set.
    /// </summary>
    IReporterMessageHubServerMac? HubServerMac { get; }
    
    IReporterMessageHubServerWindows? HubServerWindows { get; }
    
    bool Initialized { get; }
    
    /// <summary>
    /// Check Initialized first, or call this; returns false when the hub connection cannot be made.
    /// </summary>
    Task<bool> Initialize();
}
