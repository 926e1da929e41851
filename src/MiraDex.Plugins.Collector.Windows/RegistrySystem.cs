using System.Globalization;
using System.Runtime.Versioning;
using Microsoft.Win32;
using MiraDex.UseCases.Windows.Models;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.Plugins.Collector.Windows;

[SupportedOSPlatform("windows")]
public class RegistrySystem : IRegistrySystem
{
    private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

    /// <summary>
    /// Reads a value of a full key name such as "HKEY_CURRENT_USER\Software\X". Null when the key
    /// does not exist, defaultValue when the value does not; other value types are converted to T.
    /// </summary>
    public T GetValue<T>(string keyName, string valueName, T defaultValue)
    {
        return Registry.GetValue(keyName, valueName, defaultValue) switch
        {
            null => default!,
            T value => value,
            var value => (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)
        };
    }

    public IEnumerable<string?> GetValueNames(string keyName)
    {
        var separator = keyName.IndexOf('\\');
        var hive = separator < 0 ? keyName : keyName[..separator];
        var subKey = separator < 0 ? string.Empty : keyName[(separator + 1)..];

        var baseKey = hive.ToUpperInvariant() switch
        {
            "HKEY_LOCAL_MACHINE" or "HKLM" => Registry.LocalMachine,
            "HKEY_CURRENT_USER" or "HKCU" => Registry.CurrentUser,
            "HKEY_CLASSES_ROOT" => Registry.ClassesRoot,
            "HKEY_USERS" => Registry.Users,
            "HKEY_CURRENT_CONFIG" => Registry.CurrentConfig,
            _ => throw new ArgumentException("Unknown registry hive: " + hive, nameof(keyName))
        };

        using var key = baseKey.OpenSubKey(subKey);

        return key?.GetValueNames() ?? [];
    }

    /// <summary>
    /// The entries with a display name under the machine's Uninstall key, read through the 64-bit
    /// or the 32-bit (WOW6432Node) registry view. InstallDate (yyyyMMdd) is MinValue when missing.
    /// </summary>
    public List<InstalledApplication> ReadRegistryApplications(bool is64Bit = false)
    {
        List<InstalledApplication> applications = [];

        using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, is64Bit ? RegistryView.Registry64 : RegistryView.Registry32);
        using var uninstallKey = baseKey.OpenSubKey(UninstallKey);

        if (uninstallKey == null)
        {
            return applications;
        }

        foreach (var subKeyName in uninstallKey.GetSubKeyNames())
        {
            using var appKey = uninstallKey.OpenSubKey(subKeyName);
            var name = appKey?.GetValue("DisplayName")?.ToString();

            if (string.IsNullOrWhiteSpace(name))
            {
                continue;
            }

            applications.Add(new InstalledApplication
            {
                Name = name,
                Publisher = appKey!.GetValue("Publisher")?.ToString() ?? string.Empty,
                Version = appKey.GetValue("DisplayVersion")?.ToString() ?? string.Empty,
                InstallDate = DateTime.TryParseExact(appKey.GetValue("InstallDate")?.ToString(), "yyyyMMdd",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : DateTime.MinValue
            });
        }

        return applications;
    }
}
