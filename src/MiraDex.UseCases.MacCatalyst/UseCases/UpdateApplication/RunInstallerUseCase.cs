using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MiraDex.Core.Plugins.DirectorySystem;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases.UpdateApplication;
using MiraDex.UseCases.MacCatalyst.Plugins.SpawnProcess;

namespace MiraDex.UseCases.MacCatalyst.UseCases.UpdateApplication;

/// <summary>
/// Run installer use case class
/// </summary>
public class RunInstallerUseCase : IRunInstallerUseCase
{
    /// <summary>
    /// Logger interface instance
    /// </summary>
    private readonly ILogger<RunInstallerUseCase> _logger;

    /// <summary>
    /// File system plugin interface instance
    /// </summary>
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// Directory system plugin interface instance
    /// </summary>
    private readonly IDirectorySystem _directorySystem;

    /// <summary>
    /// Spawn process plugin interface instance
    /// </summary>
    private readonly ISpawnProcess _spawnProcess;

    /// <summary>
    /// RunInstallerUseCase constructor
    /// </summary>
    /// <param name="logger">Logger interface instance</param>
    /// <param name="fileSystem">File system plugin interface instance</param>
    /// <param name="directorySystem">Directory system plugin interface instance</param>
    /// <param name="spawnProcess">Spawn process plugin interface instance</param>
    public RunInstallerUseCase(
        ILogger<RunInstallerUseCase> logger,
        IFileSystem fileSystem,
        IDirectorySystem directorySystem,
        ISpawnProcess spawnProcess)
    {
        _logger = logger;
        _fileSystem = fileSystem;
        _directorySystem = directorySystem;
        _spawnProcess = spawnProcess;
    }

    /// <summary>
    /// Execute run installer use case
    /// </summary>
    /// <param name="installerPath">Installer path</param>
    /// <param name="cancellationToken">Cancellation token instance</param>
    /// <returns>UpdateApplicationResponse Response type</returns>
    public async Task<UpdateApplicationResponse> Execute(string installerPath, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Running macOS installer...");

        // Cancellation is checked before any work; after this, the token is only passed on to the
        // spawned process.
        cancellationToken.ThrowIfCancellationRequested();

        // A .app bundle is a directory, which is why its existence is checked through the
        // directory plugin and not the file plugin.
        if (!_directorySystem.Exists(installerPath))
        {
            _logger.LogError("Installer file does not exist at path: {InstallerPath}", installerPath);
            return UpdateApplicationResponse.RunInstallerError;
        }

        // Errors from path resolution, the spawned process or the deletion all end in the catch
        // below. They come back as a response code instead of being thrown.
        try
        {
            // Open application from .app bundle
            if (installerPath.EndsWith(".app", StringComparison.OrdinalIgnoreCase))
            {
                string resolvedPath = _fileSystem.ResolvePath(installerPath);

                _logger.LogInformation("Installing application from: {InstallerPath}", resolvedPath);
                // Single quotes make the shell take the path literally, including spaces and "$".
                // Each embedded quote becomes '\'' (close, escaped quote, reopen), e.g.
                // /Apps/It's.app becomes open '/Apps/It'\''s.app'.
                await _spawnProcess.ExecuteBash($"open '{resolvedPath.Replace("'", "'\\''")}'", cancellationToken);

                _logger.LogInformation("Application installer started successfully from: {InstallerPath}", resolvedPath);
            }
            else
            {
                // The extension check ignores case, so "Tool.APP" is accepted. Any other path is
                // rejected without being opened or deleted.
                _logger.LogError("Installer is not a .app bundle: {InstallerPath}", installerPath);
                return UpdateApplicationResponse.RunInstallerError;
            }

            // Delete installer after execution
            _fileSystem.Delete(installerPath);
            _logger.LogInformation("Deleted installer file: {InstallerPath}", installerPath);

            // Success is returned only when both the launch and the deletion returned without
            // throwing.
            return UpdateApplicationResponse.Success;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to run installer from: {InstallerPath}", installerPath);
            return UpdateApplicationResponse.DownloadInstallerError;
        }
    }
}
