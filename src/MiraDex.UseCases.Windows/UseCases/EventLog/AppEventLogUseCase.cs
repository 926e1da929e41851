/*
 * Exports recent events from the Windows Application log to EventLogApp.evtx in the output folder.
 * It builds an XPath filter covering the last seven days and certain event levels, then hands the
 * log name, filter and target path to IEventLog, which does the export. Cancellation is checked
 * once, before the export starts.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.Common;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.UseCases.Windows.UseCases.EventLog
{
    public class AppEventLogUseCase
        : IAppEventLogUseCase
    {
        /// <summary>
        /// Length of the look-back window, in days, counted back from the current local time.
        /// </summary>
        private const int NumberDaysToQuery = 7;
        private const string EventLogAppFileName = "EventLogApp.evtx";

        private readonly IEventLog _eventLog;
        private readonly IFileSystem _fileSystem;
        private readonly ILogger<AppEventLogUseCase> _logger;

        public AppEventLogUseCase(
            ILogger<AppEventLogUseCase> logger,
            IEventLog eventLog,
            IFileSystem fileSystem)
        {
            _logger = logger;

            _eventLog = eventLog;
            _fileSystem = fileSystem;
        }

        public Task<AppEventLogResponse> Collect(string output, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Collect Application Event Log...");

            cancellationToken.ThrowIfCancellationRequested();

            var filePath = _fileSystem.PathCombine(output, EventLogAppFileName);
            // The cut-off is taken from the local clock and written to the second in the
            // yyyy-MM-ddTHH:mm:ss form, with no offset.
            var dateQuery = DateTime.Now - TimeSpan.FromDays(NumberDaysToQuery);
            // Keeps events whose Level is 1, 2, 3 or 5, so Level 4 events are left out; both tests
            // must hold for an event to be exported.
            var xpathQuery = $"*[System[(TimeCreated/@SystemTime >= \"{dateQuery:yyyy-MM-ddTHH:mm:ss}\") and (Level=1 or Level=2 or Level=3 or Level=5)]]";

            // PathTypeEnum.LogName marks "Application" as a log name, not a file path.
            _eventLog.ExportLogAndMessages("Application", PathTypeEnum.LogName, xpathQuery, filePath);

            _logger.LogInformation("Collect Application Event Log end!");

            return Task.FromResult(AppEventLogResponse.Success);
        }
    }
}
