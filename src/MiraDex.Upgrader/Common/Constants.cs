using MiraDex.Core;

using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace MiraDex.Upgrader.Common;

/// <summary>
/// Shared values for the upgrade steps; the view model takes the wait timeout and polling interval
/// from here.
/// </summary>
public static class Constants
{
    /// <summary>
    /// The name of the MSIX package installer file.
    /// </summary>
    public static string InstallerFileName => Core.Constants.WindowsInstallerFileName;


    /// <summary>
    /// The subdirectory under local app data where update files are stored.
    /// </summary>
    public static string UpdateDirectory => Core.Constants.WindowsUpdateDirectory;


    /// <summary>
    /// Maximum time in seconds to wait for the main app process to exit.
    /// </summary>
    public const int MainProcessExitTimeoutSeconds = 30;

    /// <summary>
    /// Polling interval in milliseconds when checking if the main app process has exited.
    /// </summary>
    public const int ProcessPollIntervalMs = 500;
}
