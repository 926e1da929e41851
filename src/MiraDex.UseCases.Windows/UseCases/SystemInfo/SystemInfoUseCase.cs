/*
 * Produces a SystemInfo.nfo report in the given folder by running msinfo32 with the /nfo switch
 * through ISpawnProcess and awaiting it. Success is decided only by whether the file exists
 * afterwards, not by the process outcome.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.UseCases.Windows.UseCases.SystemInfo
{
    public class SystemInfoUseCase : ISystemInfoUseCase
    {
        private readonly IFileSystem _fileSystem;
        private readonly ILogger<SystemInfoUseCase> _logger;
        private readonly ISpawnProcess _spawnProcess;

        public SystemInfoUseCase(ISpawnProcess spawnProcess, IFileSystem fileSystem,
            ILogger<SystemInfoUseCase> logger)
        {
            _spawnProcess = spawnProcess;
            _fileSystem = fileSystem;
            _logger = logger;
        }

        public async Task<SystemInfoResponse> Collect(string output, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Collect System Info...");

            // Cancellation is checked once here; afterwards the token only reaches the spawned
            // process call.
            cancellationToken.ThrowIfCancellationRequested();

            _logger.LogInformation("Prepare System Info file " + output);

            output = _fileSystem.PathCombine(output, "SystemInfo.nfo");

            _logger.LogInformation("Create System Info file " + output);

            // The path is wrapped in double quotes so a folder containing spaces stays one
            // argument, e.g. /nfo "C:\My Logs\SystemInfo.nfo".
            var arguments = "/nfo \"" + output + "\"";
            await _spawnProcess.ExecuteBash("msinfo32", arguments, cancellationToken);

            if (_fileSystem.Exists(output))
            {
                _logger.LogInformation("Collect System Info end!");
                return SystemInfoResponse.Success;
            }

            _logger.LogWarning("SystemInfo.nfo not created");
            return SystemInfoResponse.FileCreatedFailed;
        }
    }
}
