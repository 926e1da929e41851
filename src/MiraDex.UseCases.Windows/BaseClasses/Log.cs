using System.Diagnostics;

namespace MiraDex.UseCases.Windows.BaseClasses;

/// <summary>
///     Process-wide trace channel: raw trace text is handed to whoever listens on OnTraceRaw.
/// </summary>
public class Log
{
    public delegate void TraceRawDelegate(TraceLevel level, string text);

    public static Log Instance { get; } = new();

    public event TraceRawDelegate? OnTraceRaw;

    public void TraceRaw(TraceLevel level, string text)
    {
        OnTraceRaw?.Invoke(level, text);
    }
}
