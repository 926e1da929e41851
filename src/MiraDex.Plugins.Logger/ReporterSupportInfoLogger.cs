/*
 * Keeps a plain-text support log. Initialize points it at a file in a given directory and deletes
 * any file already there; AppendLine then adds one timestamped line per call. Before Initialize,
 * AppendLine does nothing.
 */
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.Plugins.Logger;

public class ReporterSupportInfoLogger : IReporterSupportInfoLogger
{
    /// <summary>
    /// Static, so every instance shares one writer lock.
    /// </summary>
    private static readonly ReaderWriterLock Locker = new ReaderWriterLock();
    private string _logPath = string.Empty;

    public void Initialize(string filePath)
    {
        try
        {
            _logPath = Path.Combine(filePath, MiraDex.Core.Constants.ReporterLogFileName);

            if (!File.Exists(_logPath))
            {
                return;
            }

            File.Delete(_logPath);
        }
        catch(Exception exception)
        {
            // The path stays set after a failed delete, so later lines still append to it.
            Console.WriteLine(exception.Message);
        }
    }

    public void AppendLine(string value)
    {
        if (string.IsNullOrEmpty(_logPath))
            return;

        var now = DateTime.Now;
        // Example: thread 7 at 09:05:03.042 gives "ELGREP (Thread: 7> 09:05:03.042 " followed by
        // the value.
        var message = $"ELGREP (Thread: {Environment.CurrentManagedThreadId}> {now.Hour:00}:{now.Minute:00}:{now.Second:00}.{now.Millisecond:000} {value}";

        try
        {
            Locker.AcquireWriterLock(int.MaxValue);
            File.AppendAllLines(_logPath, new[] { message });
        }
        finally
        {
            Locker.ReleaseWriterLock();
        }
    }
}
