namespace MiraDex.Core.UseCases.CreateTempDirectory;

/// <summary>
/// Defines a contract for creating a temporary directory as part of a use case operation.
/// </summary>
/// <remarks>
/// Implementations of this interface are responsible for ensuring that a unique temporary directory is created and made available for subsequent use. The created directory should be suitable for storing temporary files and should be cleaned up by the caller when no longer needed  or by internal Workflow if not used anymore.
/// </remarks>
public interface ICreateTempDirectoryUseCase
{
    /// <summary>
    /// The caller owns the created directory and should remove it when done, unless the workflow
    /// cleans it up.
    /// </summary>
    Task<CreateTempDirectoryUseCaseResponse> Create(CancellationToken cancellationToken = default);
}
