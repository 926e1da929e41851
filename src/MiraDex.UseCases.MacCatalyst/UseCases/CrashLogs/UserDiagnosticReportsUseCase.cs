/*
 * Copies keyword-matching crash and diagnostic reports from the user's DiagnosticReports folder
 * into {output}/crashLogs. The resolved folder is checked, listed recursively, and filtered by
 * Constants.FilesNeedToCollect, and each remaining entry is checked as a file and copied under its
 * bare name. If the folder is missing, the method logs a warning and returns early.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Common;
namespace MiraDex.UseCases.MacCatalyst.UseCases.CrashLogs;

public class UserDiagnosticReportsUseCase : IUserDiagnosticReportsUseCase
{
    private const string UserDiagnosticReportsDirectoryPath = "~/Library/Logs/DiagnosticReports/";
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<UserDiagnosticReportsUseCase> _logger;

    public UserDiagnosticReportsUseCase(ILogger<UserDiagnosticReportsUseCase> logger,
        IDirectorySystem directorySystem,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
    }

    public Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect User Diagnostic Reports...");
        cancellationToken.ThrowIfCancellationRequested();
        // Resolution of the ~-prefixed constant happens before the directory check, and the
        // listing reuses the same resolved path.
        var userDiagnosticReportsDirectoryPath = _fileSystem.ResolvePath(UserDiagnosticReportsDirectoryPath);

        // check path exists
        if (!_directorySystem.Exists(userDiagnosticReportsDirectoryPath))
        {
            _logger.LogWarning("Not found directory: {UserDiagnosticReportsDirectoryPath}", userDiagnosticReportsDirectoryPath);
            return Task.CompletedTask;
        }

        // read all file
        var filePaths = _directorySystem.EnumerateFileSystemEntries(userDiagnosticReportsDirectoryPath, "*", SearchOption.AllDirectories).ToList();
        // filter file contain keyword
        var filteredFilePaths = filePaths.Where(filePath => Constants.FilesNeedToCollect.Any(keyword => filePath.ToLowerInvariant().Contains(keyword)));
        // collect diagnostic report files
        foreach (var filePath in filteredFilePaths)
        {
            // check file exist
            if (!_fileSystem.Exists(filePath))
            {
                // The filter runs lazily during iteration. Each full path is lowercased, then
                // checked for containing any keyword, so a match in a parent folder name keeps
                // every file under it; with keyword foo, /r/Foo/z.ips passes. Keywords with
                // uppercase letters cannot match.
                _logger.LogWarning("File not found: {FilePath}", filePath);
                // An entry that fails the file check is logged and skipped rather than aborting
                // the collection.
                continue;
            }

            var fileName = _fileSystem.GetFileName(filePath);
            // Subfolder structure is dropped: a/z.ips and b/z.ips both target
            // {output}/crashLogs/z.ips, the same folder the other crash-log collectors write to.
            _fileSystem.Copy(filePath, $"{output}/crashLogs/{fileName}");
        }
        _logger.LogInformation("Collect User Diagnostic Reports end!");
        return Task.CompletedTask;
    }
}
