namespace MiraDex.UseCases.Windows.UseCases.Performance;

/// <summary>
///     UseCase interface of PerformanceLogUseCase
/// </summary>
public interface IPerformanceLogUseCase
{
    /// <summary>
    ///     Collect PerformanceLog
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<PerformanceLogResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of PerformanceLogUseCase
/// </summary>
public enum PerformanceLogResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success,

    /// <summary>
    ///     Directory not found
    /// </summary>
    DirectoryNotFound,

    /// <summary>
    ///     File not found
    /// </summary>
    FileNotFound,

    /// <summary>
    ///     Get creation time failed
    /// </summary>
    GetCreationTimeFailed
}
