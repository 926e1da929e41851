namespace MiraDex.UseCases.Windows.Common;

/// <summary>
///     Constants of the Windows use cases
/// </summary>
public static class Constants
{
    public const string DeviceInstallLogFileName = "setupapi.dev.log";

    // The USB tree programs are embedded resources "<assembly>.EmbeddedResources.<name>", written here before they run.
    public const string UsbTreeExecutionName = "UsbTree.exe";
    public const string UsbTreeViewExecutionName = "UsbTreeView.exe";

    public static readonly string UsbTreeExecutionPath = Path.Combine(Core.Constants.WindowsWorkingDirectory, UsbTreeExecutionName);
    public static readonly string UsbTreeViewExecutionPath = Path.Combine(Core.Constants.WindowsWorkingDirectory, UsbTreeViewExecutionName);
}
