using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.Plugins.Collector.Windows;

public class StreamWriterPlugin : IStreamWriterPlugin
{
    /// <summary>
    /// Creates (or overwrites) a UTF-8 text file, creating its folder first.
    /// </summary>
    public StreamWriter Create(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);

        return new StreamWriter(path, false, System.Text.Encoding.UTF8);
    }
}
