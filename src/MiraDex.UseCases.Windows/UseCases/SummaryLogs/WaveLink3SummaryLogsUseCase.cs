/*
 * Writes a text summary of the newest WaveLink3 log under an output root, following the same steps
 * as the WaveCast use case: it checks the Logs directory, lists ObvotoWaveLink_*.log files, takes
 * the last one by name, parses it with WaveLink3LogParser and writes the report. A missing
 * directory or no matching file returns LogFileNotFound; otherwise the summary is written and
 * Success is returned.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.Windows.UseCases.SummaryLogs;

public class WaveLink3SummaryLogsUseCase : IWaveLink3SummaryLogsUseCase
{
    private readonly ILogger<WaveLink3SummaryLogsUseCase> _logger;
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;

    public WaveLink3SummaryLogsUseCase(
        ILogger<WaveLink3SummaryLogsUseCase> logger,
        IDirectorySystem directorySystem,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
    }

    public Task<SummaryLogsResponse> Execute(string outputPath, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Executing WaveLink3 Summary Logs...");
        // Cancellation is checked only here, before any file access; everything after runs
        // synchronously.
        cancellationToken.ThrowIfCancellationRequested();
        string logsDirectory = _fileSystem.PathCombine(outputPath, "AppData", "Obvoto", "WaveLink3", "LocalState", "Logs");
        if (!_directorySystem.Exists(logsDirectory))
        {
            _logger.LogWarning("WaveLink3 logs directory not found: {Path}", logsDirectory);
            return Task.FromResult(SummaryLogsResponse.LogFileNotFound);
        }
        string[] files = _directorySystem.GetFiles(logsDirectory, "ObvotoWaveLink_*.log");
        if (files.Length == 0)
        {
            _logger.LogWarning("No ObvotoWaveLink log files found in: {Path}", logsDirectory);
            return Task.FromResult(SummaryLogsResponse.LogFileNotFound);
        }

        // Ordinal sort of file names; the last one is taken as newest, which holds only if the
        // suffix after "ObvotoWaveLink_" sorts in time order.
        Array.Sort(files);
        string newestLog = files[^1];
        _logger.LogInformation("Parsing WaveLink3 log: {File}", newestLog);
        string[] lines = _fileSystem.ReadAllText(newestLog).Split('\n');
        var parser = new WaveLink3LogParser();
        parser.Parse(lines);
        string summary = parser.GenerateSummaryText();
        // Every ".log" in the name is replaced, so ObvotoWaveLink_2.log becomes
        // ObvotoWaveLink_2_summary.txt.
        string summaryName = _fileSystem.GetFileName(newestLog).Replace(".log", "_summary.txt");
        // The summary goes one level above Logs, so the *.log search on a later run never picks it
        // up.
        string summaryPath = _fileSystem.PathCombine(outputPath, "AppData", "Obvoto", "WaveLink3", summaryName);
        _fileSystem.CreateFile(summaryPath, summary);
        _logger.LogInformation("WaveLink3 summary written to: {Path}", summaryPath);
        return Task.FromResult(SummaryLogsResponse.Success);
    }
}
