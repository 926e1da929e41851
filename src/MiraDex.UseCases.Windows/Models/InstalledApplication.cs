namespace MiraDex.UseCases.Windows.Models;

/// <summary>
///     An installed application, from the registry or a Store package. InstallDate is DateTime.MinValue when unknown.
/// </summary>
public class InstalledApplication
{
    public string Name { get; set; } = string.Empty;
    public string Publisher { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public DateTime InstallDate { get; set; } = DateTime.MinValue;
}
