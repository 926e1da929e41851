using System;
using System.Threading;
using System.Threading.Tasks;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.Plugins.Zip;
using MiraDex.Core.UseCases.UpdateApplication;

namespace MiraDex.UseCases.MacCatalyst.UseCases.UpdateApplication;

/// <summary>
/// Unzip installer use case class
/// </summary>
public class UnzipInstallerUseCase : IUnzipInstallerUseCase
{
    /// <summary>
    /// Logger interface instance
    /// </summary>
    private readonly ILogger<UnzipInstallerUseCase> _logger;

    /// <summary>
    /// File system plugin interface instance
    /// </summary>
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// Zip plugin interface instance
    /// </summary>
    private readonly IZip _zip;

    /// <summary>
    /// UnzipInstallerUseCase constructor
    /// </summary>
    /// <param name="logger">Logger plugin interface</param>
    /// <param name="fileSystem">File System plugin interface</param>
    /// <param name="zip">Zip plugin interface</param>
    public UnzipInstallerUseCase(
        ILogger<UnzipInstallerUseCase> logger,
        IFileSystem fileSystem,
        IZip zip)
    {
        _logger = logger;
        _fileSystem = fileSystem;
        _zip = zip;
    }

    /// <summary>
    /// Execute unzip installer use case
    /// </summary>
    /// <param name="output">Output path</param>
    /// <param name="version">Version string to use in the filename</param>
    /// <param name="cancellationToken">Cancellation token instance</param>
    /// <returns>UpdateApplicationResponse Response type</returns>
    public async Task<UpdateApplicationResponse> Execute(string output, string version, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Extracting installer archive for version {Version}...", version);

        cancellationToken.ThrowIfCancellationRequested();

        // Generate file path
        string tempZipPath = _fileSystem.PathCombine(output, string.Format(MiraDex.Core.Constants.MacInstallerZipFileNameFormat, version));

        if (!_fileSystem.Exists(tempZipPath))
        {
            _logger.LogError("Zip file not found at path: {ZipPath}", tempZipPath);
            return UpdateApplicationResponse.DownloadInstallerError;
        }

        try
        {
            _logger.LogInformation("Starting extraction from {ZipPath} to {OutputPath}", tempZipPath, output);

            // Ensure output directory exists
            string? outputDirectory = _fileSystem.GetParentPath(output);
            _fileSystem.EnsureDirectoryCreated(outputDirectory);

            // Extract the installer
            bool extractionSuccess = await _zip.ExtractToDirectory(tempZipPath, output, true);

            if (!extractionSuccess)
            {
                _logger.LogError("Extraction operation returned false for {ZipPath}", tempZipPath);
                return UpdateApplicationResponse.DownloadInstallerError;
            }

            _logger.LogInformation("Successfully extracted installer to {OutputPath}", output);

            // Delete the archive after successful extraction
            _fileSystem.Delete(tempZipPath);
            _logger.LogInformation("Deleted temporary zip file: {ZipPath}", tempZipPath);


            return UpdateApplicationResponse.Success;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to extract installer from {ZipPath} to {OutputPath}",
                tempZipPath, output);
            return UpdateApplicationResponse.DownloadInstallerError;
        }
    }
}
