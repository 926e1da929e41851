namespace MiraDex.UseCases.Windows.Models;

/// <summary>
///     One running process of the process list
/// </summary>
public class ProcessInfo
{
    public string Name { get; set; } = string.Empty;
    public string FilePath { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public long CpuCounter { get; set; }
    public long MemCounter { get; set; }
}
