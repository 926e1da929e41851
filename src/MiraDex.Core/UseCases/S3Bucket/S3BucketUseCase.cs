/*
 * Wraps an IS3Bucket client with logging, a cancellation check and null handling for the support
 * flow: getting upload targets, uploading the support info archive and an optional attachments
 * archive, then fetching analysis results, escalating, or sending back the suggestions that
 * worked. Every public method checks the token once before calling the client and turns a null
 * client result into null. UploadFiles measures both uploads first, then uses the Progress chain
 * built by GetProgressUpload so the caller sees one running total across both files. Escalate
 * additionally parses a JSON string carried inside the client's reply.
 */
using MiraDex.Core.Plugins.Aws;
using MiraDex.Core.Plugins.Integrations.Zendesk.Responses;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.WebSocket;

namespace MiraDex.Core.UseCases.S3Bucket
{
    public class S3BucketUseCase(ILogger<S3BucketUseCase> logger,
        IS3Bucket s3Bucket) : IS3BucketUseCase
    {
        #region Methods

        /// <summary>
        /// Returns null both when the client returns null and when its reply lacks
        /// SupportInfoResponse, so a non-null result always carries SupportInfoResponse;
        /// AttachmentsResponse may still be null.
        /// </summary>
        public async Task<S3BucketGetUploadUrlResponse?> GetUploadUrl(S3BucketGetUploadUrlRequest getUploadUrlRequest, CancellationToken cancellationToken = default)
        {
            // The token is checked only here; cancellation after this point depends on the client
            // honouring the token passed on.
            cancellationToken.ThrowIfCancellationRequested();

            logger.LogInformation("Execute get upload url...");

            var result = await s3Bucket.GetUploadUrl(getUploadUrlRequest, cancellationToken);

            if (result?.SupportInfoResponse == null)
            {
                logger.LogWarning("Get upload url is null");

                return null;
            }

            logger.LogInformation("Execute get upload url end!");

            return result;
        }

        /// <summary>
        /// Returns true only when the support info upload succeeds and, if attachmentsFilePath is
        /// non-empty, the attachments upload succeeds too; the default empty path skips attachments
        /// entirely. Support info always goes first.
        /// </summary>
        public async Task<bool> UploadFiles(
            string supportInfoFilePath,
            S3BucketGetUploadUrlResponse getUploadUrlResponse,
            string attachmentsFilePath = "",
            IProgress<ProgressReport>? progress = null,
            CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Validate upload url response
            if (getUploadUrlResponse.SupportInfoResponse == null)
            {
                return false;
            }

            // Lengths are summed before any upload starts so progress can be reported against the
            // combined size of both files.
            var totalUploadFileLength = await s3Bucket.GetUploadFilesFormDataLength(supportInfoFilePath, getUploadUrlResponse.SupportInfoResponse, cancellationToken);

            if (string.IsNullOrEmpty(attachmentsFilePath) == false)
            {
                // With a path but no AttachmentsResponse, the attachment adds nothing to the total
                // here, and the method later returns false at the attachments step, after support
                // info has already been uploaded.
                if (getUploadUrlResponse.AttachmentsResponse != null)
                {
                    totalUploadFileLength += await s3Bucket.GetUploadFilesFormDataLength(attachmentsFilePath, getUploadUrlResponse.AttachmentsResponse, cancellationToken);
                }
                else
                {
                    logger.LogInformation("Attachment response is null, skip uploading attachment");
                }
            }

            // Example: support info 600 and attachments 400 give a total of 1000, shared by both
            // returned reporters.
            var (progressUploadSupportInfo, progressUploadAttachments) = GetProgressUpload(totalUploadFileLength, progress);

            // Execute upload support info
            logger.LogInformation("Execute upload support info file...");

            // A false from the client stops here, so the attachments upload is never attempted.
            if (await s3Bucket.UploadFile(supportInfoFilePath, getUploadUrlResponse.SupportInfoResponse, progressUploadSupportInfo, cancellationToken) == false)
            {
                logger.LogInformation("Upload support info file failed");

                return false;
            }

            logger.LogInformation("Execute upload support info file to end!");

            if (string.IsNullOrEmpty(attachmentsFilePath) == false)
            {
                logger.LogInformation("Execute upload attachments file...");

                // The null check short-circuits, so UploadFile is never called without an
                // attachments target.
                if (getUploadUrlResponse.AttachmentsResponse == null ||
                    await s3Bucket.UploadFile(attachmentsFilePath, getUploadUrlResponse.AttachmentsResponse, progressUploadAttachments, cancellationToken) == false)
                {
                    logger.LogInformation("Upload attachments file failed");

                    return false;
                }

                logger.LogInformation("Execute upload attachments file end!");
            }

            return true;
        }

        public async Task<S3BucketGetAnalysisResultResponse?> GetAnalysisResult(
            S3BucketGetUploadUrlRequest getUploadUrlRequest,
            CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            logger.LogInformation("Execute get analysis result...");

            var result = await s3Bucket.GetAnalysisResult(getUploadUrlRequest, cancellationToken);

            // Only a null reply counts as failure; an empty or null IssuesAndSolutions list is
            // still returned as is.
            if (result == null)
            {
                logger.LogInformation($"Get analysis result is null with TimestampId: {getUploadUrlRequest.TimestampId}, ZendeskTicketNumber: {getUploadUrlRequest.ZendeskTicketNumber}, Email: {getUploadUrlRequest.Email}");

                return null;
            }

            logger.LogInformation("Execute get analysis result end!");

            return result;
        }

        public async Task<S3BucketEscalateResultResponse?> Escalate(S3BucketGetUploadUrlRequest getUploadUrlRequest, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            logger.LogInformation("Execute escalate...");

            var result = await s3Bucket.Escalate(getUploadUrlRequest, cancellationToken);

            // The client's Result is itself a JSON string; when it is null or empty, Escalate
            // returns null without parsing anything.
            if (result == null || string.IsNullOrEmpty(result.Result))
            {
                logger.LogInformation($"Escalate failed with TimestampId: {getUploadUrlRequest.TimestampId}, ZendeskTicketNumber: {getUploadUrlRequest.ZendeskTicketNumber}, Email: {getUploadUrlRequest.Email}");

                return null;
            }

            logger.LogInformation("Execute worked end!");

            // Parsed with default serializer options and matched through the JsonPropertyName
            // attributes; malformed JSON throws JsonException out of this method, and the literal
            // JSON null yields null.
            return System.Text.Json.JsonSerializer.Deserialize<S3BucketEscalateResultResponse>(result.Result);
        }

        /// <summary>
        /// Builds a new request from the identifying and descriptive fields of the upload request
        /// plus the given suggestions; the list reference is passed on, not copied.
        /// </summary>
        public async Task<S3BucketSendWorkedSuggestionsResponse?> SendWorkedSuggestions(
            S3BucketGetUploadUrlRequest getUploadUrlRequest,
            List<string> workedSuggestions,
            CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            logger.LogInformation("Execute send worked suggestions...");

            var request = new S3BucketSendWorkedSuggestionsRequest
            {
                TimestampId = getUploadUrlRequest.TimestampId,
                ZendeskTicketNumber = getUploadUrlRequest.ZendeskTicketNumber,
                Email = getUploadUrlRequest.Email,
                Subject = getUploadUrlRequest.Subject,
                Description = getUploadUrlRequest.Description,
                ProductType = getUploadUrlRequest.ProductType,
                Expect = getUploadUrlRequest.Expect,
                StepsToReproduce = getUploadUrlRequest.StepsToReproduce,
                Tags = getUploadUrlRequest.Tags,
                WorkedSuggestions = workedSuggestions
            };

            var result = await s3Bucket.SendWorkedSuggestions(request, cancellationToken);

            if (result == null)
            {
                logger.LogInformation($"Worked suggestions is null with TimestampId: {getUploadUrlRequest.TimestampId}, ZendeskTicketNumber: {getUploadUrlRequest.ZendeskTicketNumber}, Email: {getUploadUrlRequest.Email}");

                return null;
            }

            logger.LogInformation("Execute send worked suggestions end!");

            return result;
        }

        /// <summary>
        /// Builds three Progress reporters chained as file reporter, then overall reporter, then
        /// the caller's progress; only the two file reporters are returned. Progress&lt;T&gt; posts
        /// each callback through the SynchronizationContext captured at construction when one
        /// exists, so callbacks can run after UploadFile has returned.
        /// </summary>
        private (IProgress<ProgressReport>, IProgress<ProgressReport>) GetProgressUpload(
            long totalUploadFileLength,
            IProgress<ProgressReport>? progress = null)
        {
            // Adjust the progress reporting based on the total upload file length
            IProgress<ProgressReport> progressUploadOverAllFiles = new Progress<ProgressReport>(report =>
            {
                logger.LogDebug("Upload all files progress: {Current}/{Total} ({PercentageComplete}%)", report.Current, totalUploadFileLength, report.PercentageComplete);

                // With no caller progress, reports are only logged and then dropped; Total is
                // replaced by the combined length.
                progress?.Report(new ProgressReport
                {
                    Current = report.Current,
                    Total = totalUploadFileLength,
                    PercentageComplete = report.PercentageComplete
                });
            });

            // Support info is the first file, so its byte count needs no offset, and
            // PercentageComplete is recomputed against the combined total: Current 300 of 1000
            // gives 30. Integer division truncates, and a total of zero throws
            // DivideByZeroException inside the callback.
            IProgress<ProgressReport> progressUploadSupportInfo = new Progress<ProgressReport>(report =>
            {
                logger.LogDebug("Upload support info file progress: {Current}/{Total} ({PercentageComplete}%)", report.Current, totalUploadFileLength, report.PercentageComplete);

                progressUploadOverAllFiles.Report(new ProgressReport
                {
                    Current = report.Current,
                    Total = totalUploadFileLength,
                    PercentageComplete = report.Current * 100 / totalUploadFileLength
                });
            });

            // Attachments progress is shifted by the bytes uploaded before it, so the overall
            // figure continues from where support info ended.
            IProgress<ProgressReport> progressUploadAttachments = new Progress<ProgressReport>(report =>
            {
                logger.LogDebug("Upload attachments file progress: {Current}/{Total} ({PercentageComplete}%)", report.Current, totalUploadFileLength, report.PercentageComplete);

                // Calculate the offset for attachments progress
                var supportInfoProgressLength = totalUploadFileLength - report.Total ?? 0;
                // The line above parses as (totalUploadFileLength - report.Total) ?? 0, so when
                // report.Total is the attachments' own length the offset equals the support info
                // length: total 1000, attachments Total 400 and Current 100 give offset 600,
                // adjusted 700, 70 percent. A null Total gives an offset of 0.
                var adjustedProgress = report.Current + supportInfoProgressLength;
                progressUploadOverAllFiles.Report(new ProgressReport
                {
                    Current = adjustedProgress,
                    Total = totalUploadFileLength,
                    PercentageComplete = adjustedProgress * 100 / totalUploadFileLength
                });
            });

            // The overall reporter is not returned; it only receives values forwarded by the two
            // file reporters.
            return (progressUploadSupportInfo, progressUploadAttachments);
        }

        #endregion
    }
}
