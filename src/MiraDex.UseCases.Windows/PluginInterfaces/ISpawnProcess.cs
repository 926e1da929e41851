namespace MiraDex.UseCases.Windows.PluginInterfaces;

/// <summary>
///     Interface for plugin to spawn shell process
/// </summary>
public interface ISpawnProcess
{
    /// <summary>
    ///     Execute shell command by Bash
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="arguments"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task ExecuteBash(string fileName, string arguments, CancellationToken cancellationToken = default);

    /// <summary>
    ///     Execute shell command in elevated mode
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="arguments"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<int> ExecuteElevated(string fileName, string arguments, CancellationToken cancellationToken = default);
}
