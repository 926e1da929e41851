namespace MiraDex.Core.Plugins.Aws;

/// <summary>
/// Provides a contract for interacting with an Amazon S3 bucket, including operations for generating upload URLs,
/// uploading files, escalating requests, and sharing feedback about analysis suggestions.
/// </summary>
/// <remarks>
/// The IS3Bucket interface defines asynchronous methods for common S3 bucket operations relevant to automated file
/// upload and analysis workflows. Implementations of this interface enable clients to request pre-signed upload URLs,
/// perform file uploads, submit escalation requests for specific analysis, and report whether suggested analysis
/// results were useful. All methods support cancellation via CancellationToken and may throw exceptions if the underlying
/// S3 service is unavailable or the provided parameters are invalid. This interface is suitable for scenarios such as
/// support ticket automation, diagnostics collection, and cloud-based analytics pipelines.
/// </remarks>
public interface IS3Bucket
{
    /// <summary>
    /// The returned response carries per-file metadata; pass each entry to UploadFile or
    /// GetUploadFilesFormDataLength for the matching file.
    /// </summary>
    Task<S3BucketGetUploadUrlResponse> GetUploadUrl(S3BucketGetUploadUrlRequest getUploadUrlRequest,
        CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Returns the byte length of the form body UploadFile would send for this file, so progress
    /// can be reported against a known total.
    /// </summary>
    Task<long> GetUploadFilesFormDataLength(string filePath, S3BucketGetUploadUrlFileMetadataResponse getUploadUrlFileMetadataResponse,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns false rather than throwing when the upload does not succeed; progress reports are
    /// optional and skipped when null.
    /// </summary>
    Task<bool> UploadFile(string filePath, S3BucketGetUploadUrlFileMetadataResponse getUploadUrlFileMetadataResponse,
        IProgress<WebSocket.ProgressReport>? progress = null, CancellationToken cancellationToken = default);
        
    /// <summary>
    /// Uses the same request type as GetUploadUrl, so the same identifying request must be reused
    /// to fetch results for that upload.
    /// </summary>
    Task<S3BucketGetAnalysisResultResponse> GetAnalysisResult(S3BucketGetUploadUrlRequest getUploadUrlRequest,
        CancellationToken cancellationToken = default);
        
    Task<S3BucketSendWorkedSuggestionsResponse> SendWorkedSuggestions(S3BucketSendWorkedSuggestionsRequest sendWorkedSuggestionsRequest,
        CancellationToken cancellationToken = default);
    
    /// <summary>
    /// The nullable result lets callers tell an escalation with no response apart from one that
    /// returned data.
    /// </summary>
    Task<S3BucketEscalateResponse?> Escalate(S3BucketGetUploadUrlRequest getUploadUrlRequest,
        CancellationToken cancellationToken = default);
}
