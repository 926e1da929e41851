using System.Diagnostics;
using System.Runtime.Versioning;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.Plugins.Collector.Windows;

[SupportedOSPlatform("windows")]
public class PerformanceCounterPlugin : IPerformanceCounter
{
    // Rate counters such as "% Processor Time" give 0 on their first sample; later samples
    // measure the interval since the previous one.
    private static readonly TimeSpan SampleInterval = TimeSpan.FromMilliseconds(100);

    /// <summary>
    /// Reads the counter the given number of times and returns the last value, truncated to a
    /// whole number.
    /// </summary>
    public long GetValuePerformanceCounter(int samples, string categoryName, string counterName, string instanceName, bool readOnly)
    {
        using var counter = new PerformanceCounter(categoryName, counterName, instanceName, readOnly);

        var value = counter.NextValue();
        for (var i = 1; i < samples; i++)
        {
            Thread.Sleep(SampleInterval);
            value = counter.NextValue();
        }

        return (long)value;
    }
}
