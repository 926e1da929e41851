/*
 * Writes a text listing of the permissions of every entry under the ~/Movies library folder.
 * Collect resolves the path and asks the file manager for the directory structure, passing a
 * marker string that is then stripped from each returned path. For each entry it reads attributes
 * from the link target when there is one, otherwise from the entry itself. Symbolic links whose
 * target does not exist are skipped. Every other entry becomes one tab-separated line of
 * permissions, group, owner, size and path. All lines go into one file in the output folder and
 * Success is returned; the library folder itself is not checked for existence.
 */
using System.Text;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Plugins.FileManager;

namespace MiraDex.UseCases.MacCatalyst.UseCases.GameCaptureHd;

public class GameCaptureHdLibraryPermissionsUseCase : IGameCaptureHdLibraryPermissionsUseCase
{
    private const string GameCaptureLibraryPermissionsPath = "~/Movies/Game Capture HD Library";
    private const string GameCaptureLibraryPermissionsFileName = "GameCaptureLibraryPermissions.txt";
    /// <summary>
    /// Removed from each AbsolutePath before attributes are read, so the marker never reaches the
    /// listing.
    /// </summary>
    private const string AliasMarker = "@ALIAS@";

    private readonly IFileManager _fileManager;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<GameCaptureHdLibraryPermissionsUseCase> _logger;

    public GameCaptureHdLibraryPermissionsUseCase(ILogger<GameCaptureHdLibraryPermissionsUseCase> logger, IFileSystem fileSystem, IFileManager fileManager)
    {
        _logger = logger;
        _fileSystem = fileSystem;
        _fileManager = fileManager;
    }

    public Task<GameCaptureHdLibraryPermissionsResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Game Capture Library Permissions...");
        cancellationToken.ThrowIfCancellationRequested();

        var directoryPath = _fileSystem.ResolvePath(GameCaptureLibraryPermissionsPath);
        var directoryStructures = _fileManager.GetDirectoryStructure(directoryPath, AliasMarker).ToList();

        var text = new StringBuilder();

        foreach (var directoryStructure in directoryStructures)
        {
            var lineText = new StringBuilder();

            var originalPath = directoryStructure.AbsolutePath.Replace(AliasMarker, string.Empty);
            // When LinkTarget is set, the line describes the target's attributes and path, not
            // those of the link entry.
            var attributes = string.IsNullOrEmpty(directoryStructure.LinkTarget)
                ? _fileManager.GetAttributes(originalPath)
                : _fileManager.GetAttributes(directoryStructure.LinkTarget);

            if (attributes?.IsSymbolicLink == true && !attributes.IsExist)
            {
                _logger.LogWarning("Symbolic link does not exist: {Path}", originalPath);
                continue;
            }

            var symbolicPermissions = attributes.SymbolicPermissions;
            lineText.Append(symbolicPermissions).Append('\t');
            var fileOwnerGroup = attributes.FileGroupOwnerAccountName;
            lineText.Append(fileOwnerGroup).Append('\t');
            var fileOwner = attributes.FileOwnerAccountName;
            lineText.Append(fileOwner).Append('\t');
            var fileSize = attributes.FileSize;
            // Three tabs separate the size from the path column; a line looks like
            // "drwxr-xr-x\tstaff\tuser\t96\t\t\t/path".
            lineText.Append(fileSize).Append("\t\t\t");
            // Aliases get a suffix. An unresolved alias prints the entry's own path, and a
            // resolved one prints the path from its attributes.
            if (attributes.IsAlias)
            {
                if (!attributes.IsExist)
                {
                    lineText.Append($"{originalPath} (alias not resolved)");
                }
                else
                {
                    lineText.Append($"{attributes.Path} (alias)");
                }
            }
            else
            {
                lineText.Append(attributes.Path);
            }

            text.AppendLine(lineText.ToString());
        }

        _fileSystem.CreateFile($"{output}/{GameCaptureLibraryPermissionsFileName}", text.ToString());
        _logger.LogInformation("Collect Game Capture Library Permissions end!");
        return Task.FromResult(GameCaptureHdLibraryPermissionsResponse.Success);
    }

}
