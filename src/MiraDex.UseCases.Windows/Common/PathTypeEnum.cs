namespace MiraDex.UseCases.Windows.Common;

/// <summary>
///     What the path given to IEventLog names, as System.Diagnostics.Eventing.Reader.PathType
/// </summary>
public enum PathTypeEnum
{
    LogName = 1,
    FilePath = 2
}
