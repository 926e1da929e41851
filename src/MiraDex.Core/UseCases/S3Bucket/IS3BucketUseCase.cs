using MiraDex.Core.Plugins.Aws;
using MiraDex.Core.WebSocket;

namespace MiraDex.Core.UseCases.S3Bucket;

/// <summary>
/// Defines operations for interacting with an S3 bucket, including requesting upload URLs, uploading files, and
/// retrieving analysis results.
/// </summary>
/// <remarks>
/// Use this interface to manage file uploads and analysis workflows involving an S3 bucket. Implementations are
/// expected to coordinate the process of obtaining pre-signed upload URLs, handling file and attachment uploads, and
/// accessing analysis results stored in the bucket. All methods are asynchronous and support cancellation through
/// CancellationToken parameters. Progress reporting for uploads is supported via the IProgress{T} parameter where
/// available. This interface is suitable for scenarios such as support ticket automation, diagnostics collection, and
/// cloud-based file analysis pipelines.
/// </remarks>
public interface IS3BucketUseCase
{
    Task<S3BucketGetUploadUrlResponse> GetUploadUrl(S3BucketGetUploadUrlRequest getUploadUrlRequest,
        CancellationToken cancellationToken = default);
        
    /// <summary>
    /// An empty attachmentsFilePath means there are no attachments to upload with the support info
    /// file.
    /// </summary>
    Task<bool> UploadFiles(string supportInfoFilePath, S3BucketGetUploadUrlResponse getUploadUrlResponse, 
        string attachmentsFilePath = "", IProgress<ProgressReport>? progress = null,
        CancellationToken cancellationToken = default);
        
    /// <summary>
    /// Pass the same request used for GetUploadUrl so results match that upload.
    /// </summary>
    Task<S3BucketGetAnalysisResultResponse>  GetAnalysisResult(S3BucketGetUploadUrlRequest getUploadUrlRequest,
        CancellationToken cancellationToken = default);
        
    /// <summary>
    /// Returns a different result type than IS3Bucket.Escalate; null means no escalation result is
    /// available.
    /// </summary>
    Task<S3BucketEscalateResultResponse?> Escalate(S3BucketGetUploadUrlRequest getUploadUrlRequest,
        CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Takes the upload request plus the suggestion list and builds the lower-level send request
    /// from them.
    /// </summary>
    Task<S3BucketSendWorkedSuggestionsResponse> SendWorkedSuggestions(S3BucketGetUploadUrlRequest getUploadUrlRequest,
        List<string> workedSuggestions, CancellationToken cancellationToken = default);
}
