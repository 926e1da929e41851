/*
 * Configures the production support-reporter endpoints and pins each overridden service call to
 * POST. The constructor builds the three endpoint URLs from one base address. Each override sets
 * the async-local method override and then delegates to the base implementation, which reads that
 * override when it builds its request.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using MiraDex.Core;
using MiraDex.Core.Plugins.Aws;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.Plugins.Aws;

public class ProductionS3Bucket : S3Bucket
{
    public ProductionS3Bucket(ILogger<S3Bucket> logger) : base(logger)
    {
        var baseUrl = Constants.SupportReporterBaseUrl ?? "https://support-reporter.example";
        UploadUrl = $"{baseUrl}/api/v2/get-uploadurl";
        StatusUrl = $"{baseUrl}/api/v2/get-status";
        EscalateUrl = $"{baseUrl}/api/v2/escalate";
        logger.LogInformation("Production environment initialized.");
    }

    public override Task<S3BucketGetUploadUrlResponse> GetUploadUrl(S3BucketGetUploadUrlRequest getUploadUrlRequest,
        CancellationToken cancellationToken = new())
    {
        // This method is not async, so the value set here stays in the caller's async flow after
        // it returns, and later base calls in that flow also see POST.
        OverrideHttpMethod = HttpMethod.Post;

        return base.GetUploadUrl(getUploadUrlRequest, cancellationToken);
    }

    public override Task<S3BucketGetAnalysisResultResponse> GetAnalysisResult(S3BucketGetUploadUrlRequest getUploadUrlRequest,
        CancellationToken cancellationToken = new())
    {
        OverrideHttpMethod = HttpMethod.Post;

        return base.GetAnalysisResult(getUploadUrlRequest, cancellationToken);
    }

    public override Task<S3BucketSendWorkedSuggestionsResponse> SendWorkedSuggestions(S3BucketSendWorkedSuggestionsRequest sendWorkedSuggestionsRequest,
        CancellationToken cancellationToken = new())
    {
        OverrideHttpMethod = HttpMethod.Post;

        return base.SendWorkedSuggestions(sendWorkedSuggestionsRequest, cancellationToken);
    }

    public override Task<S3BucketEscalateResponse> Escalate(S3BucketGetUploadUrlRequest getUploadUrlRequest, CancellationToken cancellationToken = new())
    {
        OverrideHttpMethod = HttpMethod.Post;

        return base.Escalate(getUploadUrlRequest, cancellationToken);
    }
}
