/*
 * Copies the current user's CrashReporter logs into {output}/crashLogs. The directory plugin lists
 * every entry under the resolved folder recursively, a keyword filter from
 * Constants.FilesNeedToCollect narrows them, and the file plugin checks, names and copies each
 * survivor. If the folder is absent, only a warning is logged.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Common;
namespace MiraDex.UseCases.MacCatalyst.UseCases.CrashLogs;

public class UserCrashReporterUseCase : IUserCrashReporterUseCase
{
    private const string UserCrashReporterDirectoryPath = "~/Library/Logs/CrashReporter/";
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<UserCrashReporterUseCase> _logger;

    public UserCrashReporterUseCase(ILogger<UserCrashReporterUseCase> logger,
        IDirectorySystem directorySystem,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
    }


    public Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect User Crash Reporter...");
        cancellationToken.ThrowIfCancellationRequested();
        // The ~-prefixed constant is resolved once, and that result feeds both the directory check
        // and the listing.
        var userCrashReporterDirectoryPath = _fileSystem.ResolvePath(UserCrashReporterDirectoryPath);

        // check path exists
        if (!_directorySystem.Exists(userCrashReporterDirectoryPath))
        {
            _logger.LogWarning("Not found directory: {UserCrashReporterDirectoryPath}", userCrashReporterDirectoryPath);
            return Task.CompletedTask;
        }

        // read all file
        var filePaths = _directorySystem.EnumerateFileSystemEntries(userCrashReporterDirectoryPath, "*", SearchOption.AllDirectories).ToList();
        // filter file contain keyword
        var filteredFilePaths = filePaths.Where(filePath => Constants.FilesNeedToCollect.Any(keyword => filePath.ToLowerInvariant().Contains(keyword)));

        // collect crash reporter files
        foreach (var filePath in filteredFilePaths)
        {
            // check file exist
            if (!_fileSystem.Exists(filePath))
            {
                // The keyword filter is evaluated lazily here, per entry. It matches against the
                // whole lowercased path, not just the file name, so for keyword foo both
                // /x/foo.log and /x/FOO/bar.log pass; keywords with uppercase letters never match.
                _logger.LogWarning("File not found: {FilePath}", filePath);
                // A failed file check skips only this entry, and the remaining entries are still
                // processed.
                continue;
            }

            var fileName = _fileSystem.GetFileName(filePath);
            // The DiagnosticReports collectors copy into the same crashLogs folder, so a file name
            // found in several sources or subfolders targets one destination path.
            _fileSystem.Copy(filePath, $"{output}/crashLogs/{fileName}");
        }

        _logger.LogInformation("Collect User Crash Reporter end!");
        return Task.CompletedTask;
    }
}
