/*
 * Downloads the installer named by Constants.WindowsInstallerFileName into the given folder and
 * reports the outcome as an UpdateApplicationResponse. The request runs under the same policy
 * shape as the update check: a one-minute timeout around an endless five-second retry on
 * HttpRequestException. Within an attempt, success writes the bytes and returns Success, while an
 * empty body or any non-retried exception returns DownloadInstallerFailure. Only exceptions that
 * escape an attempt reach the policy.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases.UpdateApplication;
using Polly;

namespace MiraDex.UseCases.Windows.UseCases.UpdateApplication
{
    public class DownloadInstallerUseCase : IDownloadInstallerUseCase
    {
        private ILogger<DownloadInstallerUseCase> _logger;
        private IFileSystem _fileSystem;
        private readonly TimeSpan _defaultTimeout;
        private readonly TimeSpan _waitAndRetryTime;

        public DownloadInstallerUseCase(
            ILogger<DownloadInstallerUseCase> logger,
            IFileSystem fileSystem)
        {
            _logger = logger;
            _fileSystem = fileSystem;
            _defaultTimeout = TimeSpan.FromMinutes(1);
            _waitAndRetryTime = TimeSpan.FromSeconds(5);
        }

        public async Task<UpdateApplicationResponse> Execute(string output, string version, string downloadInstallerUrl, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Starting installer download for version {Version} from {Url}", version, downloadInstallerUrl);

            cancellationToken.ThrowIfCancellationRequested();

            var timeoutPolicy = Policy.TimeoutAsync(_defaultTimeout);
            // This non-generic policy reacts to exceptions alone and never inspects the returned
            // value, so a DownloadInstallerFailure result ends the loop at once.
            var retryPolicy = Policy.Handle<HttpRequestException>()
                .WaitAndRetryForeverAsync(_ => _waitAndRetryTime);

            var policyWrap = timeoutPolicy.WrapAsync(retryPolicy);

            var context = new Context("Policy Timeout After n Minutes");
            var retryCount = 0;

            var installerPath = _fileSystem.PathCombine(output, MiraDex.Core.Constants.WindowsInstallerFileName);
            _logger.LogDebug("Installer will be saved to: {FilePath}", installerPath);

            _fileSystem.EnsureDirectoryCreated(installerPath);
            // The delegate ignores the Polly context and the policy's token. Its checks and the
            // request use the caller's token directly.
            return await policyWrap.ExecuteAsync(async (_) =>
            {
                if (retryCount > 0)
                {
                    _logger.LogWarning("Retrying installer download - attempt {RetryCount}", retryCount);
                }

                retryCount++;

                // Checked at the start of every attempt, so a cancellation requested during a
                // retry wait takes effect before the next request.
                cancellationToken.ThrowIfCancellationRequested();

                using var httpClient = new HttpClient();
                try
                {
                    _logger.LogDebug("Attempting to download installer from {Url}", downloadInstallerUrl);

                    var fileBytes = await httpClient.GetByteArrayAsync(downloadInstallerUrl, cancellationToken);

                    // A zero-length body is treated as a failure and returned directly, so it is
                    // not retried.
                    if (fileBytes == null || fileBytes.Length == 0)
                    {
                        _logger.LogError("Downloaded installer data is empty from URL: {Url}", downloadInstallerUrl);
                        return UpdateApplicationResponse.DownloadInstallerFailure;
                    }

                    _logger.LogInformation("Downloaded {FileSize} bytes, saving to {FilePath}", fileBytes.Length, installerPath);

                    _fileSystem.WriteAllBytes(installerPath, fileBytes);

                    _logger.LogInformation("Installer successfully downloaded and saved to {FilePath}", installerPath);
                    return UpdateApplicationResponse.Success;
                }
                // A request that got no HTTP status (no connection) is left to the retry policy; an
                // error status fails at once.
                catch (Exception ex) when (ex is not HttpRequestException { StatusCode: null })
                {
                    _logger.LogError(ex, "Failed to download installer from URL: {Url}", downloadInstallerUrl);
                    return UpdateApplicationResponse.DownloadInstallerFailure;
                }
            }, context);
        }
    }
}
