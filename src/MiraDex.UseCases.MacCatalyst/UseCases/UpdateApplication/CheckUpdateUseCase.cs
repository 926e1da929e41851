/*
 * Checks for a newer app version by sending the OS and app versions to a remote endpoint and
 * turning the JSON reply into a GetVersionApplicationResponse. Execute builds the request URL with
 * BuildVersionCheckUrl, fetches the text under a Polly timeout-over-retry wrap, then passes any
 * non-blank reply to ParseVersionInfo. Every path that cannot produce full version data returns an
 * empty response instead of throwing, apart from cancellation and policy exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases.UpdateApplication;
using Polly;
using Polly.Wrap;

namespace MiraDex.UseCases.MacCatalyst.UseCases.UpdateApplication;

/// <summary>
/// Check update use case class
/// </summary>
public class CheckUpdateUseCase : ICheckUpdateUseCase
{
    /// <summary>
    /// Logger interface instance
    /// </summary>
    private readonly ILogger<CheckUpdateUseCase> _logger;

    /// <summary>
    /// Application platform constant
    /// </summary>
    private const string AppPlatform = "universal";

    /// <summary>
    /// Application language constant
    /// </summary>
    private const string AppLanguage = "en";

    /// <summary>
    /// Timeout policy time constant
    /// </summary>
    private readonly TimeSpan _defaultTimeout;

    /// <summary>
    /// Wait and retry time constant
    /// </summary>
    private readonly TimeSpan _waitAndRetryTime;

    /// <summary>
    /// CheckUpdateUseCase constructor
    /// </summary>
    /// <param name="logger">Logger interface instance</param>
    public CheckUpdateUseCase(ILogger<CheckUpdateUseCase> logger)
    {
        _logger = logger;
        // One minute bounds the whole fetch, including every retry and wait, because the timeout
        // policy wraps the retry policy.
        _defaultTimeout = TimeSpan.FromMinutes(1);
        // This fixed pause goes between retries; with retry-forever, only the outer timeout or
        // cancellation ends the loop.
        _waitAndRetryTime = TimeSpan.FromSeconds(5);
    }

    /// <summary>
    /// Execute check update use case
    /// </summary>
    /// <param name="cancellationToken">Cancellation token instance</param>
    /// <returns>GetVersionApplicationResponse Response type</returns>
    public async Task<GetVersionApplicationResponse> Execute(CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Checking if new version is available...");

        cancellationToken.ThrowIfCancellationRequested();

        // Setup policies
        var timeoutPolicy = Policy.TimeoutAsync(_defaultTimeout);
        // Only HttpRequestException triggers a retry; the lambda turns other failures into a null
        // result, which Polly does not retry.
        var retryPolicy = Policy<string>
            .Handle<HttpRequestException>()
            .WaitAndRetryForeverAsync(retryAttempt => _waitAndRetryTime);
        // Timeout is outermost, so its token (ct in the lambda) cancels the current attempt and
        // stops further retries once the minute is up.
        var policyWrap = timeoutPolicy.WrapAsync(retryPolicy);
        var context = new Context("Policy Timeout After n Minutes");
        // This is captured by the lambda and shared across attempts; it stays 0 on the first call,
        // so only later calls log a retry.
        int retryCount = 0;

        // Get version info from remote source
        string requestUrl = BuildVersionCheckUrl();

        string jsonContent = await policyWrap.ExecuteAsync(async (_, ct) =>
        {
            if (retryCount > 0)
            {
                _logger.LogInformation("Retrying to fetch app version info JSON");
                _logger.LogInformation("Retry attempt: {RetryCount}", retryCount);
            }

            // It is incremented before the request, so the second call logs "Retry attempt: 1".
            retryCount++;
            ct.ThrowIfCancellationRequested();

            using HttpClient httpClient = new();
            try
            {
                // Passing ct lets the timeout policy cancel the HTTP request while it is in
                // progress.
                string content = await httpClient.GetStringAsync(requestUrl, ct);

                if (string.IsNullOrWhiteSpace(content))
                {
                    _logger.LogError("Downloaded data is empty. Check the download URL: {Url}", requestUrl);
                    // A blank body is not retried; null makes Execute return an empty response.
                    return null;
                }

                _logger.LogInformation("App version info JSON fetched from: {Url}", requestUrl);
                return content;
            }
            catch (HttpRequestException)
            {
                // Let Polly handle retries
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to fetch app version info JSON. URL: {Url}", requestUrl);
                // Non-HTTP failures, such as a cancelled request, are logged and end the fetch
                // without retrying.
                return null;
            }
        }, context, cancellationToken);

        // Parse the JSON content
        return string.IsNullOrWhiteSpace(jsonContent)
            ? new GetVersionApplicationResponse()
            : ParseVersionInfo(jsonContent);
    }

    /// <summary>
    /// Parse version information from JSON content
    /// </summary>
    /// <param name="jsonContent">JSON content to parse</param>
    /// <returns>GetVersionApplicationResponse with the parsed data</returns>
    private GetVersionApplicationResponse ParseVersionInfo(string jsonContent)
    {
        try
        {
            using JsonDocument document = JsonDocument.Parse(jsonContent);
            var root = document.RootElement;
            // Version fields are read from an "Automatic" object if one exists; otherwise they are
            // read from the root.
            var updates = root.TryGetProperty("Automatic", out var autoUpdates) ? autoUpdates : root;

            // Extract version information
            string latestVersion = updates.TryGetProperty("Version", out var version)
                ? version.GetString() ?? string.Empty
                : string.Empty;

            // Release notes come from the entry for AppLanguage, so {"ReleaseNotes":{"en":"..."}}
            // gives the "en" text.
            string releaseNotes = updates.TryGetProperty("ReleaseNotes", out var notes) &&
                                  notes.TryGetProperty(AppLanguage, out var langNotes)
                ? langNotes.GetString() ?? string.Empty
                : string.Empty;

            string downloadUrl = updates.TryGetProperty("downloadURL", out var url)
                ? url.GetString() ?? string.Empty
                : string.Empty;

            var fileUrlsDictionary = updates.TryGetProperty("fileURLs", out var files)
                ? files.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetString() ?? string.Empty)
                : new Dictionary<string, string>();

            // The OS bounds are always read from the root, even when "Automatic" exists, and only
            // the first array element is used; an empty array makes GetString throw, which ends in
            // the catch below.
            string supportedOSVersionEqgt = root.TryGetProperty("SupportedOSVersionEQGT", out var eqgt)
                ? eqgt.EnumerateArray().FirstOrDefault().GetString() ?? string.Empty
                : string.Empty;

            string supportedOSVersionEqlt = root.TryGetProperty("SupportedOSVersionEQLT", out var eqlt)
                ? eqlt.EnumerateArray().FirstOrDefault().GetString() ?? string.Empty
                : string.Empty;

            var supportedPlatforms = root.TryGetProperty("SupportedPlatforms", out var platforms)
                ? platforms.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetString() ?? string.Empty)
                : new Dictionary<string, string>();

            // If there is no entry assembly or it has no version, this is empty, TryParse fails
            // and the method returns an empty response.
            string currentVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;

            // Parse version strings
            if (System.Version.TryParse(latestVersion, out var newVersion) &&
                System.Version.TryParse(currentVersion, out var oldVersion) &&
                System.Version.TryParse(supportedOSVersionEqgt, out var supportedOsVerGt) &&
                System.Version.TryParse(supportedOSVersionEqlt, out var supportedOsVerLt))
            {
                _logger.LogInformation("Current version: {CurrentVersion}, New version: {NewVersion}",
                    oldVersion, newVersion);

                return new GetVersionApplicationResponse
                {
                    OldVersion = oldVersion,
                    NewVersion = newVersion,
                    Version = new System.Version(newVersion.Major, newVersion.Minor, newVersion.Build),
                    Build = newVersion.Revision.ToString(),
                    FileURL = fileUrlsDictionary.TryGetValue(AppPlatform, out string? value) ? value : string.Empty,
                    DownloadURL = downloadUrl,
                    ReleaseNotesURL = releaseNotes,
                    SupportedOSVersionGT = supportedOsVerGt,
                    SupportedOSVersionLT = supportedOsVerLt
                };
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to parse version info JSON content");
            return new GetVersionApplicationResponse();
        }

        // This is reached when any of the four version strings fails to parse.
        _logger.LogWarning("Failed to parse version information from JSON content");
        return new GetVersionApplicationResponse();
    }

    /// <summary>
    /// Build version check URL with query parameters
    /// </summary>
    private static string BuildVersionCheckUrl()
    {
        // Process info
        string osVersion = Environment.OSVersion.Version.ToString();
        string appVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;

        // The escaped versions keep dots and any other characters safe in the query; AppPlatform
        // and AppLanguage are constants and go in as they are.
        string queryParams = $"?osName=MacOS" +
                         $"&osVersion={Uri.EscapeDataString(osVersion)}" +
                         $"&osPlatform={AppPlatform}" +
                         $"&appVersion={Uri.EscapeDataString(appVersion)}" +
                         $"&appPlatform={AppPlatform}" +
                         $"&appLanguage={AppLanguage}";

        // Final URL
        string platform = "mac";
        // The base URL constant is a format string; "mac" fills its placeholder and then the query
        // string is appended.
        return string.Format(MiraDex.Core.Constants.AppVersionCheckBaseUrl, platform) + queryParams;
    }
}
