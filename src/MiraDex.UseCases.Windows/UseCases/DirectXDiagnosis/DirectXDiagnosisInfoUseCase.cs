/*
 * Produces a DirectX diagnostic text report by running the dxdiag tool with the /t switch,
 * pointing it at DXDiagInfo.txt inside the output folder. The process start goes through
 * ISpawnProcess, and the method awaits it before reporting success.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.UseCases.Windows.UseCases.DirectXDiagnosis
{
    public class DirectXDiagnosisInfoUseCase
        : IDirectXDiagnosisInfoUseCase
    {
        private readonly IFileSystem _fileSystem;
        private readonly ILogger<DirectXDiagnosisInfoUseCase> _logger;
        private readonly ISpawnProcess _spawnProcess;

        public DirectXDiagnosisInfoUseCase(
            ISpawnProcess spawnProcess,
            ILogger<DirectXDiagnosisInfoUseCase> logger,
            IFileSystem fileSystem)
        {
            _spawnProcess = spawnProcess;
            _logger = logger;
            _fileSystem = fileSystem;
        }

        public async Task<DirectXDiagnosisInfoResponse> Collect(string output, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Collect DirectX Diagnosis Info...");

            cancellationToken.ThrowIfCancellationRequested();

            output = _fileSystem.PathCombine(output, "DXDiagInfo.txt");
            _logger.LogInformation("Create DXDiagInfo.txt file " + output);

            // The path is wrapped in quotes so that an output folder containing spaces reaches
            // dxdiag as one argument.
            var arguments = $"/t \"{output}\"";

            // The cancellation token is passed on to the process call as well as being checked
            // once above.
            await _spawnProcess.ExecuteBash("dxdiag", arguments, cancellationToken);

            _logger.LogInformation("Collect DirectX Diagnosis Info end!");

            // Success is returned once the awaited call finishes without throwing; the report file
            // itself is not checked here.
            return DirectXDiagnosisInfoResponse.Success;
        }
    }
}
