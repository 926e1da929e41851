using System.Diagnostics;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UseCases.Windows.UseCases.ProcessManagement;

/// <summary>
/// Waits for a process to exit with a timeout.
/// This use case encapsulates the logic for waiting for a process to terminate.
/// </summary>
public class WaitForProcessExitUseCase : IWaitForProcessExitUseCase
{
    /// <summary>
    /// Logger instance for this class.
    /// </summary>
    private ILogger<WaitForProcessExitUseCase> _logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="WaitForProcessExitUseCase"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    public WaitForProcessExitUseCase(ILogger<WaitForProcessExitUseCase> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Waits for a process to exit with a timeout.
    /// </summary>
    /// <param name="processId">The process ID to wait for.</param>
    /// <param name="timeoutSeconds">The timeout in seconds. Must be positive.</param>
    /// <param name="pollIntervalMs">The polling interval in milliseconds. Default is 500ms.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>True if the process exited within the timeout, false otherwise.</returns>
    public async Task<bool> Execute(int processId, int timeoutSeconds, int pollIntervalMs = 500,
        CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Waiting for process (PID: {ProcessId}) to exit with timeout {TimeoutSeconds}s",
            processId, timeoutSeconds);

        // The deadline uses UTC wall-clock time, so a timeout of zero or less skips the loop and
        // returns false without checking the process.
        var deadline = DateTime.UtcNow.AddSeconds(timeoutSeconds);

        while (DateTime.UtcNow < deadline)
        {
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                // GetProcessById throws ArgumentException when no process has this ID, which the
                // first catch treats as already exited.
                var process = System.Diagnostics.Process.GetProcessById(processId);
                if (process.HasExited)
                {
                    _logger.LogInformation("Process (PID: {ProcessId}) has exited", processId);
                    return true;
                }
            }
            catch (ArgumentException)
            {
                // Process no longer exists
                _logger.LogInformation("Process (PID: {ProcessId}) is no longer running", processId);
                // A PID that never existed also lands here and counts as exited, so a wrong ID
                // returns true at once.
                return true;
            }
            catch (InvalidOperationException)
            {
                // Process has exited
                _logger.LogInformation("Process (PID: {ProcessId}) has exited", processId);
                return true;
            }

            // Cancellation during the delay throws OperationCanceledException rather than
            // returning false.
            await Task.Delay(pollIntervalMs, cancellationToken);
        }

        _logger.LogWarning("Timeout waiting for process (PID: {ProcessId}) to exit after {TimeoutSeconds}s",
            processId, timeoutSeconds);
        // False means only that the deadline passed; the process may still exit later.
        return false;
    }
}
