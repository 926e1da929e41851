/*
 * Exports the last day of events from the AppX deployment server's operational event log to
 * AppXDeploymentServer.evtx in the output folder. It builds a time-only XPath filter and passes
 * it, with the log name and target path, to IEventLog for the export. Cancellation is checked
 * once, before any work.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.Common;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.UseCases.Windows.UseCases.EventLog
{
    public class AppXDeploymentServerUseCase
        : IAppXDeploymentServerUseCase
    {
        /// <summary>
        /// One day back from now; unlike the Application and System log collectors, which look back
        /// seven.
        /// </summary>
        private const int NumberDaysToQuery = 1;
        private const string AppXDeploymentServerFileName = "AppXDeploymentServer.evtx";

        private readonly IEventLog _eventLog;
        private readonly IFileSystem _fileSystem;
        private readonly ILogger<AppXDeploymentServerUseCase> _logger;

        public AppXDeploymentServerUseCase(
            ILogger<AppXDeploymentServerUseCase> logger,
            IEventLog eventLog,
            IFileSystem fileSystem)
        {
            _logger = logger;

            _eventLog = eventLog;
            _fileSystem = fileSystem;
        }

        public Task<AppXDeploymentServerUseCaseResponse> Collect(string output, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Collect AppX Deployment Server Logs...");

            cancellationToken.ThrowIfCancellationRequested();

            var filePath = _fileSystem.PathCombine(output, AppXDeploymentServerFileName);

            // DateTime.Now has local kind, so ToUniversalTime shifts it to UTC before it is
            // formatted.
            var dateQuery = DateTime.Now - TimeSpan.FromDays(NumberDaysToQuery);
            // The "o" format gives the ISO 8601 round-trip form, which ends in Z for a UTC value;
            // only time is filtered, so every level and event ID in the window is kept.
            var xpathQuery = $"*[System[TimeCreated[@SystemTime >= '{dateQuery.ToUniversalTime():o}']]]";

            // The channel name contains a slash and is passed as a log name, not as a file path.
            _eventLog.ExportLogAndMessages("Microsoft-Windows-AppXDeploymentServer/Operational", PathTypeEnum.LogName, xpathQuery, filePath);

            _logger.LogInformation("Collect AppX Deployment Server Logs end!");

            return Task.FromResult(AppXDeploymentServerUseCaseResponse.Success);
        }
    }
}
