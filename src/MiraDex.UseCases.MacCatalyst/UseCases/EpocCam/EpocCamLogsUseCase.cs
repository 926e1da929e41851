/*
 * Copies entries from /tmp whose names match a wildcard pattern into an Others folder under the
 * output path. Collect enumerates only the top level of /tmp and asks the file manager whether
 * each entry is a directory. A directory is copied into Others itself, while a file is copied to
 * Others/<name with spaces removed>. No existence check is made, and the task completes after the
 * loop.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Plugins.FileManager;

namespace MiraDex.UseCases.MacCatalyst.UseCases.EpocCam;

public class EpocCamLogsUseCase : IEpocCamLogsUseCase
{
    private const string EpocCamDirectoryPath = "/tmp";
    /// <summary>
    /// The wildcards on both sides match the term anywhere in the entry name.
    /// </summary>
    private const string EpocCamSearchString = "*epoccam*";

    private readonly ILogger<EpocCamLogsUseCase> _logger;
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileManager _fileManager;
    private readonly IFileSystem _fileSystem;

    public EpocCamLogsUseCase(ILogger<EpocCamLogsUseCase> logger, IDirectorySystem directorySystem,
        IFileManager fileManager, IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileManager = fileManager;
        _fileSystem = fileSystem;
    }

    public Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect EpocCam Logs...");
        cancellationToken.ThrowIfCancellationRequested();

        var epocCamLogFiles = _directorySystem.EnumerateFileSystemEntries(EpocCamDirectoryPath, EpocCamSearchString,
            SearchOption.TopDirectoryOnly);

        foreach (var epocCamLogFile in epocCamLogFiles)
        {
            var attributes = _fileManager.GetAttributes(epocCamLogFile);
            var fileName = Path.GetFileName(epocCamLogFile).Replace(" ", string.Empty);
            // For a directory, Copy is given the Others folder as its target; for a file it gets a
            // full target path. For example, a name "a b.log" becomes "{output}/Others/ab.log".
            var targetDirectoryPath = attributes.IsDirectory
                ? $"{output}/Others"
                : $"{output}/Others/{fileName}";

            _fileSystem.Copy(epocCamLogFile, targetDirectoryPath);
        }

        _logger.LogInformation("Collect EpocCam Logs end!");
        return Task.CompletedTask;
    }

}
