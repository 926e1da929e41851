using MiraDex.Core.Models;

namespace MiraDex.Core.Plugins.DirectorySystem;

/// <summary>
/// Provides an abstraction for directory and file system operations, enabling querying, creation, deletion, and
/// enumeration of file system entries at specified paths.
/// </summary>
/// <remarks>
/// The IDirectorySystem interface defines methods for common directory and file system tasks, including retrieving file
/// and directory metadata, building directory structures, and performing safe or recursive deletions. Implementations
/// are typically used to decouple application logic from direct file system access, which can facilitate testing,
/// mocking, and support for different storage backends. All methods are synchronous. Callers should be aware that
/// certain operations may throw exceptions if access is denied or paths are invalid, especially when interacting with
/// protected paths.
/// </remarks>
public interface IDirectorySystem
{
    bool Exists(string path);
    
    IEnumerable<string> EnumerateFileSystemEntries(string path, string searchPattern, SearchOption searchOption);

    /// <summary>
    /// Top level only.
    /// </summary>
    IEnumerable<string> EnumerateFileSystemEntries(string path, string searchPattern);
    
    /// <summary>
    /// The alias marker is passed through to the implementation, which decides how entries carrying
    /// it are shown in the returned structure.
    /// </summary>
    IEnumerable<DirectoryStructureModel> GetDirectoryStructure(string directoryPath, string aliasMarker);
    
    bool Create(string path);

    /// <summary>
    /// Returns false instead of throwing on failure; with recursive false a non-empty directory is
    /// expected to fail.
    /// </summary>
    bool Delete(string path, bool recursive);

    /// <summary>
    /// Has no recursive flag, unlike Delete, so the implementation alone decides how much it
    /// removes.
    /// </summary>
    bool SafeDelete(string directory);

    DirectoryInfo GetParent(string path);

    string[] GetFiles(string path, string searchPattern);

    string[] GetFiles(string path);
    
    string[] GetDirectories(string path);
    
    /// <summary>
    /// Size in bytes as a long, since totals over log folders can pass the int range.
    /// </summary>
    long GetDirectorySize(string path);

    /// <summary>
    /// Copies a whole directory, unlike IFileSystem.Copy, which takes single file names.
    /// </summary>
    void Copy(string sourceDir, string destinationDir);
}
