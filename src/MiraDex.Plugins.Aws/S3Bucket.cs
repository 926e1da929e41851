/*
 * Talks to the support-reporter HTTP service and to a form-based file upload endpoint. It requests
 * upload metadata, measures and posts a multipart upload, polls for an analysis result, and sends
 * suggestions and escalations. Derived classes supply the endpoint URLs through init properties
 * and can change the HTTP method through an async-local override that the JSON calls read. Each
 * call wraps its HTTP work in a Polly timeout; only the analysis-result poll adds a retry. The two
 * upload methods build the same multipart body, so the measured length matches what is sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

using MiraDex.Core;
using MiraDex.Core.Extensions;
using MiraDex.Core.Plugins.Aws;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.WebSocket;

using Polly;
using Polly.Timeout;
using Polly.Wrap;

namespace MiraDex.Plugins.Aws;

public abstract class S3Bucket : IS3Bucket
{
    /// <summary>
    /// Being static AsyncLocal, the override is shared by all instances but scoped to the async
    /// flow that set it, so concurrent calls on separate flows do not see each other's method.
    /// </summary>
    private static readonly AsyncLocal<HttpMethod?> LocalOverrideHttpMethod = new();
    private static readonly AsyncLocal<Dictionary<string, string>?> LocalOverrideHttpRequestHeader = new();

    private readonly ILogger<S3Bucket> _logger;
    /// <summary>
    /// Overall limit for the upload-URL, suggestions and escalation calls, enforced by cancelling
    /// the token Polly passes to SendAsync.
    /// </summary>
    private readonly TimeSpan _defaultTimeout = TimeSpan.FromMinutes(1);
    /// <summary>
    /// Limit for the whole polling sequence in GetAnalysisResult, covering every attempt and every
    /// wait between attempts.
    /// </summary>
    private readonly TimeSpan _getAnalysisResultTimeout = TimeSpan.FromMinutes(3);
    /// <summary>
    /// InfiniteTimeSpan turns off HttpClient's own per-request timeout, which defaults to 100
    /// seconds, so only the Polly timeout and the cancellation token limit the request.
    /// </summary>
    private readonly TimeSpan _httpClientTimeout = Timeout.InfiniteTimeSpan;
    /// <summary>
    /// Gives the upload no Polly time limit, so only the caller's cancellation token can stop a
    /// long upload.
    /// </summary>
    private readonly TimeSpan _uploadFileTimeout = Timeout.InfiniteTimeSpan;
    /// <summary>
    /// Fixed delay between failed analysis-result attempts.
    /// </summary>
    private readonly TimeSpan _waitAndRetryTime = TimeSpan.FromSeconds(5);


    /// <summary>
    /// These URLs default to empty, and new Uri throws UriFormatException on an empty string, so a
    /// derived class must set every URL that the methods it uses will read.
    /// </summary>
    public string UploadUrl { get; init; } = string.Empty;
    public string StatusUrl { get; init; } = string.Empty;
    public string EscalateUrl { get; init; } = string.Empty;

    protected S3Bucket(ILogger<S3Bucket> logger)
    {
        _logger = logger;
    }


    /// <summary>
    /// GetUploadUrl, GetAnalysisResult, SendWorkedSuggestions and Escalate read this value and fall
    /// back to POST when it is null. UploadFile ignores it.
    /// </summary>
    protected HttpMethod? OverrideHttpMethod
    {
        get => LocalOverrideHttpMethod.Value;
        set => LocalOverrideHttpMethod.Value = value;
    }

    protected Dictionary<string, string>? OverrideHttpRequestHeader
    {
        get => LocalOverrideHttpRequestHeader.Value;
        set => LocalOverrideHttpRequestHeader.Value = value;
    }


    /// <summary>
    /// Returns null instead of throwing when the status is not 200 OK, and it makes no retry. The
    /// deserialized body is returned as is, so a JSON "null" body also yields null.
    /// </summary>
    public virtual async Task<S3BucketGetUploadUrlResponse?> GetUploadUrl(S3BucketGetUploadUrlRequest getUploadUrlRequest,
        CancellationToken cancellationToken = new())
    {
        _logger.LogInformation("Getting upload URL from S3 bucket.");

        cancellationToken.ThrowIfCancellationRequested();

        var timeoutPolicy = Policy.TimeoutAsync(_defaultTimeout);
        var context = new Context("Policy Timeout After n Minutes");

        // The delegate gets Polly's token ct, which combines the caller's token with the
        // one-minute timeout, so passing ct to SendAsync lets either of them cancel the request.
        var s3BucketGetUploadUrlResponse = await timeoutPolicy.ExecuteAsync(async (_, ct) =>
        {
            using var client = new HttpClient();

            client.Timeout = _httpClientTimeout;

            var method = OverrideHttpMethod ?? HttpMethod.Post;

            var request = new HttpRequestMessage
            {
                Method = method,
                RequestUri = new Uri(UploadUrl),
                Content = JsonContent.Create(getUploadUrlRequest)
            };
            request.Headers.AddAuthenticationHeaders(getUploadUrlRequest);

            using var response = await client.SendAsync(request, ct);

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                // Flags a request that has neither an email nor a ticket number, or has no
                // timestamp id. For example, Email "", ticket "", TimestampId "t1" logs true. The
                // flag is only logged, and the 404 still returns null below.
                var invalidPayload = (string.IsNullOrEmpty(getUploadUrlRequest.Email) && string.IsNullOrEmpty(getUploadUrlRequest.ZendeskTicketNumber)) || string.IsNullOrEmpty(getUploadUrlRequest.TimestampId);

                _logger.LogWarning("Is invalid payload: {IsInvalidPayload}", invalidPayload);
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                _logger.LogWarning("Getting upload URL response status code: {StatusCode}", response.StatusCode);

                return null;
            }

            var json = await response.Content.ReadAsStringAsync(ct);
            // Uses default System.Text.Json options, so JSON property names must match the
            // response type's property names exactly, including case.
            var generateUploadUrlResponse = JsonSerializer.Deserialize<S3BucketGetUploadUrlResponse>(json);

            return generateUploadUrlResponse;
        }, context, cancellationToken);

        _logger.LogInformation("Upload URL received from S3 bucket.");

        return s3BucketGetUploadUrlResponse;
    }

    /// <summary>
    /// Builds the same multipart body as UploadFile without sending it and returns its byte count.
    /// Missing URL, fields or key yields 0 rather than an exception. The field loop and file part
    /// must stay identical to UploadFile or the reported length will differ from the bytes sent.
    /// </summary>
    public virtual async Task<long> GetUploadFilesFormDataLength(string filePath, S3BucketGetUploadUrlFileMetadataResponse getUploadUrlFileMetadataResponse,
        CancellationToken cancellationToken = new())
    {
        cancellationToken.ThrowIfCancellationRequested();

        // When Fields is null, `Fields?.Count == 0` compares null with 0 and is false. That case
        // therefore reaches the explicit null check below and logs a separate message.
        if (string.IsNullOrEmpty(getUploadUrlFileMetadataResponse.Url) || getUploadUrlFileMetadataResponse.Fields?.Count == 0)
        {
            _logger.LogWarning("Fields in the response are empty.");

            return 0;
        }

        if (getUploadUrlFileMetadataResponse.Fields is null)
        {
            _logger.LogWarning("Fields in the response are null.");

            return 0;
        }

        if (!getUploadUrlFileMetadataResponse.Fields.TryGetValue("key", out var fieldKey))
        {
            _logger.LogWarning("Field key in the response is empty.");

            return 0;
        }

        if (string.IsNullOrEmpty(fieldKey))
        {
            _logger.LogWarning("Field key is null or empty.");

            return 0;
        }

        // The file is opened only so StreamContent can report its length, and it is disposed when
        // the method ends. A missing file throws to the caller.
        await using var fileStream = File.OpenRead(filePath);

        // Uses the last path segment of the key as the file name: "uploads/a1/log.zip" gives
        // "log.zip", and a key ending in "/" gives an empty name.
        var fileName = fieldKey.Split('/').Last();

        var formData = new MultipartFormDataContent();

        // Adds the form fields in dictionary enumeration order, all before the file part.
        foreach (var (key, value) in getUploadUrlFileMetadataResponse.Fields)
        {
            formData.Add(new StringContent(value), key);
        }

        formData.Add(new StreamContent(fileStream), "file", fileName);

        // ContentLength is computed from all the parts. It is null when any part cannot report a
        // length, and that case is returned as 0.
        var contentLength = formData.Headers.ContentLength ?? 0;

        return contentLength;
    }


    /// <summary>
    /// Returns true only for a 204 No Content response. Bad metadata returns false, while I/O and
    /// network exceptions propagate to the caller.
    /// </summary>
    public virtual async Task<bool> UploadFile(string filePath, S3BucketGetUploadUrlFileMetadataResponse getUploadUrlFileMetadataResponse,
        IProgress<ProgressReport>? progress = null, CancellationToken cancellationToken = new())
    {
        _logger.LogInformation("Uploading file to S3 bucket.");

        cancellationToken.ThrowIfCancellationRequested();

        var uploadUrl = getUploadUrlFileMetadataResponse.Url;

        if (string.IsNullOrEmpty(uploadUrl) || getUploadUrlFileMetadataResponse.Fields?.Count == 0)
        {
            _logger.LogWarning("Fields in the response are empty.");

            return false;
        }

        if (getUploadUrlFileMetadataResponse.Fields is null)
        {
            _logger.LogWarning("Fields in the response are null.");

            return false;
        }

        if (!getUploadUrlFileMetadataResponse.Fields.TryGetValue("key", out var fieldKey))
        {
            _logger.LogWarning("Field key in the response is empty.");

            return false;
        }

        if (string.IsNullOrEmpty(fieldKey))
        {
            _logger.LogWarning("Field key is null or empty.");

            return false;
        }

        var timeoutPolicy = Policy.TimeoutAsync(_uploadFileTimeout);
        var context = new Context("Policy Timeout After n Minutes");

        // This overload gives the delegate no Polly token, and the request below uses the caller's
        // token directly.
        var isCompleted = await timeoutPolicy.ExecuteAsync(async _ =>
        {
            await using var fileStream = File.OpenRead(filePath);

            // ProgressMessageHandler wraps the default handler and raises HttpSendProgress as
            // request bytes are written.
            using var httpClientHandler = new HttpClientHandler();
            using var messageHandler = new ProgressMessageHandler(httpClientHandler);
            messageHandler.HttpSendProgress += (_, args) =>
            {
                // With no progress sink, events still fire and are dropped. For example, 512 of
                // 2048 bytes sent reports Current 512, Total 2048 and PercentageComplete 25.
                progress?.Report(new ProgressReport
                {
                    Current = args.BytesTransferred,
                    Total = args.TotalBytes,
                    PercentageComplete = args.ProgressPercentage
                });
            };
            using var client = new HttpClient(messageHandler);

            client.Timeout = _httpClientTimeout;

            var fileName = fieldKey.Split('/').Last();

            var formData = new MultipartFormDataContent();

            foreach (var (key, value) in getUploadUrlFileMetadataResponse.Fields)
            {
                formData.Add(new StringContent(value), key);
            }

            formData.Add(new StreamContent(fileStream), "file", fileName);

            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(uploadUrl),
                Content = formData
            };

            // ResponseHeadersRead completes once headers arrive without buffering the body, which
            // is enough because only the status code is used.
            using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

            if (response.StatusCode != HttpStatusCode.NoContent)
            {
                _logger.LogWarning("File upload response status code: {StatusCode}", response.StatusCode);
            }

            return response.StatusCode == HttpStatusCode.NoContent;
        }, context);

        _logger.LogInformation("File uploaded to S3 bucket.");

        return isCompleted;
    }


    /// <summary>
    /// Polls the status endpoint. Every non-200 response becomes an HttpRequestException, and the
    /// retry policy catches it, waits five seconds and tries again. The timeout wraps the retry, so
    /// the three-minute limit spans all attempts together; about 36 attempts fit if each fails
    /// quickly.
    /// </summary>
    public virtual async Task<S3BucketGetAnalysisResultResponse?> GetAnalysisResult(S3BucketGetUploadUrlRequest getUploadUrlRequest,
        CancellationToken cancellationToken = new())
    {
        _logger.LogInformation("Getting analysis result from S3 bucket.");

        cancellationToken.ThrowIfCancellationRequested();

        var timeoutPolicy = Policy.TimeoutAsync(_getAnalysisResultTimeout);
        var retryPolicy = Policy
            .Handle<HttpRequestException>()
            .WaitAndRetryForeverAsync(_ => _waitAndRetryTime);
        var combinedPolicy = timeoutPolicy.WrapAsync(retryPolicy);
        var context = new Context("Policy Try Every 5 Seconds Up To n Minutes");

        // Captured by the closure and increased once per attempt, so the first attempt logs
        // nothing and the third logs a retry count of 2.
        var retryCount = 0;

        var getAnalysisResultResponse = await combinedPolicy.ExecuteAsync(async _ =>
        {
            if (retryCount > 0)
            {
                _logger.LogInformation("Retrying to get analysis result from S3 bucket.");
                _logger.LogInformation("Retry count: {RetryCount}", retryCount);
            }

            retryCount++;

            // Checked at the start of every attempt, so caller cancellation ends the polling
            // between retries.
            cancellationToken.ThrowIfCancellationRequested();

            // No Timeout is set on this client, so HttpClient's default per-request timeout
            // applies to each attempt.
            using var client = new HttpClient();

            var method = OverrideHttpMethod ?? HttpMethod.Post;

            var request = new HttpRequestMessage
            {
                Method = method,
                RequestUri = new Uri(StatusUrl),
                Content = JsonContent.Create(getUploadUrlRequest)
            };
            request.Headers.AddAuthenticationHeaders(getUploadUrlRequest);

            using var response = await client.SendAsync(request, cancellationToken);

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                var invalidPayload = (string.IsNullOrEmpty(getUploadUrlRequest.Email) && string.IsNullOrEmpty(getUploadUrlRequest.ZendeskTicketNumber)) || string.IsNullOrEmpty(getUploadUrlRequest.TimestampId);

                _logger.LogWarning("Is invalid payload: {IsInvalidPayload}", invalidPayload);
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                _logger.LogWarning("Get analysis result response status code: {StatusCode}", response.StatusCode);

                // This exception type is what the retry policy handles, so a 404 or any other
                // non-200 status leads to another attempt and does not end the poll.
                throw new HttpRequestException("Get analysis result failed.");
            }

            var json = await response.Content.ReadAsStringAsync(cancellationToken);

            _logger.LogDebug("Response content: {ResponseContent}", json);

            // A JsonException or any exception other than HttpRequestException is not retried and
            // ends the polling at once.
            var getAnalysisResultResponse = JsonSerializer.Deserialize<S3BucketGetAnalysisResultResponse>(json);

            return getAnalysisResultResponse;
        }, context);

        _logger.LogInformation("Analysis result received from S3 bucket.");

        return getAnalysisResultResponse;
    }

    /// <summary>
    /// Posts the suggestions to EscalateUrl under a one-minute timeout with no retry. A non-200
    /// status throws HttpRequestException to the caller. The raw body is returned unparsed as
    /// Result.
    /// </summary>
    public virtual async Task<S3BucketSendWorkedSuggestionsResponse> SendWorkedSuggestions(S3BucketSendWorkedSuggestionsRequest sendWorkedSuggestionsRequest,
        CancellationToken cancellationToken = new())
    {
        _logger.LogInformation("Sending worked suggestions to S3 bucket.");

        cancellationToken.ThrowIfCancellationRequested();

        var timeoutPolicy = Policy.TimeoutAsync(_defaultTimeout);
        var context = new Context("Policy Try Every 5 Seconds Up To n Minutes");

        var s3BucketSendWorkedSuggestionsResponse = await timeoutPolicy.ExecuteAsync(async (_, ct) =>
        {
            using var client = new HttpClient();

            client.Timeout = _httpClientTimeout;

            var method = OverrideHttpMethod ?? HttpMethod.Post;

            var request = new HttpRequestMessage
            {
                Method = method,
                RequestUri = new Uri(EscalateUrl),
                Content = JsonContent.Create(sendWorkedSuggestionsRequest)
            };
            request.Headers.AddAuthenticationHeaders(sendWorkedSuggestionsRequest);

            using var response = await client.SendAsync(request, ct);

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                // This check looks only at email and ticket number, because this request type is
                // not checked for a timestamp id.
                var isInvalidPayload = string.IsNullOrEmpty(sendWorkedSuggestionsRequest.Email) && string.IsNullOrEmpty(sendWorkedSuggestionsRequest.ZendeskTicketNumber);

                _logger.LogWarning("Is invalid payload: {IsInvalidPayload}", isInvalidPayload);
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                _logger.LogWarning("Send worked suggestions response status code: {StatusCode}", response.StatusCode);

                throw new HttpRequestException("Send worked suggestions failed.");
            }

            var json = await response.Content.ReadAsStringAsync(ct);

            _logger.LogDebug("Response content: {ResponseContent}", json);

            var sendWorkedSuggestionsResponse = new S3BucketSendWorkedSuggestionsResponse
            {
                Result = json
            };

            return sendWorkedSuggestionsResponse;
        }, context, cancellationToken);

        _logger.LogInformation("Sending worked suggestions to S3 bucket finished.");

        return s3BucketSendWorkedSuggestionsResponse;
    }

    /// <summary>
    /// Same pattern as SendWorkedSuggestions but sends the upload-URL request. It has no 404
    /// diagnostics and returns the raw body string as Result.
    /// </summary>
    public virtual async Task<S3BucketEscalateResponse> Escalate(S3BucketGetUploadUrlRequest getUploadUrlRequest, CancellationToken cancellationToken = new())
    {
        _logger.LogInformation("Escalating issue to S3 bucket.");

        cancellationToken.ThrowIfCancellationRequested();

        var timeoutPolicy = Policy.TimeoutAsync(_defaultTimeout);
        var context = new Context("Policy Timeout After n Minutes");

        var s3BucketEscalateResponse = await timeoutPolicy.ExecuteAsync(async (_, ct) =>
        {
            using var client = new HttpClient();

            client.Timeout = _httpClientTimeout;

            var method = OverrideHttpMethod ?? HttpMethod.Post;

            var request = new HttpRequestMessage
            {
                Method = method,
                RequestUri = new Uri(EscalateUrl),
                Content = JsonContent.Create(getUploadUrlRequest)
            };
            request.Headers.AddAuthenticationHeaders(getUploadUrlRequest);

            using var response = await client.SendAsync(request, ct);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                _logger.LogWarning("Escalate response status code: {StatusCode}", response.StatusCode);

                throw new HttpRequestException("Escalate failed.");
            }

            var json = await response.Content.ReadAsStringAsync(ct);

            _logger.LogDebug("Response content: {ResponseContent}", json);

            var escalateResponse = new S3BucketEscalateResponse
            {
                Result = json
            };

            return escalateResponse;
        }, context, cancellationToken);

        _logger.LogInformation("Issue escalated to S3 bucket.");

        return s3BucketEscalateResponse;
    }
}
