namespace MiraDex.Core.Plugins.DeviceId;

/// <summary>
/// Provides a method for retrieving the unique identifier of the current device.
/// </summary>
/// <remarks>
/// Implementations of <see cref="IDeviceId"/> are responsible for retrieving a device-specific identifier, which can be used for
/// device registration, telemetry, or other scenarios where device identification is required.
/// </remarks>
public interface IDeviceId
{
    /// <summary>
    /// Returns a plain string; callers that key stored data on it depend on the value staying the
    /// same between runs.
    /// </summary>
    string GetDeviceId();
}
