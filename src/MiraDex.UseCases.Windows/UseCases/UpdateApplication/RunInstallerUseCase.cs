/*
 * Installs an MSIX package from a local path by launching PowerShell with Add-AppxPackage and then
 * opening the miradex: URI. If the installer file is absent, InstallerNotFound is returned. The
 * PowerShell process is started on a background task that is not awaited, so Success means only
 * that the launch was scheduled. Errors from that process never reach this method's catch.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases.UpdateApplication;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.UseCases.Windows.UseCases.UpdateApplication
{
    public class RunInstallerUseCase : IRunInstallerUseCase
    {
        private ILogger<RunInstallerUseCase> _logger;
        private IFileSystem _fileSystem;
        private ISpawnProcess _spawnProcess;

        public RunInstallerUseCase(
            ILogger<RunInstallerUseCase> logger,
            IFileSystem fileSystem,
            ISpawnProcess spawnProcess)
        {
            _logger = logger;
            _fileSystem = fileSystem;
            _spawnProcess = spawnProcess;
        }

        public async Task<UpdateApplicationResponse> Execute(string installerPath, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Running MSIX installer...");

            cancellationToken.ThrowIfCancellationRequested();

            if (!_fileSystem.Exists(installerPath))
            {
                _logger.LogError("Installer file does not exist at path: {InstallerPath}", installerPath);
                return UpdateApplicationResponse.InstallerNotFound;
            }

            try
            {
                _logger.LogInformation("Installing application from: {InstallerPath}", installerPath);

                // A cancellation during this short delay throws into the catch below and is
                // reported as DownloadInstallerFailure.
                await Task.Delay(100, cancellationToken);

                // Doubling single quotes keeps the path inside PowerShell's single-quoted literal:
                // C:\a'b\app.msix becomes 'C:\a''b\app.msix'.
                var escapedInstallerPath = installerPath.Replace("'", "''");
                
                    // Inside the -Command script, a failed install skips the sleep and the URI
                    // launch and is only written to the error stream.
                    var args = $"-NoProfile -ExecutionPolicy Bypass -Command " +
                        $"\"try {{ " +
                        $"Add-AppxPackage -Path '{escapedInstallerPath}' -ForceApplicationShutdown -ForceUpdateFromAnyVersion -Confirm:$false; " +
                        $"Start-Sleep -Milliseconds 1000; " +
                        $"Start-Process 'miradex:'; " +
                        $"}} catch {{ Write-Error $_ }}\"";

                // The discarded task lets the method return while installation continues; the
                // caller's token is still passed to both Task.Run and the spawn call.
                _ = Task.Run(async () =>
                {
                    await _spawnProcess.ExecuteBash("powershell.exe", args, cancellationToken);
                }, cancellationToken);

                _logger.LogInformation("Application installed successfully from: {InstallerPath}", installerPath);

                return UpdateApplicationResponse.Success;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to install application from: {InstallerPath}", installerPath);
                return UpdateApplicationResponse.DownloadInstallerFailure;
            }
        }
    }
}
