namespace MiraDex.UseCases.Windows.Models;

/// <summary>
///     An installed Windows update (Win32_QuickFixEngineering)
/// </summary>
public class InstalledSystemUpdate
{
    public string HotFixId { get; set; } = string.Empty;
    public string Caption { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Details { get; set; } = string.Empty;
    /// <summary>
    /// Has no initialiser, so it defaults to DateTime.MinValue. InstalledApplication uses that same
    /// value to mean unknown.
    /// </summary>
    public DateTime InstalledOn { get; set; }
}
