/*
 * Copies every .ips entry under the system-wide Retired diagnostic reports directory, subfolders
 * included, into a crashLogs folder under the output directory. The directory plugin checks the
 * root and lists entries, while the file plugin resolves the root, checks each entry, takes its
 * name and copies it. A missing root logs a warning and completes.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
namespace MiraDex.UseCases.MacCatalyst.UseCases.CrashLogs;

public class DiagnosticReportsRetiredUseCase : IDiagnosticReportsRetiredUseCase
{
    private const string DiagnosticReportsRetiredDirectoryPath = "/Library/Logs/DiagnosticReports/Retired";
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<DiagnosticReportsRetiredUseCase> _logger;
    public DiagnosticReportsRetiredUseCase(ILogger<DiagnosticReportsRetiredUseCase> logger,
        IDirectorySystem directorySystem,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
    }

    public Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Diagnostic Reports Retired...");
        cancellationToken.ThrowIfCancellationRequested();

        var diagnosticReportRetiredDirectoryPath = _fileSystem.ResolvePath(DiagnosticReportsRetiredDirectoryPath);

        // check path exists
        if (!_directorySystem.Exists(diagnosticReportRetiredDirectoryPath))
        {
            _logger.LogWarning("Not found directory: {DiagnosticReportsRetiredDirectoryPath}", diagnosticReportRetiredDirectoryPath);
            return Task.CompletedTask;
        }

        // The *.ips pattern selects report entries at any depth, and ToList takes the listing once
        // before any copying starts.
        var filePaths = _directorySystem.EnumerateFileSystemEntries(diagnosticReportRetiredDirectoryPath, "*.ips", SearchOption.AllDirectories).ToList();

        // collect diagnostic report files
        foreach (var filePath in filePaths)
        {
            // The listing returns file-system entries rather than only files, so each entry is
            // checked as a file first. One that fails the check is logged and skipped, and the
            // loop continues.
            if (!_fileSystem.Exists(filePath))
            {
                _logger.LogWarning("File not found: {FilePath}", filePath);
                continue;
            }
            var fileName = _fileSystem.GetFileName(filePath);
            // Subfolders are flattened: Retired/a/x.ips and Retired/b/x.ips both target
            // {output}/crashLogs/x.ips.
            _fileSystem.Copy(filePath, $"{output}/crashLogs/{fileName}");
        }

        _logger.LogInformation("Collect Diagnostic Reports Retired end!");
        return Task.CompletedTask;
    }
}
