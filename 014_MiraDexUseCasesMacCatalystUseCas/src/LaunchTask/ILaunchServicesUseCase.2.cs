namespace MiraDex.UseCases.MacCatalyst.UseCases.LaunchTask;

public interface ILaunchServicesUseCase
{
    /// <summary>
    /// Collects launch services data into the output path.
    /// </summary>
    Task Collect(string output, CancellationToken cancellationToken = default);
}
