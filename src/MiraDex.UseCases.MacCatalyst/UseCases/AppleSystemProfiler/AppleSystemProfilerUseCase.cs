/*
 * Dumps the full system_profiler report as XML to system_profiler.spx in the output directory
 * through a shell redirect run by the spawn-process plugin, then confirms the file exists. The
 * result shows up only as log messages.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Plugins.SpawnProcess;
namespace MiraDex.UseCases.MacCatalyst.UseCases.AppleSystemProfiler;

public class AppleSystemProfilerUseCase : IAppleSystemProfilerUseCase
{
    private readonly ILogger<AppleSystemProfilerUseCase> _logger;
    private readonly ISpawnProcess _spawnProcess;
    private readonly IFileSystem _fileSystem;

    public AppleSystemProfilerUseCase(ILogger<AppleSystemProfilerUseCase> logger, ISpawnProcess spawnProcess, IFileSystem fileSystem)
    {
        _logger = logger;
        _spawnProcess = spawnProcess;
        _fileSystem = fileSystem;
    }
    public async Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Apple System Profiler...");
        cancellationToken.ThrowIfCancellationRequested();
        // Single quotes are escaped as '\'' for the single-quoted redirect target. A null output
        // becomes empty, so the target is /system_profiler.spx, which the later unquoted check
        // also produces.
        var quotedOutput = (output ?? string.Empty).Replace("'", "'\\''");
        var command = $"/usr/sbin/system_profiler -xml > '{quotedOutput}/system_profiler.spx'";
        await _spawnProcess.ExecuteBash(command, cancellationToken);

        // check exists file
        if (!_fileSystem.Exists($"{output}/system_profiler.spx"))
        {
            _logger.LogWarning("Collect Apple System Profiler not found!");
            return;
        }
        _logger.LogInformation("Collect Apple System Profiler end!");
    }
}
