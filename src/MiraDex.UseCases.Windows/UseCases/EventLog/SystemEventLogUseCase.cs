/*
 * Exports selected events from the Windows System log to EventLogSystem.evtx in the output folder.
 * It builds an XPath filter that keeps only the last seven days and a fixed list of event IDs, and
 * passes it with the log name and target path to IEventLog for the export. Cancellation is checked
 * once, before the export.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.Common;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.UseCases.Windows.UseCases.EventLog
{
    public class SystemEventLogUseCase
        : ISystemEventLogUseCase
    {
        private const int NumberDaysToQuery = 7;
        private const string EventLogSystemFileName = "EventLogSystem.evtx";

        private readonly IEventLog _eventLog;
        private readonly IFileSystem _fileSystem;
        private readonly ILogger<SystemEventLogUseCase> _logger;

        public SystemEventLogUseCase(
            ILogger<SystemEventLogUseCase> logger,
            IEventLog eventLog,
            IFileSystem fileSystem)
        {
            _logger = logger;

            _eventLog = eventLog;
            _fileSystem = fileSystem;
        }

        public Task<SystemEventLogResponse> Collect(string output, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Collect System Event Log...");

            cancellationToken.ThrowIfCancellationRequested();

            var filePath = _fileSystem.PathCombine(output, EventLogSystemFileName);
            // Seven days before the current local time; it is formatted below to the second, with
            // no offset.
            var dateQuery = DateTime.Now - TimeSpan.FromDays(NumberDaysToQuery);
            // The filter is split over several string pieces; joined, it reads "*[System[(time
            // test) and (ID test)]]", and the closing brackets in the last piece must stay in step
            // with the opening ones.
            var xpathQuery = "*[System" +
                             $"[(TimeCreated/@SystemTime >= \"{dateQuery:yyyy-MM-ddTHH:mm:ss}\") " +
                             "and (EventID=1 or EventID=41 or EventID=42 or EventID=1074 or EventID=6006 or EventID=6008 or EventID=4608 or EventID=4609)" +
                             "]]";

            _eventLog.ExportLogAndMessages("System", PathTypeEnum.LogName, xpathQuery, filePath);

            _logger.LogInformation("Collect System Event Log end!");

            return Task.FromResult(SystemEventLogResponse.Success);
        }
    }
}
