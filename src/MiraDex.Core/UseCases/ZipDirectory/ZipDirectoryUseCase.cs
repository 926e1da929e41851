/*
 * Zips a directory through IZip after checking that it has at least one top-level entry and
 * deleting any earlier archive of the same name inside it; returns the zip result, or false for an
 * empty directory.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.Plugins.Zip;

namespace MiraDex.Core.UseCases.ZipDirectory
{
    public class ZipDirectoryUseCase(ILogger<ZipDirectoryUseCase> logger,
        IZip zip,
        IFileSystem fileSystem) : IZipDirectoryUseCase
    {
        #region Methods

        public async Task<bool> Execute(string sourceDirectoryName, string destinationArchiveFileName, CancellationToken cancellationToken = default)
        {
            logger.LogInformation("Execute Zip Directory...");

            cancellationToken.ThrowIfCancellationRequested();

            // Only the top level is checked, counting files and folders alike; a missing directory
            // throws DirectoryNotFoundException. The check runs before the deletion below, so a
            // directory holding only an earlier archive still passes.
            if (Directory.EnumerateFileSystemEntries(sourceDirectoryName, "*", SearchOption.TopDirectoryOnly).Any() == false)
            {
                return false;
            }

            var destinationArchiveFilePath = fileSystem.PathCombine(sourceDirectoryName, destinationArchiveFileName);

            fileSystem.Delete(destinationArchiveFilePath);

            var result = await zip.ZipDirectory(sourceDirectoryName, destinationArchiveFileName);

            logger.LogInformation("Execute Zip Directory ended with result: {IsZipDirectorySuccess}", result);

            return result;
        }

        #endregion
    }
}
