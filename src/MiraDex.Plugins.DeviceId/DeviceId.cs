/*
 * Returns a persistent per-user device identifier, reading it from the current user's registry on
 * Windows or from a preferences plist otherwise. When the stored value is absent or empty, a new
 * identifier is generated and saved together with a UTC timestamp, so later calls return the same
 * value.
 */
using DeviceId;
using MiraDex.Core;
using MiraDex.Core.Plugins.DeviceId;
using MiraDex.Core.Plugins.Plist;

namespace MiraDex.Plugins.DeviceId;

public partial class DeviceId (IPlist plist) : IDeviceId
{
    private const string ObvotoRegistrySubKey = "Software\\obvoto\\ClientCoefficients";

    private static readonly string MiraDexDeviceIdKey = Constants.IsWindows ? "ERW" : "client_identifier_ERM";

    private static readonly string MiraDexTimeStampKey = Constants.IsWindows ? "ERW_timestamp" : "client_identifier_ERM_timestamp";

    private static readonly string MiraDexPreferenceFilePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Preferences",
        "com.obvoto.reporter.plist");

    public string GetDeviceId()
    {
        return Constants.IsWindows ? GetWindowsDeviceId() : GetMacDeviceId();
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    private string GetWindowsDeviceId()
    {
        string? result;

        // OpenSubKey yields null when the subkey is absent, which skips straight to creation
        // below.
        using var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ObvotoRegistrySubKey);

        if (key is not null)
        {
            // A missing value becomes an empty string and is handled like a missing key.
            result = key.GetValue(MiraDexDeviceIdKey)?.ToString() ?? string.Empty;
            key.Close();

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
        }

        // CreateSubKey also opens an existing subkey, so an empty stored value is overwritten in
        // place.
        using var newKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(ObvotoRegistrySubKey);
        result = GenerateDeviceId();
        newKey.SetValue(MiraDexDeviceIdKey, result);
        // The "s" format writes a sortable local-style timestamp without an offset.
        newKey.SetValue(MiraDexTimeStampKey, DateTime.UtcNow.ToString("s"));
        newKey.Close();
        return result;
    }

    private string GetMacDeviceId()
    {
        if (File.Exists(MiraDexPreferenceFilePath))
        {
            var result = plist.GetObject(MiraDexPreferenceFilePath, MiraDexDeviceIdKey).ToString() ??
                         string.Empty;

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
        }

        var newDeviceId = GenerateDeviceId();
        Dictionary<string, object> dictionary = new()
        {
            { MiraDexDeviceIdKey, newDeviceId },
            { MiraDexTimeStampKey, DateTime.UtcNow }
        };
        // The timestamp is stored as a DateTime object here, unlike the string written to the
        // registry.
        plist.Write(MiraDexPreferenceFilePath, dictionary);
        return newDeviceId;
    }
}
