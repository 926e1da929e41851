namespace MiraDex.UseCases.Windows.PluginInterfaces;

/// <summary>
///     Interface for plugins use to read Windows performance counters
/// </summary>
public interface IPerformanceCounter
{
    /// <summary>
    ///     Value of the counter after the given number of samples, as a whole number
    /// </summary>
    long GetValuePerformanceCounter(int samples, string categoryName, string counterName, string instanceName, bool readOnly);
}
