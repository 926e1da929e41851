/*
 * Writes the software and logs sections of system_profiler as XML to system_profiler_logs.spx in
 * the output directory. It does this by running a shell redirect through the spawn-process plugin,
 * then uses the file-system plugin to check that the file appeared. The result is reported only in
 * the log, and the task completes normally either way.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Plugins.SpawnProcess;
namespace MiraDex.UseCases.MacCatalyst.UseCases.AppleSystemProfiler;

public class AppleSystemProfilerLogsUseCase : IAppleSystemProfilerLogsUseCase
{
    private readonly ILogger<AppleSystemProfilerLogsUseCase> _logger;
    private readonly ISpawnProcess _spawnProcess;
    private readonly IFileSystem _fileSystem;

    public AppleSystemProfilerLogsUseCase(ILogger<AppleSystemProfilerLogsUseCase> logger, ISpawnProcess spawnProcess, IFileSystem fileSystem)
    {
        _logger = logger;
        _spawnProcess = spawnProcess;
        _fileSystem = fileSystem;
    }

    public async Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Apple System Profiler Logs...");
        cancellationToken.ThrowIfCancellationRequested();
        // Each ' becomes '\'' so the path stays intact inside single quotes: /tmp/it's becomes
        // '/tmp/it'\''s'.
        var quotedOutput = (output ?? string.Empty).Replace("'", "'\\''");
        var command = $"/usr/sbin/system_profiler -xml SPSoftwareDataType SPLogsDataType > '{quotedOutput}/system_profiler_logs.spx'";
        await _spawnProcess.ExecuteBash(command, cancellationToken);

        // check exists file
        if (!_fileSystem.Exists($"{output}/system_profiler_logs.spx"))
        {
            // This branch runs when the redirect target is absent, for example when the output
            // directory does not exist and the shell could not create the file there.
            _logger.LogWarning("Collect Apple System Profiler Logs not found!");
            return;
        }
        _logger.LogInformation("Collect Apple System Profiler Logs end!");
    }
}
