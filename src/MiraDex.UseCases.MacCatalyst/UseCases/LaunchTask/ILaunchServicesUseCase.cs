namespace MiraDex.UseCases.MacCatalyst.UseCases.LaunchTask;

/// <summary>
/// Collects the launchctl service list into the output folder.
/// </summary>
public interface ILaunchServicesUseCase
{
    /// <summary>
    /// Collect Launch Services (launchctl list > LaunchServices.log)
    /// Collects launch services data into the output path.
    /// </summary>
    Task Collect(string output, CancellationToken cancellationToken = default);
}
