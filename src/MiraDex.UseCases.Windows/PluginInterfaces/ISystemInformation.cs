using MiraDex.UseCases.Windows.Models;

namespace MiraDex.UseCases.Windows.PluginInterfaces;

/// <summary>
///     Interface for plugins use to get system information
/// </summary>
public interface ISystemInformation
{
    /// <summary>
    ///     Get hardware device
    /// </summary>
    /// <param name="classGuid"></param>
    /// <returns></returns>
    List<SystemInfoDeviceClass> GetDevices(string classGuid = null);

    /// <summary>
    ///     Get list of installed windows updates
    /// </summary>
    /// <param name="downloadDetails">If true, send http request to Microsoft catalog site to get update detail name</param>
    /// <returns></returns>
    List<InstalledSystemUpdate> GetInstalledSystemUpdates(bool downloadDetails);

    /// <summary>
    ///     Gets the number of logical processors.
    /// </summary>
    /// <returns>The number of logical processors or -1 on failure.</returns>
    int GetNumLogicalProcessors();

    /// <summary>
    ///     Dump system info
    /// </summary>
    /// <param name="productName"></param>
    /// <param name="includeUserName"></param>
    /// <param name="systemDescription"></param>
    /// <returns></returns>
    void DumpSystemInfo(string productName, bool includeUserName = true, SystemDescription systemDescription = null);
}
