using System.Diagnostics.Eventing.Reader;
using System.Runtime.Versioning;
using MiraDex.UseCases.Windows.Common;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.Plugins.Collector.Windows;

[SupportedOSPlatform("windows")]
public class EventLog : IEventLog
{
    /// <summary>
    /// Exports the matching events with their rendered messages (an .evtx plus its
    /// LocaleMetaData) through the local event log service.
    /// </summary>
    public void ExportLogAndMessages(string path, PathTypeEnum pathType, string query, string targetFilePath)
    {
        using var session = new EventLogSession();

        session.ExportLogAndMessages(path, pathType == PathTypeEnum.FilePath ? PathType.FilePath : PathType.LogName,
            query, targetFilePath);
    }
}
