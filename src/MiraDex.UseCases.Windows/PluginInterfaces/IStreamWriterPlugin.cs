namespace MiraDex.UseCases.Windows.PluginInterfaces;

/// <summary>
///     Interface for plugins use to create StreamWriter
/// </summary>
public interface IStreamWriterPlugin
{
    /// <summary>
    ///     Create StreamWriter
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    StreamWriter Create(string path);
}
