namespace MiraDex.UseCases.Windows.PluginInterfaces;

/// <summary>
///     Interface for plugins use to list the running processes
/// </summary>
public interface IProcessSystem
{
    System.Diagnostics.Process[] GetProcesses();
}
