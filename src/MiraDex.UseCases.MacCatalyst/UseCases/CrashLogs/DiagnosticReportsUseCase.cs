/*
 * Copies reports from the system-wide DiagnosticReports directory into {output}/crashLogs, keeping
 * only entries whose path contains a keyword from Constants.FilesNeedToCollect. Entries are listed
 * recursively, filtered lazily, checked as files and copied flat by name. A missing directory only
 * logs a warning.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Common;
namespace MiraDex.UseCases.MacCatalyst.UseCases.CrashLogs;

public class DiagnosticReportsUseCase : IDiagnosticReportsUseCase
{
    private const string DiagnosticReportsDirectoryPath = "/Library/Logs/DiagnosticReports/";
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<DiagnosticReportsUseCase> _logger;
    public DiagnosticReportsUseCase(ILogger<DiagnosticReportsUseCase> logger,
        IDirectorySystem directorySystem,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
    }

    public Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Diagnostic Reports...");
        cancellationToken.ThrowIfCancellationRequested();
        var diagnosticReportsDirectoryPath = _fileSystem.ResolvePath(DiagnosticReportsDirectoryPath);

        // check path exists
        if (!_directorySystem.Exists(diagnosticReportsDirectoryPath))
        {
            _logger.LogWarning("Not found directory: {DiagnosticReportsDirectoryPath}", diagnosticReportsDirectoryPath);
            return Task.CompletedTask;
        }

        // read all file
        var filePaths = _directorySystem.EnumerateFileSystemEntries(diagnosticReportsDirectoryPath, "*", SearchOption.AllDirectories).ToList();
        // filter file contain keyword
        var filteredFilePaths = filePaths.Where(filePath => Constants.FilesNeedToCollect.Any(keyword => filePath.ToLowerInvariant().Contains(keyword)));

        // collect diagnostic report files
        foreach (var filePath in filteredFilePaths)
        {
            // The filter runs as the loop pulls entries. Each full path is lowercased and tested
            // against every keyword, so a keyword in a folder name keeps all files below it; with
            // keyword foo, /x/FooApp/a.crash matches. A keyword containing uppercase letters can
            // never match.
            if (!_fileSystem.Exists(filePath))
            {
                // Entries come from a file-system listing, so one the file check rejects is logged
                // and skipped without ending the loop.
                _logger.LogWarning("File not found: {FilePath}", filePath);
                continue;
            }
            var fileName = _fileSystem.GetFileName(filePath);
            // The destination is flat, so same-named reports from different subfolders map to a
            // single path in crashLogs.
            _fileSystem.Copy(filePath, $"{output}/crashLogs/{fileName}");
        }
        _logger.LogInformation("Collect Diagnostic Reports end!");
        return Task.CompletedTask;
    }
}
