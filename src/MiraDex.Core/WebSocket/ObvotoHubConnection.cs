/*
 * Keeps one CancellationTokenSource per connection id in a process-wide concurrent dictionary and
 * runs work under it, so a connection's work can be cancelled through the source stored for that
 * id. RunWithCancellationToken looks up the source, races the work against that source's
 * cancellation, maps the outcome to Success, Cancelled or Failed, and then swaps in a fresh source
 * so the next run starts uncancelled. AddConnection must come before any run for an id; without it
 * the run reports Failed and the work never starts.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Text;
using MiraDex.Core.Exceptions;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.Core.WebSocket
{
    [ExcludeFromCodeCoverage]
    public static class ObvotoHubConnection
    {
        #region Public Variables

        /// <summary>
        /// Public so that callers can cancel a connection's running work through the stored source,
        /// for example GetCancellationTokenSource(id)?.Cancel().
        /// </summary>
        public static readonly ConcurrentDictionary<string, CancellationTokenSource> ConnectionDictionary = new();

        #endregion

        #region Methods

        /// <summary>
        /// TryAdd keeps the existing source when the id is already present.
        /// </summary>
        public static void AddConnection(string connectionId)
        {
            ConnectionDictionary.TryAdd(connectionId, new CancellationTokenSource());
        }

        /// <summary>
        /// Removes the entry without cancelling or disposing its source.
        /// </summary>
        public static void RemoveConnection(string connectionId)
        {
            ConnectionDictionary.TryRemove(connectionId, out _);
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public static CancellationTokenSource? GetCancellationTokenSource(string connectionId)
        {
            ConnectionDictionary.TryGetValue(connectionId, out var cancellationTokenSource);

            return cancellationTokenSource;
        }

        /// <summary>
        /// Success carries the work's result; Cancelled means cancellation was seen either through
        /// the race or an OperationCanceledException; any other exception gives Failed with an
        /// ErrorCode.
        /// </summary>
        public static async Task<ObvotoHubResponse<T>> RunWithCancellationToken<T>(
            string connectionId,
            Func<CancellationToken, Task<T>> executionTask,
            ILogger? logger = null)
        {
            var cancellationTokenSource = GetCancellationTokenSource(connectionId);
            try
            {
                // With no registered source, executionTask is never called, and the finally block
                // skips the swap.
                if (cancellationTokenSource == null)
                {
                    return new ObvotoHubResponse<T>
                    {
                        Status = ObvotoHubResponseStatusEnum.Failed
                    };
                }

                // The work gets a linked token rather than the stored one; cancelling the stored
                // source still cancels it.
                var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationTokenSource.Token);

                // Execute Check Cancel task
                var cancelTask = Task.Delay(Timeout.Infinite, cancellationTokenSource.Token);

                // An exception thrown synchronously by the delegate goes straight to the catch
                // blocks.
                var runningTask = executionTask(linkedTokenSource.Token);

                // cancelTask never completes on time, only when the stored source is cancelled, so
                // whichever task finishes first decides the branch.
                if (await Task.WhenAny(runningTask, cancelTask) == runningTask)
                {
                    // Task completed normally
                    var result = await runningTask;

                    return new ObvotoHubResponse<T>
                    {
                        Status = ObvotoHubResponseStatusEnum.Success,
                        Result = result
                    };
                }

                // Cancellation signal received, handle cancellation
                await runningTask; // Wait for the task to complete

                // Even if the work ends normally after a cancel, its result is discarded and
                // Cancelled returned; if it ends by throwing OperationCanceledException, the catch
                // below returns the same status.
                return new ObvotoHubResponse<T>
                {
                    Status = ObvotoHubResponseStatusEnum.Cancelled
                };
            }
            catch (OperationCanceledException)
            {
                // Also catches TaskCanceledException, which derives from
                // OperationCanceledException.
                return new ObvotoHubResponse<T>
                {
                    Status = ObvotoHubResponseStatusEnum.Cancelled
                };
            }
            catch (Exception exception)
            {
                // A failure cancels the connection's shared source, which also cancels any other
                // run that picked up the same source for this id.
                if (cancellationTokenSource != null)
                {
                    await cancellationTokenSource.CancelAsync();
                }

                // The results of ToExceptionCode and ToSystemErrorCode are logged, but only
                // errorCode goes back to the caller.
                var errorCode = exception.ToExceptionCode();
                var message = new StringBuilder();
                message.AppendLine("Failed to run task with cancellation token.");
                message.AppendLine($"ErrorCode: {errorCode}");
                message.AppendLine($"HResult: {exception.HResult}");
                message.AppendLine($"SystemErrorCode: {exception.ToSystemErrorCode()}");

                if (!string.IsNullOrEmpty(exception.HelpLink))
                {
                    message.AppendLine($"HelpLink: {exception.HelpLink}");
                }

                // StatusCode is nullable and prints empty when the request failed before any
                // response.
                if (exception is HttpRequestException httpRequestException)
                {
                    message.AppendLine($"HttpStatusCode: {httpRequestException.StatusCode}");
                }

                var errorMessage = message.ToString();
                // Nothing is logged when no logger is passed.
                logger?.LogError(exception, errorMessage);

                return new ObvotoHubResponse<T>
                {
                    Status = ObvotoHubResponseStatusEnum.Failed,
                    ErrorCode = errorCode
                };
            }
            finally
            {
                // TryUpdate replaces the entry only if it still holds this source, so a connection
                // removed meanwhile is not re-added and a newer source installed by another run is
                // kept; the old source is disposed either way.
                if (cancellationTokenSource != null)
                {
                    ConnectionDictionary.TryUpdate(connectionId, new CancellationTokenSource(), cancellationTokenSource);
                    cancellationTokenSource.Dispose();
                }
            }
        }

        #endregion
    }
}
