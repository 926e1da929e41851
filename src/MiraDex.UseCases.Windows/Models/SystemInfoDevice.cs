namespace MiraDex.UseCases.Windows.Models;

/// <summary>
///     A device class (setup class GUID) with its devices
/// </summary>
public class SystemInfoDeviceClass
{
    public string Guid { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public List<SystemInfoDevice> Devices { get; set; } = [];
}

/// <summary>
///     A Plug and Play device with its driver
/// </summary>
public class SystemInfoDevice
{
    public string Name { get; set; } = string.Empty;
    public string Manufacturer { get; set; } = string.Empty;
    public string DeviceId { get; set; } = string.Empty;
    public string Location { get; set; } = string.Empty;
    public string DriverVersion { get; set; } = string.Empty;
    public string DriverProvider { get; set; } = string.Empty;
    public string Error { get; set; } = string.Empty;
}

/// <summary>
///     An attached Obvoto USB device
/// </summary>
public class SystemDescriptionDevice
{
    public string Name { get; set; } = string.Empty;
    public ushort Vid { get; set; }
    public ushort Pid { get; set; }
}
