using MiraDex.UseCases.Windows.Models;

namespace MiraDex.UseCases.Windows.PluginInterfaces;

/// <summary>
///     Interface for plugins use to read the Windows registry
/// </summary>
public interface IRegistrySystem
{
    /// <summary>
    ///     Read a value; keyName starts with the hive, e.g. "HKEY_CURRENT_USER\Software\...". Null when the key does not exist.
    /// </summary>
    T GetValue<T>(string keyName, string valueName, T defaultValue);

    /// <summary>
    ///     Names of the values of a key (empty when the key does not exist)
    /// </summary>
    IEnumerable<string?> GetValueNames(string keyName);

    /// <summary>
    ///     Applications of the Uninstall key in the 32-bit or the 64-bit registry view
    /// </summary>
    List<InstalledApplication> ReadRegistryApplications(bool is64Bit = false);
}
