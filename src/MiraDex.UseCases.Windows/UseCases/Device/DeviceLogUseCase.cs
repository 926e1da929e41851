/*
 * Writes a plain-text report of the machine's devices, grouped by device class, into a file called
 * Devices.log in the given output folder. It gets the class list from ISystemInformation, builds
 * the whole text in memory and then hands it to IFileSystem in a single CreateFile call.
 * Cancellation is checked only once, before any work.
 */
using System.Text;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.UseCases.Windows.UseCases.Device
{
    public class DeviceLogUseCase
        : IDeviceLogUseCase
    {
        private const string DeviceLogFileName = "Devices.log";

        private readonly IFileSystem _fileSystem;
        private readonly ILogger<DeviceLogUseCase> _logger;
        private readonly ISystemInformation _systemInfo;

        public DeviceLogUseCase(
            ILogger<DeviceLogUseCase> logger,
            ISystemInformation systemInfo,
            IFileSystem fileSystem)
        {
            _logger = logger;

            _systemInfo = systemInfo;
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Returns Success whenever no exception is thrown; if every class is empty, the file is
        /// still created, with empty content.
        /// </summary>
        public Task<DeviceLogResponse> Collect(string output, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Collect Device Log...");

            cancellationToken.ThrowIfCancellationRequested();

            var filePath = _fileSystem.PathCombine(output, DeviceLogFileName);

            var builder = new StringBuilder();
            // Classes with no devices are dropped, so no header appears without entries under it.
            foreach (var deviceClass in _systemInfo.GetDevices().Where(x => x.Devices.Count != 0).ToList())
            {
                // Layout example: a class "Ports" with one device "COM1" that only has a
                // manufacturer gives "+ Ports", then "|- COM1", then an indented "Manufacturer:"
                // line, then a blank line.
                builder.AppendLine($"+ {deviceClass.Name}");

                foreach (var device in deviceClass.Devices)
                {
                    builder.AppendLine($"|- {device.Name}");
                    // Each field is written only when it is neither null nor empty, so a device
                    // can have anywhere from zero to six detail lines; the padding after each
                    // label lines the values up in one column.
                    if (!string.IsNullOrEmpty(device.Manufacturer))
                    {
                        builder.AppendLine($"   Manufacturer:    {device.Manufacturer}");
                    }

                    if (!string.IsNullOrEmpty(device.DeviceId))
                    {
                        builder.AppendLine($"   Device ID:       {device.DeviceId}");
                    }

                    if (!string.IsNullOrEmpty(device.Location))
                    {
                        builder.AppendLine($"   Location:        {device.Location}");
                    }

                    if (!string.IsNullOrEmpty(device.DriverVersion))
                    {
                        builder.AppendLine($"   Driver version:  {device.DriverVersion}");
                    }

                    if (!string.IsNullOrEmpty(device.DriverProvider))
                    {
                        builder.AppendLine($"   Driver provider: {device.DriverProvider}");
                    }

                    if (!string.IsNullOrEmpty(device.Error))
                    {
                        builder.AppendLine($"   Error:           {device.Error}");
                    }
                }

                // A blank line ends each class block so that classes stay visually apart.
                builder.AppendLine(string.Empty);
            }

            var content = builder.ToString();
            // The text is written in one go after the loop, so a failure while building it leaves
            // no partial file behind from this method.
            _fileSystem.CreateFile(filePath, content);

            _logger.LogInformation("Collect Device Log end!");

            return Task.FromResult(DeviceLogResponse.Success);
        }
    }
}
