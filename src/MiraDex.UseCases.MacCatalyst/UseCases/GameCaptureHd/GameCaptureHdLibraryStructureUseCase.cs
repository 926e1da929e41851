/*
 * Mirrors the layout of the ~/Movies library folder into a GameCaptureLibraryStructure folder
 * under the output path, copying the content of .json and .info files only. Collect returns
 * DirectoryNotFound if the folder is missing. Otherwise it walks the structure from the file
 * manager, reading attributes from each entry's link target when it has one. Hidden files are
 * skipped and unresolved aliases are copied as they are. Other links become directories in the
 * mirror, and every remaining file is written through CreateEmptyFile with its source path. Mirror
 * paths are built by removing the library path from the entry path and dropping the first
 * character.
 */
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Plugins.FileManager;

namespace MiraDex.UseCases.MacCatalyst.UseCases.GameCaptureHd;

public class GameCaptureHdLibraryStructureUseCase : IGameCaptureHdLibraryStructureUseCase
{
    private const string GameCaptureLibraryStructurePath = "~/Movies/Game Capture HD Library";
    private const string GameCaptureLibraryStructureDirectoryName = "GameCaptureLibraryStructure";
    private readonly ILogger<GameCaptureHdLibraryStructureUseCase> _logger;
    private readonly IDirectorySystem _directorySystem;
    private readonly IFileSystem _fileSystem;
    private readonly IFileManager _fileManager;

    public GameCaptureHdLibraryStructureUseCase(ILogger<GameCaptureHdLibraryStructureUseCase> logger, IDirectorySystem directorySystem, IFileSystem fileSystem, IFileManager fileManager)
    {
        _logger = logger;
        _directorySystem = directorySystem;
        _fileSystem = fileSystem;
        _fileManager = fileManager;
    }

    public Task<GameCaptureHdLibraryStructureResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Game Capture Library Structure...");
        cancellationToken.ThrowIfCancellationRequested();

        var directoryPath = _fileSystem.ResolvePath(GameCaptureLibraryStructurePath);
        if (!_directorySystem.Exists(directoryPath))
        {
            _logger.LogWarning("Directory not found: {GameCaptureLibraryStructurePath}", directoryPath);
            return Task.FromResult(GameCaptureHdLibraryStructureResponse.DirectoryNotFound);
        }

        var directoryStructures = _fileManager.GetDirectoryStructure(directoryPath, string.Empty).ToList();

        foreach (var directoryStructure in directoryStructures)
        {
            var originalPath = directoryStructure.AbsolutePath;
            var attribute = string.IsNullOrEmpty(directoryStructure.LinkTarget)
                ? _fileManager.GetAttributes(originalPath)
                : _fileManager.GetAttributes(directoryStructure.LinkTarget);

            // Directories get an empty name, so the hidden-file test below applies only to files;
            // the extension is still taken from the full path.
            var fileName = attribute.IsDirectory ? string.Empty : Path.GetFileName(attribute.AbsolutePath);
            var extension = Path.GetExtension(attribute.AbsolutePath);

            if (fileName.StartsWith("."))
            {
                _logger.LogWarning("Skip hidden file: {Path}", originalPath);
                continue;
            }

            // 遇到 Symbolic Link 的情形处理
            if (attribute.IsAlias || attribute.IsSymbolicLink)
            {
                if (attribute is { IsAlias: true, IsExist: false })
                {
                    // Example: with library "/Users/u/Movies/Lib" and entry
                    // "/Users/u/Movies/Lib/A/b", relativePath is "/A/b" and relativeDir is "A/b".
                    var relativePath = originalPath.Replace(directoryPath, string.Empty);
                    var relativeDir = relativePath.Substring(1, relativePath.Length - 1);
                    _fileSystem.Copy(originalPath, $"{output}/{GameCaptureLibraryStructureDirectoryName}/{relativeDir}");
                    continue;
                }

                // A link whose resolved path equals the entry path, or begins with it, is logged
                // and skipped, and nothing is created in the mirror for it.
                if (attribute.AbsolutePath == originalPath)
                {
                    _logger.LogWarning("Symbolic link points to the same folder: {Path}", originalPath);
                    continue;
                }

                if (attribute.AbsolutePath.StartsWith(originalPath))
                {
                    _logger.LogWarning("Symbolic link points to the parent folder: {Path}", originalPath);
                    continue;
                }

                // A link to a file gets a directory at the entry's relative path. For a link to a
                // directory, fileName is empty, so the created path ends in "/".
                if (!attribute.IsDirectory)
                {
                    _directorySystem.Create($"{output}/{GameCaptureLibraryStructureDirectoryName}/{originalPath.Replace(directoryPath, string.Empty).Substring(1, originalPath.Replace(directoryPath, string.Empty).Length - 1)}");
                }
                else
                {
                    _directorySystem.Create($"{output}/{GameCaptureLibraryStructureDirectoryName}/{originalPath.Replace(directoryPath, string.Empty).Substring(1, originalPath.Replace(directoryPath, string.Empty).Length - 1)}/{fileName}");
                }
                continue;
            }

            if (attribute.IsDirectory)
            {
                _directorySystem.Create(attribute.AbsolutePath);
                continue;
            }

            // Example: for entry "/L/A/b.json" with library "/L", "/A/b.json" becomes "A/b.json",
            // removing "b.json" leaves "A/", and the trim gives "A". A file directly under the
            // library gives "".
            var targetRelativePath = originalPath.Replace(directoryPath, string.Empty).Substring(1, originalPath.Replace(directoryPath, string.Empty).Length - 1).Replace(fileName, string.Empty);
            if (targetRelativePath.EndsWith("/"))
            {
                targetRelativePath = targetRelativePath.Substring(0, targetRelativePath.Length - 1);
            }

            if (extension == ".json" || extension == ".info")
            {
                // When targetRelativePath is empty, the path contains "//", which is collapsed, so
                // "out/GameCaptureLibraryStructure//b.json" becomes
                // "out/GameCaptureLibraryStructure/b.json".
                var targetDirectoryPath = $"{output}/{GameCaptureLibraryStructureDirectoryName}/{targetRelativePath}/{fileName}".Replace("//", "/");
                _fileSystem.Copy(attribute.AbsolutePath, targetDirectoryPath);
                continue;
            }
            else
            {
                var targetDirectoryPath = $"{output}/{GameCaptureLibraryStructureDirectoryName}/{targetRelativePath}/{fileName}".Replace("//", "/");
                // The second argument is the link target when there is one, otherwise the entry's
                // own path.
                var upperDirectoryPath = string.IsNullOrEmpty(directoryStructure.LinkTarget) ? originalPath : directoryStructure.LinkTarget;
                _fileSystem.CreateEmptyFile(targetDirectoryPath, upperDirectoryPath);
            }


        }

        _logger.LogInformation("Collect Game Capture Library Structure end!");
        return Task.FromResult(GameCaptureHdLibraryStructureResponse.Success);
    }

}
