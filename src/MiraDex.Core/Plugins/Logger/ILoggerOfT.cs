namespace MiraDex.Core.Plugins.Logger;

/// <summary>
/// A logger whose category is the type T; it is handed on wherever a plain ILogger is taken.
/// </summary>
public interface ILogger<out T> : ILogger
{
}

/// <summary>
/// The console part of the composite loggers.
/// </summary>
public interface IConsoleLogger<out T> : ILogger<T>, IDisposable
{
}

/// <summary>
/// The file and error-reporting part of the composite loggers.
/// </summary>
public interface IReporterSentryLogger<out T> : ILogger, IDisposable
{
}
