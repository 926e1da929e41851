namespace MiraDex.Core.Plugins.Zip;

/// <summary>
/// Provides methods for compressing and extracting files using the ZIP archive format.
/// </summary>
/// <remarks>
/// The IZip interface defines asynchronous operations for creating ZIP archives from directories and extracting ZIP archives to
/// specified locations. Implementations of this interface are responsible for handling archive creation and extraction,
/// including options for overwriting existing files during extraction. This interface is typically used in scenarios where file
/// compression, backup, or distribution is required.
/// </remarks>
public interface IZip
{
    /// <summary>
    /// Returns false rather than throwing when the archive cannot be created.
    /// </summary>
    Task<bool> ZipDirectory(string sourceDirectoryName, string destinationArchiveFileName);
    
    /// <summary>
    /// When overwriteFiles is false, existing files at the destination are not replaced.
    /// </summary>
    Task<bool> ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName, bool overwriteFiles);
}
