namespace MiraDex.UseCases.Windows.UseCases.DirectXDiagnosis;

/// <summary>
///     UseCase interface of DxDiagUseCase
/// </summary>
public interface IDirectXDiagnosisInfoUseCase
{
    /// <summary>
    ///     Collect DxDiag
    /// </summary>
    /// <param name="output"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<DirectXDiagnosisInfoResponse> Collect(string output, CancellationToken cancellationToken = default);
}

/// <summary>
///     Response of DxDiagUseCase
/// </summary>
public enum DirectXDiagnosisInfoResponse
{
    /// <summary>
    ///     Success
    /// </summary>
    Success
}
