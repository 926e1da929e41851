namespace MiraDex.UseCases.Windows.UseCases.ProcessManagement;

/// <summary>
///     UseCase for waiting for a process to exit
/// </summary>
public interface IWaitForProcessExitUseCase
{
    /// <summary>
    /// Returns whether the process exited; pollIntervalMs sets how often it is checked.
    /// </summary>
    Task<bool> Execute(int processId, int timeoutSeconds, int pollIntervalMs = 500,
        CancellationToken cancellationToken = default);
}
