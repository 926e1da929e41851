namespace MiraDex.Core.UseCases.Version;

/// <summary>
/// Defines a use case for collecting version information from the system.
/// </summary>
/// <remarks>
/// Implementations of this interface are responsible for retrieving version details such as application, operating system, and device node versions. The collected information can be used for diagnostics, support, and version reporting scenarios.
/// </remarks>
public interface ICollectVersionUseCase
{
    Task<CollectVersionResponse> Collect(CancellationToken cancellationToken = default);
}
