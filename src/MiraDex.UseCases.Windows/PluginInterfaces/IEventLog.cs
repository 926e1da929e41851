using MiraDex.UseCases.Windows.Common;

namespace MiraDex.UseCases.Windows.PluginInterfaces;

/// <summary>
///     Interface for plugins use to export Windows event logs
/// </summary>
public interface IEventLog
{
    /// <summary>
    ///     Export the events of a log (or of a log file) that match the XPath query, with their messages, to an .evtx file
    /// </summary>
    void ExportLogAndMessages(string path, PathTypeEnum pathType, string query, string targetFilePath);
}
