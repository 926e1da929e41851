namespace MiraDex.UseCases.Windows.UseCases.Process;

/// <summary>
///     UseCase interface of ProcessUseCase
/// </summary>
public interface IProcessListUseCase
{
    /// <summary>
    ///     Collect ProcessList
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<ProcessListResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of ProcessListUseCase
/// </summary>
public enum ProcessListResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success,

    /// <summary>
    ///     Create file failed
    /// </summary>
    FileCreatedFailed
}
