using DeviceId;

namespace MiraDex.Plugins.DeviceId;

public partial class DeviceId
{
    /// <summary>
    /// Builds a new identifier from the machine name, OS version, user name and MAC address.
    /// </summary>
    private static string GenerateDeviceId()
    {
        return new DeviceIdBuilder()
            .AddMachineName()
            .AddOsVersion()
            .AddUserName()
            .AddMacAddress()
            .ToString();
    }
}
