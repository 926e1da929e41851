using System.Diagnostics;

namespace MiraDex.Plugins.Collector.Windows;

/// <summary>
/// The active Windows power plan, as powercfg reports it.
/// </summary>
public static class PowerSettings
{
    /// <summary>
    /// For example "Power scheme:                   381b4222-f694-41f0-9685-ff5bb260df2e  (Balanced)".
    /// Throws when powercfg cannot be run.
    /// </summary>
    public static string GetCurrentPowerSettings()
    {
        using var process = Process.Start(new ProcessStartInfo("powercfg", "/getactivescheme")
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardOutput = true
        })!;

        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        var scheme = output.Trim();
        var colon = scheme.IndexOf(':');

        return "Power scheme:                   " + (colon >= 0 ? scheme[(colon + 1)..].Trim() : scheme);
    }
}
