/*
 * Contract for reading a path's attributes, listing a directory's structure, and creating an empty
 * file from another path's attributes.
 */
using MiraDex.Core.Models;

namespace MiraDex.UseCases.MacCatalyst.Plugins.FileManager;

public interface IFileManager
{
    FileAttributesModel GetAttributes(string path);

    /// <summary>
    /// parentPath defaults to an empty string.
    /// </summary>
    IEnumerable<DirectoryStructureModel> GetDirectoryStructure(string directoryPath, string aliasMarker, string parentPath = "");
    void CreateEmptyFile(string destination, string sourceAttributesPath);
}
