namespace MiraDex.Plugins.Zip;

using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

using MiraDex.Core.Plugins.Zip;

/// <summary>
/// The zip class.
/// Implements the <see cref="IZip" />.
/// </summary>
/// <remarks>
/// Initializes a new instance of the <see cref="Zip" /> class.
/// </remarks>
/// <seealso cref="IZip" />
#pragma warning disable S1118
public class Zip : IZip
{
    /// <summary>
    /// Creates the archive file using the specified directory.
    /// </summary>
    /// <param name="sourceDirectoryName">Name of the source directory.</param>
    /// <param name="destinationArchiveFileName">Name of the destination archive file.</param>
    /// <returns>
    /// A TaskResult.
    /// </returns>
    public Task<bool> ZipDirectory(string sourceDirectoryName, string destinationArchiveFileName)
    {
        ZipFile.CreateFromDirectory(sourceDirectoryName, destinationArchiveFileName);

        // The method does its work synchronously, so the task is already complete on return. The
        // existence check only confirms a file is at the path; the call above throws on failure
        // rather than returning, so false is unlikely.
        return Task.FromResult(File.Exists(destinationArchiveFileName));
    }


    /// <summary>
    /// Extracts to directory and overwrite existing content.
    /// </summary>
    /// <param name="sourceArchiveFileName">Name of the source archive file.</param>
    /// <param name="destinationDirectoryName">Name of the destination directory.</param>
    /// <param name="overwriteFiles">if set to <c>true</c> [overwrite files].</param>
    /// <returns>
    /// A bool.
    /// </returns>
    public Task<bool> ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName, bool overwriteFiles)
    {
        // Existing files at entry paths are replaced only when overwriteFiles is true; otherwise
        // the first clash throws.
        ZipFile.ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName, overwriteFiles);

        // The destination directory is created when absent, so an empty archive still yields true.
        return Task.FromResult(Directory.Exists(destinationDirectoryName));
    }


}
#pragma warning restore S1118
