/*
 * Copies crash reports from the CrashReporter log folder into a crashLogs folder under the output
 * path. Collect resolves the folder path and returns NotFoundDirectory if it is absent. Otherwise
 * it enumerates every entry recursively and keeps those whose lowercased path contains any keyword
 * from Constants.FilesNeedToCollect. Each kept entry that the file system reports as existing is
 * copied by its file name alone, so the subfolder layout is flattened.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Common;

namespace MiraDex.UseCases.MacCatalyst.UseCases.CrashLogs;

public class CrashReporterUseCase : ICrashReporterUseCase
{
    private const string CrashReporterDirectoryPath = "/Library/Logs/CrashReporter/";

    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<CrashReporterUseCase> _logger;

    public CrashReporterUseCase(ILogger<CrashReporterUseCase> logger, IDirectorySystem directorySystem,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
    }

    public Task<CrashReporterResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Crash Reporter...");
        cancellationToken.ThrowIfCancellationRequested();

        var directoryPath = _fileSystem.ResolvePath(CrashReporterDirectoryPath);
        if (!_directorySystem.Exists(directoryPath))
        {
            _logger.LogWarning("Directory not found: {CrashReporterDirectoryPath}", directoryPath);
            return Task.FromResult(CrashReporterResponse.NotFoundDirectory);
        }

        // Only the path is lowercased, so a keyword must itself be lowercase to match; with
        // keyword "crash", "/x/MyCrash.ips" matches but a keyword "Crash" would never match.
        var filePaths = _directorySystem.EnumerateFileSystemEntries(directoryPath, "*", SearchOption.AllDirectories).ToList()
            .Where(filePath => Constants.FilesNeedToCollect.Any(keyword => filePath.ToLowerInvariant().Contains(keyword)))
            .ToList();

        foreach (var crashFile in filePaths)
        {
            // An entry that fails the file check is logged and skipped, so one missing entry does
            // not stop the remaining copies.
            if (!_fileSystem.Exists(crashFile))
            {
                _logger.LogWarning("File not found: {FilePath}", crashFile);
                continue;
            }

            var file = _fileSystem.GetFileName(crashFile);
            // The target is built from the bare file name, so two reports with the same name in
            // different subfolders map to the same target path.
            _fileSystem.Copy(crashFile, $"{output}/crashLogs/{file}");
        }

        _logger.LogInformation("Collect Crash Reporter end!");
        return Task.FromResult(CrashReporterResponse.Success);
    }

}
