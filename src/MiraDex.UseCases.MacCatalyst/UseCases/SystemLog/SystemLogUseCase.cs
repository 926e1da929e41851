/*
 * Copies the system log at /var/log/system.log into the output folder as system.log. A missing log
 * only logs a warning, and the method returns a completed task either way.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.MacCatalyst.UseCases.SystemLog;

public class SystemLogUseCase : ISystemLogUseCase
{
    private const string SystemLogPath = "/var/log/system.log";
    private const string SystemLogFileName = "system.log";
    private readonly ILogger<SystemLogUseCase> _logger;
    private readonly IFileSystem _fileSystem;

    public SystemLogUseCase(ILogger<SystemLogUseCase> logger, IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
    }

    public Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect System Log...");

        cancellationToken.ThrowIfCancellationRequested();

        // The path is already absolute but still goes through ResolvePath, and the resolved value
        // is used for both the check and the copy.
        var systemLogPath = _fileSystem.ResolvePath(SystemLogPath);
        if (!_fileSystem.Exists(systemLogPath))
        {
            _logger.LogWarning("System Log not found!");
            return Task.CompletedTask;
        }
        _fileSystem.Copy(systemLogPath, $"{output}/{SystemLogFileName}");

        _logger.LogInformation("Collect System Log end!");
        return Task.CompletedTask;
    }
}
