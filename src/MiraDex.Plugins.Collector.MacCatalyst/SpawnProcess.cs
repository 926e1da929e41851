using System.Diagnostics;
using MiraDex.Core;
using MiraDex.Core.Extensions;
using MiraDex.UseCases.MacCatalyst.Plugins.SpawnProcess;

namespace MiraDex.Plugins.Collector.MacCatalyst;

public class SpawnProcess : ISpawnProcess
{
    private const string BashPath = "bash";

    /// <summary>
    /// Runs the text through "bash -c". The arguments are wrapped in double quotes unescaped, so
    /// any quotes inside them end the wrapper early.
    /// </summary>
    public Task ExecuteBash(string arguments, CancellationToken cancellationToken = default)
    {
        var process = new Process();
        process.StartInfo.FileName = BashPath;
        process.StartInfo.Arguments = $"-c \"{arguments}\"";
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;

        // Processes already running before the command starts are not its own, so a cancellation
        // leaves them alone.
        var processIdsBeforeStart = Process.GetProcesses().Select(x => x.Id).ToHashSet();
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();

        // On cancellation the shell tree is killed, then every process named after the last path
        // segment of the first word that has started since, even ones this call did not start.
        cancellationToken.Register(() =>
        {
            process.Kill(true);

            var command = arguments.Split(" ").FirstOrDefault()?.Split(Constants.PathSeparator).LastOrDefault();

            if (string.IsNullOrEmpty(command))
            {
                return;
            }

            foreach (var matchingProcess in Process.GetProcessesByName(command).Where(x => !processIdsBeforeStart.Contains(x.Id)))
            {
                matchingProcess.Kill(true);
            }
        });

        // Output and error are drained asynchronously, so a child cannot block on a full pipe buffer.
        return process.WaitForExitAsync(cancellationToken);
    }

    public async Task<string> ExecuteBashReturnOutput(string arguments, CancellationToken cancellationToken = default)
    {
        var process = new Process();
        process.StartInfo.FileName = BashPath;
        process.StartInfo.Arguments = $"-c \"{arguments}\"";
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;

        var processIdsBeforeStart = Process.GetProcesses().Select(x => x.Id).ToHashSet();
        process.Start();
        process.BeginErrorReadLine();

        cancellationToken.Register(() =>
        {
            process.Kill(true);

            // Unlike ExecuteBash, this uses the whole first word including any path, so a command
            // given by path may match no process name.
            var command = arguments.Split(" ").First();

            if (string.IsNullOrEmpty(command))
            {
                return;
            }

            foreach (var matchingProcess in Process.GetProcessesByName(command).Where(x => !processIdsBeforeStart.Contains(x.Id)))
            {
                matchingProcess.Kill(true);
            }
        });

        // Reading starts before the wait so a full output pipe cannot deadlock the child.
        var outputTask = process.StandardOutput.ReadToEndAsync(cancellationToken);

        await process.WaitForExitAsync(cancellationToken);

        return await outputTask;
    }
}
