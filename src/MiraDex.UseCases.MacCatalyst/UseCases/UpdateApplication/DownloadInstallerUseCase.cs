using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases.UpdateApplication;
using Polly;
using Polly.Wrap;

namespace MiraDex.UseCases.MacCatalyst.UseCases.UpdateApplication;

/// <summary>
/// Download installer use case class
/// </summary>
public class DownloadInstallerUseCase : IDownloadInstallerUseCase
{
    /// <summary>
    /// Logger interface instance
    /// </summary>
    private readonly ILogger<DownloadInstallerUseCase> _logger;

    /// <summary>
    /// File system plugin interface instance
    /// </summary>
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// Timeout policy time constant
    /// </summary>
    private readonly TimeSpan _defaultTimeout;

    /// <summary>
    /// Wait and retry time constant
    /// </summary>
    private readonly TimeSpan _waitAndRetryTime;

    /// <summary>
    /// DownloadInstallerUseCase constructor
    /// </summary>
    /// <param name="logger">Logger interface instance</param>
    /// <param name="fileSystem">FileSystem plugin interface instance</param>
    public DownloadInstallerUseCase(ILogger<DownloadInstallerUseCase> logger, IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
        _defaultTimeout = TimeSpan.FromMinutes(1);
        _waitAndRetryTime = TimeSpan.FromSeconds(5);
    }

    /// <summary>
    /// Execute download installer use case
    /// </summary>
    /// <param name="output">Output path</param>
    /// <param name="version">Version string to use in the filename</param>
    /// <param name="downloadInstallerUrl">Download installer URL</param>
    /// <param name="cancellationToken">Cancellation token instance</param>
    /// <returns>UpdateApplicationResponse Response type</returns>
    public async Task<UpdateApplicationResponse> Execute(string output, string version, string downloadInstallerUrl, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Starting installer download for version {Version} from {Url}", version, downloadInstallerUrl);

        cancellationToken.ThrowIfCancellationRequested();

        // Setup policies
        var timeoutPolicy = Policy.TimeoutAsync(_defaultTimeout);
        var retryPolicy = Policy.Handle<HttpRequestException>()
            .WaitAndRetryForeverAsync(retryAttempt => _waitAndRetryTime);
        var policyWrap = timeoutPolicy.WrapAsync(retryPolicy);
        var context = new Context("Policy Timeout After n Minutes");
        int retryCount = 0;

        // Generate file paths
        string tempZipPath = _fileSystem.PathCombine(output, string.Format(MiraDex.Core.Constants.MacInstallerZipFileNameFormat, version));
        _logger.LogDebug("Installer will be saved to: {FilePath}", tempZipPath);

        // Ensure output directory exists
        string? outputDirectory = _fileSystem.GetParentPath(tempZipPath);
        _fileSystem.EnsureDirectoryCreated(outputDirectory);

        return await policyWrap.ExecuteAsync(async (_) =>
        {
            if (retryCount > 0)
            {
                _logger.LogWarning("Retrying installer download - attempt {RetryCount}", retryCount);
            }

            retryCount++;
            cancellationToken.ThrowIfCancellationRequested();

            using HttpClient httpClient = new();

            try
            {
                _logger.LogDebug("Attempting to download installer from {Url}", downloadInstallerUrl);
                byte[] zipBytes = await httpClient.GetByteArrayAsync(downloadInstallerUrl, cancellationToken);

                if (zipBytes == null || zipBytes.Length == 0)
                {
                    _logger.LogError("Downloaded installer data is empty from URL: {Url}", downloadInstallerUrl);
                    return UpdateApplicationResponse.DownloadInstallerError;
                }

                _logger.LogInformation("Downloaded {FileSize} bytes, saving to {FilePath}", zipBytes.Length, tempZipPath);

                // Write the downloaded zip file
                _fileSystem.WriteAllBytes(tempZipPath, zipBytes);
                _logger.LogInformation("Installer successfully downloaded and saved to {FilePath}", tempZipPath);

                return UpdateApplicationResponse.Success;
            }
            // A request that got no HTTP status (no connection) is left to the retry policy; an
            // error status fails at once.
            catch (Exception ex) when (ex is not HttpRequestException { StatusCode: null })
            {
                _logger.LogError(ex, "Failed to download installer from URL: {Url}", downloadInstallerUrl);
                return UpdateApplicationResponse.DownloadInstallerError;
            }
        }, context);
    }
}
