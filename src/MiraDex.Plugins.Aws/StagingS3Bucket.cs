/*
 * Configures the base S3Bucket client for a staging environment and makes four of its request
 * methods use HTTP GET. The constructor builds the upload, status and escalation endpoint URLs
 * from one base URL, with a fixed staging host as the fallback. Each override sets the shared
 * OverrideHttpMethod property to GET and then hands its arguments to the matching base method,
 * returning that method's task unchanged.
 */
using System.Net.Http;
using System.Net.Http.Json;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core;
using MiraDex.Core.Plugins.Aws;

namespace MiraDex.Plugins.Aws;

public class StagingS3Bucket : S3Bucket
{
    public StagingS3Bucket(ILogger<S3Bucket> logger) : base(logger)
    {
        // The fixed host is used only when the configured base URL is null.
        var baseUrl = Constants.SupportReporterBaseUrl ?? "https://diagnostics-staging.example";
        UploadUrl = $"{baseUrl}/api/v2/get-uploadurl";
        StatusUrl = $"{baseUrl}/api/v2/get-status";
        EscalateUrl = $"{baseUrl}/api/v2/escalate";
        logger.LogInformation("Staging environment initialized.");
    }

    public override Task<S3BucketGetUploadUrlResponse> GetUploadUrl(S3BucketGetUploadUrlRequest getUploadUrlRequest, CancellationToken cancellationToken = default)
    {
        // GET is assigned before the base call, so it is in place when the request is made.
        OverrideHttpMethod = HttpMethod.Get;
        return base.GetUploadUrl(getUploadUrlRequest, cancellationToken);
    }

    public override Task<S3BucketGetAnalysisResultResponse> GetAnalysisResult(S3BucketGetUploadUrlRequest getUploadUrlRequest, CancellationToken cancellationToken = default)
    {
        OverrideHttpMethod = HttpMethod.Get;
        return base.GetAnalysisResult(getUploadUrlRequest, cancellationToken);
    }

    public override Task<S3BucketSendWorkedSuggestionsResponse> SendWorkedSuggestions(S3BucketSendWorkedSuggestionsRequest sendWorkedSuggestionsRequest, CancellationToken cancellationToken = default)
    {
        OverrideHttpMethod = HttpMethod.Get;
        return base.SendWorkedSuggestions(sendWorkedSuggestionsRequest, cancellationToken);
    }

    public override Task<S3BucketEscalateResponse> Escalate(S3BucketGetUploadUrlRequest getUploadUrlRequest, CancellationToken cancellationToken = default)
    {
        OverrideHttpMethod = HttpMethod.Get;
        return base.Escalate(getUploadUrlRequest, cancellationToken);
    }
}
