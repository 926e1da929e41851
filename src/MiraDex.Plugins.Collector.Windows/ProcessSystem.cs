using System.Diagnostics;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.Plugins.Collector.Windows;

public class ProcessSystem : IProcessSystem
{
    public Process[] GetProcesses()
    {
        return Process.GetProcesses();
    }
}
