/*
 * Copies every entry directly inside /tmp whose name matches *screenlink* into an Others folder
 * under the output folder. Each entry's attributes decide the target. Files keep their name with
 * spaces removed, while folders are handed to Copy with the Others folder itself as target.
 * Nothing is awaited, and the method returns a completed task.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Plugins.FileManager;

namespace MiraDex.UseCases.MacCatalyst.UseCases.ScreenLink;

public class ScreenLinkLogsUseCase : IScreenLinkLogsUseCase
{
    private const string ScreenLinkDirectoryPath = "/tmp";
    private const string ScreenLinkSearchString = "*screenlink*";
    
    private readonly ILogger<ScreenLinkLogsUseCase> _logger;
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileManager _fileManager;
    private readonly IFileSystem _fileSystem;
    
    public ScreenLinkLogsUseCase(ILogger<ScreenLinkLogsUseCase> logger, IDirectorySystem directorySystem,
        IFileManager fileManager, IFileSystem fileSystem)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileManager = fileManager;
        _fileSystem = fileSystem;
    }

    public Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Screen Link Logs...");
        
        cancellationToken.ThrowIfCancellationRequested();

        // Only the top level of /tmp is searched, so matches inside subfolders are not listed.
        var files = _directorySystem.EnumerateFileSystemEntries(ScreenLinkDirectoryPath, ScreenLinkSearchString, SearchOption.TopDirectoryOnly);
        
        foreach (var file in files)
        {
            var fileAttributesModel = _fileManager.GetAttributes(file);
            // Spaces are removed only from the target name. For example, /tmp/my screenlink.log is
            // copied to <output>/Others/myscreenlink.log.
            var fileName = Path.GetFileName(file).Replace(" ", string.Empty);
            
            var filePath = fileAttributesModel.IsDirectory
                ? $"{output}/Others"
                : $"{output}/Others/{fileName}";
            _fileSystem.Copy(file, filePath);
        }
        
        _logger.LogInformation("Collect Screen Link Logs end!");
        return Task.CompletedTask;
    }
}
