using MiraDex.Core.Plugins.Aws;
using MiraDex.Core.UseCases.CreateTempDirectory;
using MiraDex.Core.UseCases.UpdateApplication;
using MiraDex.Core.UseCases.Version;

namespace MiraDex.Core.WebSocket;

/// <summary>
/// Defines the base contract for a reporter message hub server, providing operations for file management, path resolution,
/// directory and file manipulation, cloud analysis integration, and version checking.
/// </summary>
/// <remarks>
/// Implementations of this interface are expected to provide asynchronous methods for interacting with the underlying file system,
/// invoking remote use cases such as analysis and escalation, and retrieving diagnostic or version information.
/// All methods return <see cref="ObvotoHubResponse{T}"/> objects to standardize error handling and result reporting across clients.
/// </remarks>
public interface IReporterMessageHubServerBase
{
    /// <summary>
    /// Returns the resolved path inside the wrapper, so callers check its status before using the
    /// value.
    /// </summary>
    Task<ObvotoHubResponse<string>> ResolvePath(string path);
    
    /// <summary>
    /// The created directory is owned by the caller, who should delete it when no longer needed.
    /// </summary>
    Task<ObvotoHubResponse<CreateTempDirectoryUseCaseResponse>> CreateTempDirectory();
    
    Task<ObvotoHubResponse<bool>> SentryUseCase(string path);
    
    Task<ObvotoHubResponse<bool>> ZipDirectory(string sourceDirectoryName, string destinationArchiveFileName);
    
    Task<ObvotoHubResponse<CollectVersionResponse>> GetVersions();
    
    Task<ObvotoHubResponse<S3BucketGetUploadUrlResponse>> GetUploadUrl(S3BucketGetUploadUrlRequest getUploadUrlRequest);
    
    /// <summary>
    /// An empty attachmentsFilePath uploads only the zip file.
    /// </summary>
    Task<ObvotoHubResponse<bool>> UploadFilesToAnalyzer(string zipFilePath,
        S3BucketGetUploadUrlResponse getUploadUrlResponse, string attachmentsFilePath = "");
    
    /// <summary>
    /// Pass the same request used for GetUploadUrl so the suggestions match that upload.
    /// </summary>
    Task<ObvotoHubResponse<S3BucketGetAnalysisResultResponse>> GetAnalysisSuggestion(
        S3BucketGetUploadUrlRequest getUploadUrlRequest);
    
    Task<ObvotoHubResponse<S3BucketEscalateResultResponse>> Escalate(S3BucketGetUploadUrlRequest getUploadUrlRequest);
    
    Task<ObvotoHubResponse<S3BucketSendWorkedSuggestionsResponse>> SendWorkedSuggestions(
        S3BucketGetUploadUrlRequest getUploadUrlRequest, List<string> workedSuggestions);
    
    /// <summary>
    /// Copies the attachment from source to destination as part of the upload workflow.
    /// </summary>
    Task<ObvotoHubResponse<bool>> UploadAttachmentFile(string sourceFileName, string destinationFileName);
    
    /// <summary>
    /// Returns no wrapper; cancellation of the running task is shown through that task's own
    /// status.
    /// </summary>
    Task CancelCurrentTask();
    
    /// <summary>
    /// These file helpers return raw values rather than a wrapper, so failures are not reported
    /// through the response status.
    /// </summary>
    Task<string[]> DirectoryGetFiles(string path);
    
    Task<string[]> DirectoryGetDirectories(string path);
    
    /// <summary>
    /// Returns false when the directory cannot be deleted.
    /// </summary>
    Task<bool> DeleteDirectory(string path);
    
    Task<bool> DeleteFile(string path);
    
    /// <summary>
    /// Size in bytes.
    /// </summary>
    Task<long> GetFileSize(string path);

    Task<bool> CopyFile(string sourceFileName, string destinationFileName);
}
