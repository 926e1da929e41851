/*
 * Copies the Sparkle update log from the user's Logs folder into the output folder under the same
 * file name. A missing log only logs a warning. The method returns a completed task in both cases,
 * so callers cannot tell whether a copy happened.
 */
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.MacCatalyst.UseCases.SparkleUpdateLog;

public class SparkleUpdateLogUseCase : ISparkleUpdateLogUseCase
{
    private const string SparkleUpdateLogPath = "~/Library/Logs/SparkleUpdateLog.log";
    private const string SparkleUpdateLogFileName = "SparkleUpdateLog.log";
    private readonly ILogger<SparkleUpdateLogUseCase> _logger;
    private readonly IFileSystem _fileSystem;

    public SparkleUpdateLogUseCase(ILogger<SparkleUpdateLogUseCase> logger, IFileSystem fileSystem)
    {
        _logger = logger;
        _fileSystem = fileSystem;
    }

    public Task Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect Sparkle Update Log...");

        cancellationToken.ThrowIfCancellationRequested();

        // The tilde path goes through ResolvePath, and the resolved value is used for both the
        // existence check and the copy.
        var sparkleUpdateLogPath = _fileSystem.ResolvePath(SparkleUpdateLogPath);
        if (!_fileSystem.Exists(sparkleUpdateLogPath))
        {
            _logger.LogWarning("Sparkle Update Log not found!");
            return Task.CompletedTask;
        }
        _fileSystem.Copy(sparkleUpdateLogPath, $"{output}/{SparkleUpdateLogFileName}");

        _logger.LogInformation("Collect Sparkle Update Log end!");
        return Task.CompletedTask;
    }
}
