using System.ComponentModel;
using System.Diagnostics;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.Plugins.Collector.Windows;

/// <summary>
/// Starts Windows programs (dxdiag, msinfo32, powershell, the USB tree programs) and waits for them.
/// </summary>
public class SpawnProcess : ISpawnProcess
{
    /// <summary>
    /// Runs the program hidden, without a shell. On cancellation the program and its children are
    /// killed.
    /// </summary>
    public Task ExecuteBash(string fileName, string arguments, CancellationToken cancellationToken = default)
    {
        var process = new Process();
        process.StartInfo.FileName = fileName;
        process.StartInfo.Arguments = arguments;
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.CreateNoWindow = true;

        process.Start();

        cancellationToken.Register(() =>
        {
            try
            {
                process.Kill(true);
            }
            catch (InvalidOperationException)
            {
                // already exited
            }
        });

        return process.WaitForExitAsync(cancellationToken);
    }

    /// <summary>
    /// Runs the program through the shell with the "runas" verb, so Windows asks for elevation,
    /// and returns its exit code. A refused elevation returns the Win32 error code (1223).
    /// </summary>
    public async Task<int> ExecuteElevated(string fileName, string arguments, CancellationToken cancellationToken = default)
    {
        var process = new Process();
        process.StartInfo.FileName = fileName;
        process.StartInfo.Arguments = arguments;
        process.StartInfo.UseShellExecute = true;
        process.StartInfo.Verb = "runas";
        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

        try
        {
            process.Start();
        }
        catch (Win32Exception exception)
        {
            return exception.NativeErrorCode;
        }

        await process.WaitForExitAsync(cancellationToken);

        return process.ExitCode;
    }
}
