/*
 * Builds a plain-text SystemInfo.log in the given folder from two sources. The first is the trace
 * output captured while the system-information dump runs; the second is a version list of matching
 * applications read from the registry. Both are appended to one StringBuilder in that order, and
 * the file is written in a single call. The result is Success only if the file exists afterwards,
 * and the method runs synchronously, returning an already completed task.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.PluginInterfaces;
using System.Text;
using static MiraDex.UseCases.Windows.BaseClasses.Log;

namespace MiraDex.UseCases.Windows.UseCases.SystemInfo
{
    public class SystemInfoLogUseCase : ISystemInfoLogUseCase
    {
        private const string TerraTecHomeCinemaAppName = "TerraTec Home Cinema";
        private readonly IFileSystem _fileSystem;
        private readonly ILogger<SystemInfoLogUseCase> _logger;
        private readonly IRegistrySystem _registrySystem;
        private readonly ISystemInformation _systemInformation;

        public SystemInfoLogUseCase(
            IFileSystem fileSystem,
            ILogger<SystemInfoLogUseCase> logger,
            ISystemInformation systemInformation,
            IRegistrySystem registrySystem)
        {
            _fileSystem = fileSystem;
            _logger = logger;
            _systemInformation = systemInformation;
            _registrySystem = registrySystem;
        }

        public Task<SystemInfoLogResponse> Collect(string output, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Collect System Info Log...");

            cancellationToken.ThrowIfCancellationRequested();

            output = _fileSystem.PathCombine(output, "SystemInfo.log");
            var sb = new StringBuilder();

            // The trace level is ignored. Each newline inside the text gains a preceding carriage
            // return, so on Windows "a\r\nb" becomes "a\r\r\nb", and AppendLine then ends the
            // entry.
            TraceRawDelegate trcDelegate= (level, text) =>
            {
                text = text.Replace(Environment.NewLine, "\r" + Environment.NewLine);
                sb.AppendLine(text);
            };

            _logger.LogInformation("Create System Info Log file " + output);

            // The handler is attached only around DumpSystemInfo, so only traces raised on the
            // shared Log instance during that call land in the buffer.
            Instance.OnTraceRaw += trcDelegate;
            _systemInformation.DumpSystemInfo("Obvoto Windows Reporter", true);
            Instance.OnTraceRaw -= trcDelegate;

            var installedApps = _registrySystem.ReadRegistryApplications();

            // On a 64-bit OS the second read (flag true) is appended to the first list, so an
            // application returned by both reads is listed twice.
            if (Environment.Is64BitOperatingSystem)
                installedApps.AddRange(_registrySystem.ReadRegistryApplications(true));

            var first = true;
            // Publisher is matched as a case-sensitive substring, while the name must be exactly
            // equal.
            foreach (var appInfo in installedApps.Where(appInfo =>
                         appInfo.Publisher.Contains("Obvoto") ||
                         appInfo.Name == TerraTecHomeCinemaAppName))
            {
                // The header is written once, before the first match; with no matching application
                // the whole section is absent.
                if (first)
                {
                    sb.AppendLine("Software Versions:");
                    first = false;
                }

                sb.AppendLine("--------------------------------------------------------------------------------");
                sb.AppendLine(appInfo.Name);
                sb.AppendLine("    Version " + appInfo.Version);
            }

            var content = sb.ToString();
            _fileSystem.CreateFile(output, content);

            if (_fileSystem.Exists(output))
            {
                _logger.LogInformation("Collect System Info Log end!");
                return Task.FromResult(SystemInfoLogResponse.Success);
            }

            _logger.LogWarning("SystemInfo.log not created");
            return Task.FromResult(SystemInfoLogResponse.FileCreatedFailed);
        }
    }
}
