/*
 * Asks an update service whether a newer build exists and turns its JSON reply into a
 * GetVersionApplicationResponse. Execute builds a query URL describing the OS, process
 * architecture and current version. It fetches that URL under a Polly policy where a one-minute
 * timeout encloses an endless five-second retry on HttpRequestException, then hands the text to
 * ParseVersionInfo. Any other fetch failure, an empty reply or JSON lacking parseable versions
 * ends in an empty response rather than an exception.
 */
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases.UpdateApplication;
using Polly;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace MiraDex.UseCases.Windows.UseCases.UpdateApplication
{
    public class CheckUpdateUseCase : ICheckUpdateUseCase
    {
        private ILogger<CheckUpdateUseCase> _logger;
        private const string PlatformX64 = "x86_64";
        private const string PlatformArm64 = "arm64";
        private const string AppLanguage = "en";
        private readonly TimeSpan _defaultTimeout;
        private readonly TimeSpan _waitAndRetryTime;

        public CheckUpdateUseCase(
            ILogger<CheckUpdateUseCase> logger)
        {
            _logger = logger;
            _defaultTimeout = TimeSpan.FromMinutes(1);
            _waitAndRetryTime = TimeSpan.FromSeconds(5);
        }

        /// <summary>
        /// Only an Arm64 process maps to "arm64"; every other architecture, including 32-bit x86,
        /// reports "x86_64". The value serves both as a URL parameter and as the key into the
        /// reply's fileURLs and SupportedPlatforms.
        /// </summary>
        private static string AppPlatform =>
            RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? PlatformArm64 : PlatformX64;

        public async Task<GetVersionApplicationResponse> Execute(CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Checking if new version is available...");

            cancellationToken.ThrowIfCancellationRequested();

            var timeoutPolicy = Policy.TimeoutAsync(_defaultTimeout);
            // This retries only HttpRequestException and never stops on its own; the enclosing
            // timeout is what ends the loop.
            var retryPolicy = Policy<string>.Handle<HttpRequestException>()
                .WaitAndRetryForeverAsync(_ => _waitAndRetryTime);

            // The timeout is outermost, so its one minute covers all attempts and waits together,
            // not each attempt separately.
            var policyWrap = timeoutPolicy.WrapAsync(retryPolicy);

            var context = new Context("Policy Timeout After n Minutes");
            // Captured by the delegate and incremented per attempt, so the second attempt logs
            // retry 1.
            var retryCount = 0;
            var requestUrl = BuildVersionCheckUrl();

            var jsonContent = await policyWrap.ExecuteAsync(async (_, ct) =>
            {
                if (retryCount > 0)
                {
                    _logger.LogInformation("Retrying to fetch app version info JSON");
                    _logger.LogInformation("Retry attempt: {RetryCount}", retryCount);
                }

                retryCount++;

                // ct is the token Polly passes in, which carries both the caller's cancellation
                // and the timeout.
                ct.ThrowIfCancellationRequested();

                using var httpClient = new HttpClient();
                try
                {
                    var content = await httpClient.GetStringAsync(requestUrl, ct);

                    if (string.IsNullOrWhiteSpace(content))
                    {
                        _logger.LogError("Downloaded data is empty. Check the download URL: {Url}", requestUrl);
                        return null;
                    }

                    _logger.LogInformation("App version info JSON fetched from: {Url}", requestUrl);
                    return content;
                }
                catch (HttpRequestException)
                {
                    // Rethrowing hands network and status errors back to the retry policy. Every
                    // other exception is logged and becomes a null result that ends the loop.
                    throw;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to fetch app version info JSON. URL: {Url}", requestUrl);
                    return null;
                }
            }, context, cancellationToken);

            return string.IsNullOrWhiteSpace(jsonContent) ? new GetVersionApplicationResponse() : ParseVersionInfo(jsonContent);
        }

        /// <summary>
        /// Version, ReleaseNotes, downloadURL and fileURLs are read from an "Automatic" object when
        /// present, otherwise from the root; the OS bounds and platforms always come from the root.
        /// A result is built only when the reply version, the running entry assembly's version and
        /// both OS bounds all parse as System.Version; otherwise a warning is logged. Malformed
        /// JSON, non-string values given to GetString and duplicate names in the two object maps
        /// throw into the catch, which also yields an empty response.
        /// </summary>
        private GetVersionApplicationResponse ParseVersionInfo(string jsonContent)
        {
            try
            {
                using var document = JsonDocument.Parse(jsonContent);
                var root = document.RootElement;

                // Navigate to "Automatic" section
                var automaticUpdateSection = root.TryGetProperty("Automatic", out var automatic)
                    ? automatic
                    : root;

                // Get basic version info from Automatic section
                var newVersionString = automaticUpdateSection.TryGetProperty("Version", out var version)
                    ? version.GetString() ?? string.Empty
                    : string.Empty;

                // Only the "en" entry of ReleaseNotes is used; a missing object or language gives
                // an empty string.
                var releaseNotes = automaticUpdateSection.TryGetProperty("ReleaseNotes", out var notes) &&
                                  notes.TryGetProperty(AppLanguage, out var notesValue)
                    ? notesValue.GetString() ?? string.Empty
                    : string.Empty;

                var downloadURL = automaticUpdateSection.TryGetProperty("downloadURL", out var downloadUrl)
                    ? downloadUrl.GetString() ?? string.Empty
                    : string.Empty;

                var fileURLs = automaticUpdateSection.TryGetProperty("fileURLs", out var fileUrls)
                    ? fileUrls.EnumerateObject()
                        .ToDictionary(p => p.Name, p => p.Value.GetString() ?? string.Empty)
                    : new Dictionary<string, string>();

                // Only the first array element is read. An empty array yields
                // default(JsonElement), whose GetString throws into the catch.
                var supportedOSVersionGT = root.TryGetProperty("SupportedOSVersionEQGT", out var osVersionGT)
                    ? osVersionGT.EnumerateArray().FirstOrDefault().GetString() ?? string.Empty
                    : string.Empty;

                var supportedOSVersionLT = root.TryGetProperty("SupportedOSVersionEQLT", out var osVersionLT)
                    ? osVersionLT.EnumerateArray().FirstOrDefault().GetString() ?? string.Empty
                    : string.Empty;

                var supportedPlatforms = root.TryGetProperty("SupportedPlatforms", out var platforms)
                    ? platforms.EnumerateObject()
                        .ToDictionary(p => p.Name, p => p.Value.GetString() ?? string.Empty)
                    : new Dictionary<string, string>();

                // Without an entry assembly or version this is empty, so the parse below fails and
                // the warning path returns.
                var oldVersionString = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;

                if (System.Version.TryParse(newVersionString, out var newVersion) &&
                    System.Version.TryParse(oldVersionString, out var oldVersion) &&
                    System.Version.TryParse(supportedOSVersionGT, out var supportedOSVersionGTVersion) &&
                    System.Version.TryParse(supportedOSVersionLT, out var supportedOSVersionLTVersion))
                {
                    _logger.LogInformation("Current version: {CurrentVersion}, New version: {NewVersion}",
                        oldVersion, newVersion);

                    return new GetVersionApplicationResponse
                    {
                        OldVersion = oldVersion,
                        NewVersion = newVersion,
                        Version = new System.Version(newVersion.Major, newVersion.Minor, newVersion.Build),
                        Build = newVersion.Revision.ToString(),
                        FileURL = fileURLs.TryGetValue(AppPlatform, out var fileURL) ? fileURL : string.Empty,
                        DownloadURL = downloadURL,
                        ReleaseNotesURL = releaseNotes,
                        SupportedOSVersionGT = supportedOSVersionGTVersion,
                        SupportedOSVersionLT = supportedOSVersionLTVersion,
                        SupportedPlatforms = supportedPlatforms.Values
                            .FirstOrDefault(v => v.Equals(AppPlatform, StringComparison.OrdinalIgnoreCase)) ?? string.Empty
                    };
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to parse version info JSON content");
                return new GetVersionApplicationResponse();
            }

            _logger.LogWarning("Failed to parse version information from JSON content");
            return new GetVersionApplicationResponse();
        }

        private static string BuildVersionCheckUrl()
        {
            var osVersion = Environment.OSVersion.Version.ToString();
            var formattedOsVersion = Uri.EscapeDataString(osVersion);

            var appVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;

            var queryParams = "?osName=Windows" +
                              $"&osVersion={formattedOsVersion}&osPlatform={AppPlatform}&appVersion={Uri.EscapeDataString(appVersion)}&appPlatform={AppPlatform}&appLanguage={AppLanguage}";

            return string.Format(MiraDex.Core.Constants.AppVersionCheckBaseUrl, "windows") + queryParams;
        }
    }
}
