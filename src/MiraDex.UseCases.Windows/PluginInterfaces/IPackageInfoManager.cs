using MiraDex.UseCases.Windows.Models;

namespace MiraDex.UseCases.Windows.PluginInterfaces;

/// <summary>
///     Interface for plugins use to list the Store (MSIX/AppX) packages of the current user
/// </summary>
public interface IPackageInfoManager
{
    /// <summary>
    ///     Packages of the current user built for a 64-bit or a 32-bit architecture
    /// </summary>
    IEnumerable<InstalledApplication> FindPackagesForUserByArchitecture(bool is64Bit);
}
