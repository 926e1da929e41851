namespace MiraDex.Core.WebSocket;

/// <summary>
/// Defines the communication contract between the server and client for reporter hub messaging, including message
/// exchange and progress tracking.
/// </summary>
/// <remarks>
/// Implementations of this interface are responsible for handling real-time message delivery and progress updates
/// between the server and client. This interface is typically used in scenarios where a central hub coordinates
/// communication between distributed reporters and observers, such as in centralized logging or monitoring systems. All
/// methods are asynchronous and intended for use within environments that support asynchronous programming patterns. Use
/// this interface to enable reliable, bidirectional message and progress updates in real-time applications.
/// </remarks>
public interface IReporterMessageHubClient
{
    /// <summary>
    /// Each call is an incoming push from the server, not a request the client makes.
    /// </summary>
    Task ReceiveMessage(string message);
    
    Task ReceiveError(string message);

    /// <summary>
    /// Carries the state of the collection step so the client can show which item is in progress.
    /// </summary>
    Task ReceiveCollectFilesReport(ProgressReport<CollectStateEnum> progressReport);
    
    /// <summary>
    /// Upload progress uses the untyped report, since uploads have no step enum.
    /// </summary>
    Task ReceiveUploadingFilesReport(ProgressReport progressReport);
}
