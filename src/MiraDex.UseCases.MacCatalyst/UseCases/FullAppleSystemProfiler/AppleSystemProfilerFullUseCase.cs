/*
 * Runs system_profiler at full detail with XML output through bash and redirects it into
 * system_profiler_full.spx under the output path, then checks that the file exists. A missing file
 * is only logged as a warning; Collect neither throws nor returns a status.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.Plugins.SpawnProcess;

namespace MiraDex.UseCases.MacCatalyst.UseCases.FullAppleSystemProfiler;

public class AppleSystemProfilerFullUseCase : IAppleSystemProfilerFullUseCase
{
    private readonly ILogger<AppleSystemProfilerFullUseCase> _logger;
    private readonly ISpawnProcess _spawnProcess;
    private readonly IFileSystem _fileSystem;

    public AppleSystemProfilerFullUseCase(ILogger<AppleSystemProfilerFullUseCase> logger, ISpawnProcess spawnProcess,
        IFileSystem fileSystem)
    {
        _logger = logger;
        _spawnProcess = spawnProcess;
        _fileSystem = fileSystem;
    }

    public async Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Apple System Profiler Full...");
        cancellationToken.ThrowIfCancellationRequested();

        // The output path is wrapped in single quotes, and each embedded quote becomes '\'' (close
        // the quote, add an escaped quote, reopen). For example, "a'b" is written as
        // 'a'\''b/system_profiler_full.spx'. A null output gives '/system_profiler_full.spx'.
        var command = $"/usr/sbin/system_profiler -xml -detailLevel full > '{output?.Replace("'", "'\\''")}/system_profiler_full.spx'";

        await _spawnProcess.ExecuteBash(command, cancellationToken);

        // This unquoted path has to name the same file that the shell redirect wrote.
        var spxFilePath = $"{output}/system_profiler_full.spx";
        if (!_fileSystem.Exists(spxFilePath))
        {
            _logger.LogWarning("Collect Apple System Profiler Full not found!");
            return;
        }

        _logger.LogInformation("Collect Apple System Profiler Full end!");
    }
}
