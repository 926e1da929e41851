/*
 * Exports the last day of events from the AppX packaging operational event log to
 * AppxPackagingOM.evtx in the output folder. A time-only XPath filter is built and handed, with
 * the channel name and target path, to IEventLog, which writes the file. Cancellation is checked
 * only once, at the start.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.Common;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.UseCases.Windows.UseCases.EventLog
{
    public class AppxPackagingOMUseCase
        : IAppxPackagingOMUseCase
    {
        private const int NumberDaysToQuery = 1;
        private const string AppxPackagingOMFileName = "AppxPackagingOM.evtx";

        private readonly IEventLog _eventLog;
        private readonly IFileSystem _fileSystem;
        private readonly ILogger<AppxPackagingOMUseCase> _logger;

        public AppxPackagingOMUseCase(
            ILogger<AppxPackagingOMUseCase> logger,
            IEventLog eventLog,
            IFileSystem fileSystem)
        {
            _logger = logger;

            _eventLog = eventLog;
            _fileSystem = fileSystem;
        }

        public Task<AppxPackagingOMResponse> Collect(string output, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Collect AppX Packaging OM Event Log...");

            cancellationToken.ThrowIfCancellationRequested();

            var filePath = _fileSystem.PathCombine(output, AppxPackagingOMFileName);

            // The cut-off is one day before the current local time.
            var dateQuery = DateTime.Now - TimeSpan.FromDays(NumberDaysToQuery);
            // Converting to UTC first and using the "o" round-trip format gives a timestamp with a
            // trailing Z; no level or ID filter is applied.
            var xpathQuery = $"*[System[TimeCreated[@SystemTime >= '{dateQuery.ToUniversalTime():o}']]]";

            _eventLog.ExportLogAndMessages("Microsoft-Windows-AppxPackaging/Operational", PathTypeEnum.LogName, xpathQuery, filePath);

            _logger.LogInformation("Collect AppX Packaging OM Log end!");

            // Success is returned whenever the export call does not throw.
            return Task.FromResult(AppxPackagingOMResponse.Success);
        }
    }
}
