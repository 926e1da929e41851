/*
 * Finds the Studio log folder under the output path, picks the newest ObvotoStudio_*.log file,
 * parses it with StudioLogParser and writes a text summary. A missing folder or no matching file
 * returns LogFileNotFound without writing anything. All work runs synchronously, so the returned
 * task is already completed. Cancellation is checked only once, before any file access.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MiraDex.UseCases.Windows.UseCases.SummaryLogs;

public class StudioSummaryLogsUseCase : IStudioSummaryLogsUseCase
{
	private readonly ILogger<StudioSummaryLogsUseCase> _logger;
	private readonly IDirectorySystem _directorySystem;
	private readonly IFileSystem _fileSystem;

	public StudioSummaryLogsUseCase(
		ILogger<StudioSummaryLogsUseCase> logger,
		IDirectorySystem directorySystem,
		IFileSystem fileSystem)
	{
		_logger = logger;
		_directorySystem = directorySystem;
		_fileSystem = fileSystem;
	}

	public Task<SummaryLogsResponse> Execute(string outputPath, CancellationToken cancellationToken = default)
	{
		_logger.LogInformation("Executing Studio Summary Logs...");

		cancellationToken.ThrowIfCancellationRequested();

		var logsDir = _fileSystem.PathCombine(outputPath, "AppData", "Obvoto", "Studio", "LocalState", "Logs");

		if (!_directorySystem.Exists(logsDir))
		{
			_logger.LogWarning("Studio logs directory not found: {Path}", logsDir);
			return Task.FromResult(SummaryLogsResponse.LogFileNotFound);
		}

		var allLogs = _directorySystem.GetFiles(logsDir, "ObvotoStudio_*.log");
		if (allLogs.Length == 0)
		{
			_logger.LogWarning("No ObvotoStudio log files found in: {Path}", logsDir);
			return Task.FromResult(SummaryLogsResponse.LogFileNotFound);
		}

		Array.Sort(allLogs); // ascending alpha == chronological for this naming scheme
		var selectedLog = allLogs[allLogs.Length - 1]; // last is most recent

		_logger.LogInformation("Parsing Studio log: {File}", selectedLog);

		// Splitting on '\n' alone leaves a trailing '\r' on each line of a file with CRLF line
		// endings.
		var lines = _fileSystem.ReadAllText(selectedLog).Split('\n');

		var parser = new StudioLogParser();
		parser.Parse(lines);

		var summaryText = parser.GenerateSummaryText();

		// Replace swaps every ".log" in the name, so "ObvotoStudio_1.log" becomes
		// "ObvotoStudio_1_summary.txt". The summary is written to the Studio folder, one level
		// above Logs.
		var outputFileName = _fileSystem.GetFileName(selectedLog).Replace(".log", "_summary.txt");
		var outputFile = _fileSystem.PathCombine(outputPath, "AppData", "Obvoto", "Studio", outputFileName);

		_fileSystem.CreateFile(outputFile, summaryText);

		_logger.LogInformation("Studio summary written to: {Path}", outputFile);

		return Task.FromResult(SummaryLogsResponse.Success);
	}
}
