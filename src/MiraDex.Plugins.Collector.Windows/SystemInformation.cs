/*
 * Gathers a hardware and software description of the local Windows machine from WMI queries,
 * registry keys and User32 screen metrics, and renders it as a fixed-width text report.
 * GetSystemDescription fills one SystemDescription step by step and hands BIOS, processor and
 * video details to the private Update helpers. GetSystemInfo turns that object plus GetOSVersion
 * into the report, and DumpSystemInfo sends the report to the log. Separate public queries cover
 * installed updates, Plug and Play devices grouped by class, the vendor's attached devices and the
 * logical processor count. All WMI access goes through GetManagementItems, GetManagementItem and
 * GetWmiObject, and most failures are written to Trace and leave the affected fields at their
 * defaults rather than stopping collection.
 */
using MiraDex.UseCases.Windows.BaseClasses;
using MiraDex.UseCases.Windows.Models;
using MiraDex.UseCases.Windows.PluginInterfaces;
using Microsoft.Win32;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text.RegularExpressions;
using System.Management;

namespace MiraDex.Plugins.Collector.Windows
{

    /// <summary>
    /// Interface class to obtain collect system information from a Windows machine.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class SystemInformation : ISystemInformation
    {
        /// <summary>
        /// Index values passed to GetSystemMetrics in GetSystemDescription: primary screen width
        /// and height, monitor count, and virtual screen width and height. They are read at the
        /// moment of collection, so the description reflects the display setup at that time.
        /// </summary>
        private const int SMCXSCREEN = 0;
        private const int SMCYSCREEN = 1;
        private const int SMCMONITORS = 80;
        private const int SMCXVIRTUALSCREEN = 78;
        private const int SMCYVIRTUALSCREEN = 79;

        /// <summary>
        /// Win32 GetSystemMetrics from User32 takes one of the indices above and returns an int,
        /// which GetSystemDescription formats into strings such as "1920x1080".
        /// </summary>
        [DllImport("User32.dll")]
        internal static extern int GetSystemMetrics(int metric);

        /// <summary>
        /// Obtain OS Version information
        /// </summary>
        /// <param name="appendVersion"></param>
        /// <returns></returns>
        public static string GetOSVersion(bool appendVersion)
        {
            try
            {
                // Starts from the process's OS version. The first Win32_OperatingSystem instance
                // then overrides caption, version and architecture, while the service pack always
                // comes from Environment.OSVersion.
                OperatingSystem os = Environment.OSVersion;
                string caption = string.Empty;
                string servicePack = os.ServicePack;
                string version = os.Version.ToString();
                string architecture = string.Empty;
                // The WMI query runs inside the outer try, because GetManagementItem does not
                // guard the query itself. A query failure therefore makes the whole method return
                // an empty string instead of a partial result.
                var wmi = GetManagementItem("Win32_OperatingSystem");
                try
                {
                    if (wmi != null)
                    {
                        caption = wmi["Caption"]?.ToString() ?? string.Empty;
                        // A missing Version property produces an empty string here, which replaces
                        // the Environment.OSVersion value set above instead of falling back to it.
                        version = wmi["Version"]?.ToString() ?? string.Empty;
                        architecture = wmi["OSArchitecture"]?.ToString() ?? string.Empty;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }

                // Pieces are joined with single spaces. A caption "Example OS", an empty service
                // pack, architecture "64-bit" and appendVersion true give "Example OS 64-bit
                // (10.0.20348)". When WMI returned nothing, the caption is empty and the text
                // starts with a space, for example " (10.0.20348.0)" from Environment.OSVersion.
                string retval = caption;
                if (servicePack.Length > 0)
                {
                    retval = retval + " " + servicePack;
                }
                if (architecture.Length > 0)
                {
                    retval = retval + " " + architecture;
                }
                if (appendVersion)
                {
                    retval = retval + " (" + version + ")";
                }

                return retval;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes system information on a Windows PC, formatted into an information string, to the log.
        /// Note this is a utility method that leverages GetSystemInfo.
        /// </summary>
        /// <param name="productName">The name of the product version being reported. Used for description</param>
        /// <param name="includeUserName">Whether or not to include the name of the current logged in user</param>
        /// <param name="systemDescription">Optional - Hardware info about the system. will be computed if null</param>
        public void DumpSystemInfo(string productName, bool includeUserName = true, SystemDescription? systemDescription = null)
        {
            // GetSystemInfo computes the description when none is passed. When that collection
            // fails it returns an empty string, and in that case nothing is logged.
            string info = GetSystemInfo(productName, includeUserName, systemDescription);
            if (string.IsNullOrEmpty(info) == false)
            {
                // The report is logged as one raw Info entry, so its embedded newlines and
                // separator rows stay intact.
                Log.Instance.TraceRaw(System.Diagnostics.TraceLevel.Info, info);
            }
        }

        /// <summary>
        /// Obtain system information on a Windows PC formatted into an information string.
        /// </summary>
        /// <param name="productName">The name of the product version being reported. Used for description</param>
        /// <param name="includeUserName">Whether or not to include the name of the current logged in user</param>
        /// <param name="systemDescription">Optional - Hardware info about the system. will be computed if null</param>
        /// <returns>Complete formatted string of system information details</returns>
        public string GetSystemInfo(string productName, bool includeUserName = true, SystemDescription? systemDescription = null)
        {
            string OSVersion;
            try
            {
                // Both calls run before any text is built, and a caller-supplied description skips
                // the slow collection entirely. If either call throws, the method returns an empty
                // string, which DumpSystemInfo treats as nothing to log.
                systemDescription ??= GetSystemDescription();
                OSVersion = GetOSVersion(true);
            }
            catch
            {
                return string.Empty;
            }

            string processorArchitecture = string.Empty;
            try
            {
                // The header architecture comes from this assembly's name metadata, which is a
                // ProcessorArchitecture enum name such as MSIL or Amd64, not from the machine. A
                // failure leaves the parentheses after the product name empty.
                var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                if (executingAssembly != null)
                {
                    var processorAssemblyName = executingAssembly.GetName();
                    if (processorAssemblyName != null)
                    {
                        processorArchitecture = processorAssemblyName.ProcessorArchitecture.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            var retval = string.Empty;
            // The report always begins with a newline. The banner with the product name and
            // architecture is written only when a product name is given.
            retval += "\n";

            if (!string.IsNullOrEmpty(productName))
            {
                retval += "================================================================================\n";
                retval = retval + productName + " (" + processorArchitecture + ")\n";
                retval += "================================================================================\n";
            }
            // Uses the version of the process's entry assembly. When there is no entry assembly,
            // the label is followed by nothing.
            retval = retval + "Product version:                " + System.Reflection.Assembly.GetEntryAssembly()?.GetName()?.Version + "\n";
            retval += "--------------------------------------------------------------------------------\n";
            retval = retval + "PC System type:                 " + systemDescription.PcSystemType + "\n";
            retval = retval + "System type:                    " + systemDescription.SystemType + "\n";
            retval = retval + "OS version:                     " + OSVersion + "\n";
            retval = retval + "Language:                       " + systemDescription.Language + "\n";
            if (includeUserName)
            {
                // The Username line prints PrimaryOwnerName as read from Win32_ComputerSystem in
                // GetSystemDescription.
                retval = retval + "Username:                       " + systemDescription.PrimaryOwnerName + "\n";
            }

            retval += "--------------------------------------------------------------------------------\n";
            retval = retval + "Internet Explorer:              " + systemDescription.InternetExplorerVersion + "\n";
            retval = retval + "WebBrowser control:             " + systemDescription.BrowserControlVersion + "\n";

            retval += "--------------------------------------------------------------------------------\n";
            // The custom format ".0" keeps exactly one decimal: 7.9 prints "7.9", 0.5 prints ".5",
            // and a score left at 0 prints ".0".
            retval = retval + "System score:                   " + $"{systemDescription.Experience.ScoreSystem:.0}" + "\n";
            retval = retval + "Processor:                      " + $"{systemDescription.Experience.ScoreCpu:.0}" + "\n";
            retval = retval + "Memory (RAM):                   " + $"{systemDescription.Experience.ScoreRam:.0}" + "\n";
            retval = retval + "Graphics:                       " + $"{systemDescription.Experience.ScoreGraphics:.0}" + "\n";
            retval = retval + "Gaming graphics:                " + $"{systemDescription.Experience.ScoreGamingGraphics:.0}" + "\n";
            retval = retval + "Primary hard disk:              " + $"{systemDescription.Experience.ScorePrimaryHdd:.0}" + "\n";

            retval += "--------------------------------------------------------------------------------\n";
            retval = retval + "Mainboard manufacturer:         " + systemDescription.MainboardManufacturer + "\n";
            retval = retval + "Mainboard model:                " + systemDescription.MainboardModel + "\n";
            retval = retval + "Mainboard BIOS manufacturer:    " + systemDescription.MainboardBiosManufacturer + "\n";
            retval = retval + "Mainboard BIOS name:            " + systemDescription.MainboardBiosName + "\n";
            retval = retval + "Mainboard BIOS version:         " + systemDescription.MainboardBiosVersionText + "\n";
            retval = retval + "Mainboard BIOS SMBIOS version:  " + systemDescription.MainboardBiosVersion + "\n";

            retval += "--------------------------------------------------------------------------------\n";
            retval = retval + "Processor name:                 " + systemDescription.ProcessorName + "\n";
            retval = retval + "Processor cores:                " + systemDescription.ProcessorCores.ToString() + "\n";
            retval = retval + "Processor logical cores:        " + systemDescription.ProcessorLogicalCores.ToString() + "\n";
            // The clock speed is printed as stored, for example 3600 becomes "3600 MHz". It is 0
            // when the processor query failed.
            string strClockSpeed = systemDescription.ProcessorMaxClockSpeedMHz + " MHz";
            retval = retval + "Processor maximum clock speed:  " + strClockSpeed + "\n";

            retval += "--------------------------------------------------------------------------------\n";
            // Bytes are divided by 1024 three times and shown with two decimals, so 17179869184
            // becomes "16.00 GB".
            string strPhysicalMemory = string.Format("{0:F2} GB", systemDescription.TotalPhysicalMemoryBytes / 1024.0 / 1024.0 / 1024.0);
            retval = retval + "Physical memory:                " + strPhysicalMemory + "\n";
            retval = retval + "Memory speed:                   " + systemDescription.MemorySpeed.ToString() + " MHz \n";

            // Each graphics device gets its own block led by a separator. With no devices, no
            // graphics section appears.
            foreach (var gc in systemDescription.GraphicsDevices)
            {
                retval += "--------------------------------------------------------------------------------\n";
                retval = retval + "Graphics name:                  " + gc.GraphicsName + "\n";
                retval = retval + "Graphics processor:             " + gc.GraphicsProcessor + "\n";
                retval = retval + "Graphics memory:                " + gc.GraphicsMemory + "\n";
                retval = retval + "Graphics driver:                " + gc.GraphicsDriverVersion + "\n";
            }

            retval += "--------------------------------------------------------------------------------\n";
            // All sound device names share one section, one line each, in the order
            // GetSystemDescription collected them.
            foreach (var sound_dev in systemDescription.SoundDevices)
            {
                retval = retval + "Soundcard name:                 " + sound_dev + "\n";
            }

            retval += "--------------------------------------------------------------------------------\n";
            retval = retval + "Monitor count:                  " + systemDescription.MonitorCount + "\n";
            retval = retval + "Monitor size:                   " + systemDescription.MonitorSize + "\n";
            retval = retval + "Monitor virtual size:           " + systemDescription.MonitorVirtualSize + "\n";

            retval += "--------------------------------------------------------------------------------\n";
            // Lists only adapters that GetSystemDescription found with IPEnabled set. Each
            // adapter's block ends with its own separator.
            foreach (var network in systemDescription.ActiveNetworkController)
            {
                retval = retval + "Controller name:                 " + network.ControllerName + "\n";
                retval = retval + "MAC Adress     :                 " + network.MacAddress + "\n";
                retval = retval + "IP4 Adress     :                 " + network.Ip4Address + "\n";
                retval = retval + "Default Gateway :                 " + network.DefaultGateway + "\n";
                retval = retval + "Subnet Mask    :                 " + network.SubnetMask + "\n";
                retval += "--------------------------------------------------------------------------------\n";
            }

            try
            {
                // The power settings text and its trailing separator are appended only when
                // PowerSettings.GetCurrentPowerSettings returns without throwing. Otherwise the
                // failure is traced and the report continues with the device list.
                retval = retval + PowerSettings.GetCurrentPowerSettings() + "\n";
                retval += "--------------------------------------------------------------------------------\n";
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            foreach (var d in systemDescription.ObvotoDevices)
            {
                // VID and PID print as four uppercase hex digits, so Vid 0x1234 and Pid 0x63 give
                // "(VID: 0x1234 PID: 0x0063)".
                retval = retval + "Obvoto Device:                   " + d.Name + " (VID: 0x" + d.Vid.ToString("X4") + " PID: 0x" + d.Pid.ToString("X4") + ")\n";
            }

            retval += "--------------------------------------------------------------------------------\n";
            retval += "Installed Obvoto Drivers:\n";
            retval += "-------------------------\n";
            // Entries come from the driver dictionary built in GetSystemDescription: the key,
            // which is the driver description, on one line, and its version indented below.
            foreach (var d in systemDescription.ObvotoDrivers.Keys)
            {
                retval += d + "\n";
                retval = retval + "    Version: " + systemDescription.ObvotoDrivers[d] + "\n";
            }
            retval += "================================================================================\n";
            return retval;
        }

        /// <summary>
        /// Collects the system properties and the attached Obvoto devices and drivers.
        /// </summary>
        /// <param name="useNewQueryStyle">Whether the processor information is read with the newer per-property query style</param>
        /// <returns>SystemDescription that contains the system properties and attached Obvoto devices</returns>
        public SystemDescription GetSystemDescription(bool useNewQueryStyle = true)
        {
            // Fills one SystemDescription in a fixed order: screen metrics, then WMI classes,
            // registry lookups, the vendor device scan, the driver registry scan and network
            // adapters. Each LogWmiQuery call marks the step about to run, and the total elapsed
            // time is traced at the end.
            var desc = new SystemDescription();

            var startTime = DateTime.Now;
            LogWmiQuery(startTime, "ENTER");

            desc.Language = CultureInfo.CurrentUICulture.EnglishName;
            // Monitor fields are stored as strings, with sizes written as width x height. For
            // example, two 1920x1080 displays side by side give a virtual size of "3840x1080".
            desc.MonitorCount = GetSystemMetrics(SMCMONITORS).ToString();
            desc.MonitorSize = GetSystemMetrics(SMCXSCREEN).ToString() + "x" + GetSystemMetrics(SMCYSCREEN).ToString();
            desc.MonitorVirtualSize = GetSystemMetrics(SMCXVIRTUALSCREEN).ToString() + "x" + GetSystemMetrics(SMCYVIRTUALSCREEN).ToString();

            // Win32_ComputerSystem
            // https://learn.microsoft.com/en-us/previous-versions/windows/desktop/legacy/aa394239(v=vs.85)
            LogWmiQuery(startTime, "Win32_ComputerSystem");
            // This query is not inside any try, and the same holds for CIM_PhysicalMemory and
            // Win32_BaseBoard below. If the query itself throws, the exception leaves
            // GetSystemDescription, and GetSystemInfo turns it into an empty report. Only the
            // property reads are guarded.
            var item = GetManagementItem("Win32_ComputerSystem");
            if (item != null)
            {
                try
                {
                    desc.Domain = item["Domain"]?.ToString() ?? string.Empty;
                    desc.Name = item["Name"]?.ToString() ?? string.Empty;
                    desc.SystemType = item["SystemType"]?.ToString() ?? string.Empty;
                    desc.PrimaryOwnerName = item["PrimaryOwnerName"]?.ToString() ?? string.Empty;
                    // Convert.ToInt64 turns a missing value into 0. The item already fetched is
                    // handed to GetPCSystemType so it does not repeat the Win32_ComputerSystem
                    // query.
                    desc.TotalPhysicalMemoryBytes = Convert.ToInt64(item["TotalPhysicalMemory"]);
                    desc.PcSystemType = GetPCSystemType(item);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }

            LogWmiQuery(startTime, "CIM_PhysicalMemory");
            item = GetManagementItem("CIM_PhysicalMemory");
            if (item != null)
            {
                try
                {
                    // Speed comes from the first memory module returned and no others.
                    // Convert.ToInt16 gives 0 for a missing value, and a conversion failure keeps
                    // MemorySpeed at its prior value.
                    desc.MemorySpeed = Convert.ToInt16(item["Speed"]);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }

            try
            {
                // Unlike the queries above, this query is inside the try. All six scores share
                // that one try, so a conversion failure partway through leaves the later scores
                // untouched while earlier ones are already set.
                LogWmiQuery(startTime, "Win32_WinSAT");
                item = GetManagementItem("Win32_WinSAT");
                if (item != null)
                {
                    desc.Experience.ScoreSystem = Convert.ToDouble(item["WinSPRLevel"]);
                    desc.Experience.ScoreCpu = Convert.ToDouble(item["CPUScore"]);
                    desc.Experience.ScoreRam = Convert.ToDouble(item["MemoryScore"]);
                    desc.Experience.ScoreGraphics = Convert.ToDouble(item["GraphicsScore"]);
                    desc.Experience.ScoreGamingGraphics = Convert.ToDouble(item["D3DScore"]);
                    desc.Experience.ScorePrimaryHdd = Convert.ToDouble(item["DiskScore"]);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            LogWmiQuery(startTime, "Win32_BaseBoard");
            item = GetManagementItem("Win32_BaseBoard");
            if (item != null)
            {
                try
                {
                    desc.MainboardManufacturer = item["Manufacturer"]?.ToString() ?? string.Empty;
                    desc.MainboardModel = item["Product"]?.ToString() ?? string.Empty;
                    // MainboardSerial is collected here, but GetSystemInfo does not print it.
                    desc.MainboardSerial = item["SerialNumber"]?.ToString() ?? string.Empty;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }

            LogWmiQuery(startTime, "UpdateWmiBios");
            // The BIOS and processor helpers write into desc through the ref parameter. The BIOS
            // query is unguarded there as well, so its failure also leaves this method.
            UpdateWmiBios(ref desc);

            LogWmiQuery(startTime, "UpdateWmiProcessorInfo");
            // The default per-property style issues one Win32_Processor query per value, and each
            // one falls back to 0 on failure. The older style reads every value from one instance
            // inside a single try.
            if (useNewQueryStyle)
            {
                UpdateWmiProcessorInfoNew(ref desc);
            }
            else
            {
                UpdateWmiProcessorInfo(ref desc);
            }

            LogWmiQuery(startTime, "UpdateWmiVideoController");
            UpdateWmiVideoController(ref desc);

            LogWmiQuery(startTime, "Win32_SoundDevice");
            // Sound device names are added in WMI order and nameless devices are skipped. A
            // failure while enumerating keeps the names collected so far.
            var collection = GetManagementItems("Win32_SoundDevice");
            if (collection != null)
            {
                try
                {
                    // A name read failure is traced for that device alone. The empty name then
                    // keeps the device out of the list without ending the loop.
                    foreach (var soundDevice in collection)
                    {
                        if (soundDevice != null)
                        {
                            string sSpecialName = string.Empty;
                            try
                            {
                                sSpecialName = soundDevice["Name"]?.ToString() ?? string.Empty;
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine(ex.Message);
                            }

                            if (string.IsNullOrEmpty(sSpecialName) == false)
                            {
                                desc.SoundDevices.Add(sSpecialName);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }

            try
            {
                // Reads the Version value under the Internet Explorer key in HKLM, but only when
                // the key exists.
                var internetExplorer = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Internet Explorer");
                if (internetExplorer != null)
                {
                    desc.InternetExplorerVersion = internetExplorer?.GetValue("Version")?.ToString() ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            LogWmiQuery(startTime, "Win32_PnPEntity");
            desc.ObvotoDevices = GetObvotoDevices();

            LogWmiQuery(startTime, "Media Class Devices");
            // Registry.GetValue needs a full path that includes the hive name, while OpenSubKey on
            // LocalMachine takes a relative one, so the same class key is written in both forms.
            string DriverKeyBase = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{4D36E96C-E325-11CE-BFC1-08002BE10318}\";
            var MediaClassKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Class\{4D36E96C-E325-11CE-BFC1-08002BE10318}");
            if (MediaClassKey != null)
            {
                foreach (var subKeyName in MediaClassKey.GetSubKeyNames())
                {
                    try
                    {
                        // A missing MatchingDeviceId value yields the "ERROR" default, which
                        // contains neither search string and is therefore skipped. A missing
                        // subkey makes GetValue return null. The Contains checks are
                        // case-sensitive and look for the lowercase strings.
                        string? configuredVID = (string?)Registry.GetValue(DriverKeyBase + subKeyName, @"MatchingDeviceId", "ERROR");
                        if(configuredVID != null)
                        {
                            if (configuredVID.Contains("0fd9") || configuredVID.Contains("1cfa"))
                            {
                                var driverDesc = (string?)Registry.GetValue(DriverKeyBase + subKeyName, @"DriverDesc", "ERROR");
                                var driverVersion = (string?)Registry.GetValue(DriverKeyBase + subKeyName, @"DriverVersion", "ERROR");
                                // Dictionary.Add throws on a repeated driver description, and that
                                // exception is caught for this subkey alone, so the first entry
                                // with a given description is the one kept. A value that is not a
                                // string fails the cast in the same way and is also traced and
                                // skipped.
                                desc.ObvotoDrivers.Add(driverDesc ?? string.Empty, driverVersion ?? string.Empty);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }
                }
            }

            try
            {
                LogWmiQuery(startTime, "Win32_NetworkAdapterConfiguration");
                // Every adapter configuration is returned, but only those whose IPEnabled is true
                // produce an entry.
                ManagementObjectCollection NetworkConfigurations = GetManagementItems("Win32_NetworkAdapterConfiguration", null);
                if (NetworkConfigurations != null)
                {
                    foreach (ManagementObject Network in NetworkConfigurations)
                    {
                        SystemDescBasicNetworkConnection description = new();
                        // The cast expects IPEnabled to be present. A null value throws, and the
                        // outer catch then ends the whole network scan while keeping the adapters
                        // already added.
                        if ((bool)Network["IPEnabled"])
                        {
                            if (Network["Caption"] != null)
                            {
                                description.ControllerName = (Network["Caption"])?.ToString() ?? string.Empty;
                            }
                            if (Network["MACAddress"] != null)
                            {
                                description.MacAddress = (Network["MACAddress"])?.ToString() ?? string.Empty;
                            }
                            if (Network["IPAddress"] != null)
                            {
                                // IPAddress, DefaultIPGateway and IPSubnet are string arrays, and
                                // only the first element of each is stored. Null or empty arrays
                                // leave the matching field as the new object holds it.
                                string[]? aIP = (string[]?)Network["IPAddress"];
                                if (aIP != null && aIP.Length > 0)
                                {
                                    description.Ip4Address = aIP[0];
                                }
                            }
                            if (Network["DefaultIPGateway"] != null)
                            {
                                string[]? aIP = (string[]?)Network["DefaultIPGateway"];
                                if (aIP != null && aIP.Length > 0)
                                {
                                    description.DefaultGateway = aIP[0];
                                }
                            }
                            if (Network["IPSubnet"] != null)
                            {
                                string[]? aIP = (string[]?)Network["IPSubnet"];
                                if (aIP != null && aIP.Length > 0)
                                {
                                    description.SubnetMask = aIP[0];
                                }
                            }
                            // Adapters are added even when all their fields stayed unset, as long
                            // as IPEnabled was true.
                            desc.ActiveNetworkController.Add(description);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            // The elapsed time is measured from the same startTime that was handed to each
            // LogWmiQuery call, so it covers the whole collection.
            Trace.WriteLine("EGCW: GetSystemDescription took " + (DateTime.Now - startTime).TotalMilliseconds + " msec");

            return desc;
        }

        /// <summary>
        /// Returns number of logical processors (logical cores) available on this system
        /// </summary>
        /// <returns>number of logical processors (logical cores) available on this system</returns>
        public int GetNumLogicalProcessors()
        {
            // GetWmiObjectAsInt returns 0 both for a failed query and for a missing value. A 0 is
            // therefore treated as unknown and replaced by Environment.ProcessorCount.
            int logicalProcessors = GetWmiObjectAsInt("NumberOfLogicalProcessors", "Win32_Processor");

            if (logicalProcessors == 0)
            {
                logicalProcessors = Environment.ProcessorCount;
            }

            return logicalProcessors;
        }

        /// <summary>
        /// Returns the name of the processor in this system
        /// </summary>
        /// <returns>the name of the processor</returns>
        public string GetProcessorName(ManagementObject? item = null)
        {
            string sProcessorName = string.Empty;
            try
            {
                // The registry entry for processor index 0 is tried first. The WMI Name is
                // consulted only when that yields nothing, and a passed-in item avoids a second
                // query.
                RegistryKey rk = Registry.LocalMachine;
                rk = rk.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0");
                if (rk != null)
                {
                    sProcessorName = rk?.GetValue("ProcessorNameString")?.ToString() ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            if (string.IsNullOrEmpty(sProcessorName))
            {
                // With no item given, GetWmiObject runs outside any try here, so a WMI failure
                // propagates to the caller. The later property read is guarded separately.
                var wmi = item ?? GetWmiObject("Name", "Win32_Processor");
                if (wmi != null)
                {
                    try
                    {
                        sProcessorName = wmi["Name"]?.ToString() ?? string.Empty;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }
                }
            }

            // Returns an empty string when neither the registry nor WMI produced a name.
            return sProcessorName;
        }

        /// <summary>
        /// Returns the PC system type, which details whether the device is a desktop,
        /// mobile (laptop), tablet, enterprise server, workstation, etc.
        /// </summary>
        /// <returns>the pc system type</returns>
        public string GetPCSystemType(ManagementObject? item = null)
        {
            string ret = string.Empty;

            // Without an item, the first Win32_ComputerSystem instance is fetched, and that query
            // is not guarded here.
            var wmi = item ?? GetManagementItem("Win32_ComputerSystem");
            if (wmi != null)
            {
                try
                {
                    // Convert.ToUInt16 turns a missing value into 0, which gives "Unspecified".
                    // Codes above 7 fall to default and return an empty string. For example, 2
                    // maps to "Mobile".
                    switch (Convert.ToUInt16(wmi["PCSystemType"]))
                    {
                        case 0:
                            ret = "Unspecified";
                            break;
                        case 1:
                            ret = "Desktop";
                            break;
                        case 2:
                            ret = "Mobile";
                            break;
                        case 3:
                            ret = "Workstation";
                            break;
                        case 4:
                            ret = "Enterprise Server";
                            break;
                        case 5:
                            ret = "Small Office and Home Office (SOHO) Server";
                            break;
                        case 6:
                            ret = "Appliance PC";
                            break;
                        case 7:
                            ret = "Performance Server";
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns an array of installed system updates as a `List<InstalledSystemUpdate>`
        /// </summary>
        /// <param name="downloadDetails">Whether or not additional information should also be downloaded</param>
        /// <returns>An array of installed system updates as a `List<InstalledSystemUpdate>`</returns>
        public List<InstalledSystemUpdate> GetInstalledSystemUpdates(bool downloadDetails)
        {
            List<InstalledSystemUpdate> updates = [];

            // Produces one entry per Win32_QuickFixEngineering instance, in WMI order. Any failure
            // outside the per-download try ends the scan and returns what was gathered so far.
            try
            {
                // Win32_QuickFixEngineering
                // https://msdn.microsoft.com/en-us/library/windows/desktop/aa394391(v=vs.85).aspx

                var updateObjects = GetManagementItems("Win32_QuickFixEngineering");
                if (updateObjects != null)
                {
                    foreach (var update in updateObjects)
                    {
                        if (update != null)
                        {
                            var systemUpdate = new InstalledSystemUpdate();

                            if (update["HotFixID"] != null)
                            {
                                systemUpdate.HotFixId = update["HotFixID"]?.ToString() ?? string.Empty;
                                // IDs longer than nine characters are cut, so "KB12345678" becomes
                                // "KB1234567".
                                if (systemUpdate.HotFixId.Length > 9)
                                {
                                    systemUpdate.HotFixId = systemUpdate.HotFixId.Substring(0, 9);
                                }
                            }

                            if (update["Caption"] != null)
                            {
                                systemUpdate.Caption = update["Caption"]?.ToString() ?? string.Empty;
                            }

                            if (update["InstalledOn"] != null)
                            {
                                var InstallDateString = update["InstalledOn"]?.ToString() ?? string.Empty;
                                // InstalledOn is parsed with en-US rules, so month and day order
                                // does not depend on the machine's culture. If parsing fails,
                                // TryParse leaves result as DateTime.MinValue, and that value is
                                // stored.
                                var provider = CultureInfo.CreateSpecificCulture("en-US");
                                DateTime.TryParse(InstallDateString, provider, DateTimeStyles.None, out var result);
                                systemUpdate.InstalledOn = result;
                            }

                            if (update["Description"] != null)
                            {
                                systemUpdate.Description = update["Description"]?.ToString() ?? string.Empty;
                            }

                            // The Caption text is used directly as the address to download, and
                            // only the page title is kept.
                            if (downloadDetails && !string.IsNullOrEmpty(systemUpdate.Caption))
                            {
                                // if enabled attempt to download additional info (takes longer)
                                try
                                {
                                    // A new client is created for each update and downloads run
                                    // one after another, so with details enabled the total time
                                    // grows with the number of updates.
                                    WebClient webClient = new WebClientTimeOut()
                                    {
                                        TimeOut = 1000
                                    }; // 1.0s timeout

                                    string downloadString = webClient.DownloadString(systemUpdate.Caption);
                                    if (!string.IsNullOrEmpty(downloadString))
                                    {
                                        // The lazy group captures the text between the first pair
                                        // of title tags, with surrounding whitespace trimmed.
                                        // Without Singleline, '.' stops at line breaks, so a title
                                        // split across lines does not match.
                                        var regex = new Regex("<title>\\s*(.+?)\\s*</title>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                                        Match match = regex.Match(downloadString);
                                        if (match.Success)
                                        {
                                            systemUpdate.Details = match.Groups[1].Value;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Trace.WriteLine(ex.Message);
                                }
                            }

                            updates.Add(systemUpdate);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            return updates;
        }

        /// <summary>
        /// Enumerates the devices on the system into a List of <see cref="SystemInfoDeviceClass"/>
        /// </summary>
        /// <param name="classGuid">Optional - If this is specified it narrows results based on the specific class guid provided</param>
        /// <returns>List of device classes that contain the device information</returns>
        public List<SystemInfoDeviceClass> GetDevices(string? classGuid = null)
        {
            List<SystemInfoDeviceClass> result = [];

            // add an unknown category. this is used to contain
            // devices that do not belong to any classes
            if (classGuid == null)
            {
                // With no filter, a catch-all class with an empty Guid is added first. Devices
                // whose ClassGuid is empty land in it, because their class string is also empty.
                var uknownClass = new SystemInfoDeviceClass()
                {
                    Guid = string.Empty,
                    Name = "_UNKNOWN_"
                };
                result.Add(uknownClass);
            }

            try
            {
                // select devices from...
                // https://msdn.microsoft.com/en-us/library/windows/desktop/aa394353(v=vs.85).aspx
                string? whereClause = null;
                if (!string.IsNullOrEmpty(classGuid))
                {
                    // The GUID is placed inside a WQL string literal, so backslashes are doubled
                    // and single quotes are escaped first. The same where clause filters both the
                    // device query and the signed-driver query.
                    var escapedClassGuid = classGuid.Replace("\\", "\\\\").Replace("'", "\\'");
                    whereClause = "where ClassGuid='" + escapedClassGuid + "'";
                }
                var devicesQuery = GetManagementItems("Win32_PnPEntity", whereClause);

                // query for signed driver information
                // https://msdn.microsoft.com/en-us/library/windows/desktop/aa394375.aspx
                var driverQuery = GetManagementItems("Win32_PnPSignedDriver", whereClause);

                if (devicesQuery != null)
                {
                    foreach (ManagementObject device in devicesQuery)
                    {
                        if (device != null)
                        {
                            var testDevice = new SystemInfoDevice
                            {
                                Name = PropToString(device, "Caption")
                            };
                            // Devices without a Caption are dropped entirely and never reach a
                            // class.
                            if (!string.IsNullOrEmpty(testDevice.Name))
                            {
                                var deviceClass = PropToString(device, "ClassGuid");

                                testDevice.Manufacturer = PropToString(device, "Manufacturer");
                                testDevice.DeviceId = PropToString(device, "DeviceID");

                                Int32 iProblemCode = 0;
                                try
                                {
                                    // A missing or non-numeric ConfigManagerErrorCode leaves
                                    // iProblemCode at 0, so the device is treated as having no
                                    // problem.
                                    Int32.TryParse(PropToString(device, "ConfigManagerErrorCode"), out iProblemCode);
                                }
                                catch (Exception ex)
                                {
                                    Trace.WriteLine(ex.Message);
                                }

                                // > 0 if there's an error, so add it to the output
                                if (iProblemCode != 0)
                                {
                                    // Code 22 gives "Code 22 - Device is disabled.", while a code
                                    // above 31 keeps only the "Code N - " prefix.
                                    testDevice.Error = "Code " + iProblemCode.ToString() + " - ";
                                    switch (iProblemCode)
                                    {
                                        case 0:
                                            testDevice.Error += "Device is working properly.";
                                            break;
                                        case 1:
                                            testDevice.Error += "Device is not configured correctly.";
                                            break;
                                        case 2:
                                            testDevice.Error += "Windows cannot load the driver for this device.";
                                            break;
                                        case 3:
                                            testDevice.Error += "Driver for this device might be corrupted, or the system may be low on memory or other resources.";
                                            break;
                                        case 4:
                                            testDevice.Error += "Device is not working properly. One of its drivers or the registry might be corrupted.";
                                            break;
                                        case 5:
                                            testDevice.Error += "Driver for the device requires a resource that Windows cannot manage.";
                                            break;
                                        case 6:
                                            testDevice.Error += "Boot configuration for the device conflicts with other devices.";
                                            break;
                                        case 7:
                                            testDevice.Error += "Cannot filter.";
                                            break;
                                        case 8:
                                            testDevice.Error += "Driver loader for the device is missing.";
                                            break;
                                        case 9:
                                            testDevice.Error += "Device is not working properly. The controlling firmware is incorrectly reporting the resources for the device.";
                                            break;
                                        case 10:
                                            testDevice.Error += "Device cannot start.";
                                            break;
                                        case 11:
                                            testDevice.Error += "Device failed.";
                                            break;
                                        case 12:
                                            testDevice.Error += "Device cannot find enough free resources to use.";
                                            break;
                                        case 13:
                                            testDevice.Error += "Windows cannot verify the device's resources.";
                                            break;
                                        case 14:
                                            testDevice.Error += "Device cannot work properly until the computer is restarted.";
                                            break;
                                        case 15:
                                            testDevice.Error += "Device is not working properly due to a possible re-enumeration problem.";
                                            break;
                                        case 16:
                                            testDevice.Error += "Windows cannot identify all of the resources that the device uses.";
                                            break;
                                        case 17:
                                            testDevice.Error += "Device is requesting an unknown resource type.";
                                            break;
                                        case 18:
                                            testDevice.Error += "Device drivers must be reinstalled.";
                                            break;
                                        case 19:
                                            testDevice.Error += "Failure using the VxD loader.";
                                            break;
                                        case 20:
                                            testDevice.Error += "Registry might be corrupted.";
                                            break;
                                        case 21:
                                            testDevice.Error += "System failure. If changing the device driver is ineffective, see the hardware documentation. Windows is removing the device.";
                                            break;
                                        case 22:
                                            testDevice.Error += "Device is disabled.";
                                            break;
                                        case 23:
                                            testDevice.Error += "System failure. If changing the device driver is ineffective, see the hardware documentation.";
                                            break;
                                        case 24:
                                            testDevice.Error += "Device is not present, not working properly, or does not have all of its drivers installed.";
                                            break;
                                        case 25:
                                            testDevice.Error += "Windows is still setting up the device.";
                                            break;
                                        case 26:
                                            testDevice.Error += "Windows is still setting up the device.";
                                            break;
                                        case 27:
                                            testDevice.Error += "Device does not have valid log configuration.";
                                            break;
                                        case 28:
                                            testDevice.Error += "Device drivers are not installed.";
                                            break;
                                        case 29:
                                            testDevice.Error += "Device is disabled. The device firmware did not provide the required resources.";
                                            break;
                                        case 30:
                                            testDevice.Error += "Device is using an IRQ resource that another device is using.";
                                            break;
                                        case 31:
                                            testDevice.Error += "Device is not working properly. Windows cannot load the required device drivers.";
                                            break;
                                        default:
                                            break;
                                    }
                                }

                                // The driver lookup runs only when the device has a DeviceID,
                                // because matching is done on that string.
                                if (!string.IsNullOrEmpty(testDevice.DeviceId))
                                {
                                    try
                                    {
                                        // look for a matching driver
                                        if (driverQuery != null)
                                        {
                                            // The signed-driver collection is walked from the
                                            // start for every device, and the first entry with the
                                            // same DeviceID wins. The cost therefore grows with
                                            // the number of devices times the number of drivers.
                                            foreach (ManagementObject Driver in driverQuery)
                                            {
                                                if (PropToString(Driver, "DeviceID") == testDevice.DeviceId)
                                                {
                                                    testDevice.DriverVersion = PropToString(Driver, "DriverVersion");
                                                    testDevice.DriverProvider = PropToString(Driver, "DriverProviderName");
                                                    testDevice.Location = PropToString(Driver, "Location");
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Trace.WriteLine(ex.Message);
                                    }
                                }

                                // look for an existing device class to stick the device in
                                SystemInfoDeviceClass? curClass = null;
                                // Classes are found by linear search on the GUID string, so each
                                // distinct ClassGuid gets exactly one class entry.
                                foreach (SystemInfoDeviceClass tmpClass in result)
                                {
                                    if (tmpClass.Guid == deviceClass)
                                    {
                                        curClass = tmpClass;
                                        break;
                                    }
                                }

                                // create a new class if it doesn't exist
                                if (curClass == null)
                                {
                                    // A new class takes its name from the registry, and that name
                                    // is empty when the class key or its Class value is absent.
                                    curClass = new SystemInfoDeviceClass()
                                    {
                                        Guid = deviceClass,
                                        Name = GetDeviceClassName(deviceClass)
                                    };
                                    result.Add(curClass);
                                }

                                curClass.Devices.Add(testDevice);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            // sort the list of classes by their name.
            result.Sort(delegate (SystemInfoDeviceClass dc1, SystemInfoDeviceClass dc2)
            {
                // string.CompareTo is culture-sensitive, and classes with empty names sort before
                // all others.
                return dc1.Name.CompareTo(dc2.Name);
            });

            // sort the list of devices in each class by name
            foreach (SystemInfoDeviceClass devClass in result)
            {
                // Devices are sorted within each class after all classes are built, so the
                // insertion order from WMI does not survive.
                devClass.Devices.Sort(delegate (SystemInfoDevice d1, SystemInfoDevice d2)
                {
                    return d1.Name.CompareTo(d2.Name);
                });
            }

            return result;
        }

        /// <summary>
        /// Enumerate all Obvoto devices on the system
        /// </summary>
        /// <returns>List of Obvoto device strings</returns>
        public List<SystemDescriptionDevice> GetObvotoDevices()
        {
            // HID\VID_0FD9&PID_0063&MI_00\6&3C252BFF&0&0000 - Stream Deck
            // HID\VID_0FD9&PID_0060&MI_00\A&18a164ba&0&0000 - Stream Deck Original
            // HID\VID_0FD9&PID_0063&MI_00\6&3C252BFF&0&0000 - Stream Deck Original v2
            // HID\VID_0FD9&PID_006D&MI_00\7&171FA23C&0&0000 - Stream Deck Mini
            // HID\VID_0FD9&PID_006C&MI_00\9&39dd6ae4&0&0000 - Stream Deck XL
            // USB\VID_0FD9&PID_0080&MI_01\7&30B2F177&0&0001 - Stream Deck +
            // USB\VID_0FD9&PID_0086&MI_01\7&30B2F177&0&0001 - Stream Deck Neo
            // HID\VID_0FD9&PID_0066&MI_03\8&14f84c30&0&0000 - Original Photo Frame
            // HID\VID_0FD9\5&4116913&0&0000                 - Photo Frame
            // USB\VID_0FD9&PID_0081&MI_00\9&16f435e6&0&0000 - Stream Deck Mini Discord
            // USB\VID_0FD9&PID_008A&MI_05\7&561218D&0&0005  - Stream Deck Studio
            // USB\VID_0FD9&PID_0091&MI_04\6&557d90b&0&0004  - Stream Deck MK2 Scissor
            // USB\VID_0FD9&PID_0067&MI_00\6&2a217344&0&0004 - Stream Deck Pedal
            // USB\VID_0FD9&PID_009A&MI_04\6&14C62E2F&0&0004 - Stream Deck Plus XL
            // USB\VID_0FD9&PID_009C&MI_01\7&1502C1F0&0&0001 - Stream Deck Neo
            // HID\VID_0FD9&PID_0090&MI_04\6&5939083&0&0004  - Stream Deck Mini

            List<SystemDescriptionDevice> devices = [];
            // Scans every Plug and Play entity. Ids containing "VID_0FD9" are parsed from their
            // VID and PID fields, and ids containing "1CFA&REV" go through a fixed-offset parse.
            // Any exception outside the inner try ends the scan and returns the devices found so
            // far.
            ManagementObjectCollection? items = GetManagementItems("Win32_PnPEntity");

            if (items != null)
            {
                // MI_02 and above are the USB HID devices. so starting at (MI_0)2 filter our for
                // non-"virtual hid" devices.
                //
                // Another instance of working this out is here:
                // HID\VID_0FD9&PID_0060&MI_00\A&18a164ba&0&0000 (sd buttons) MI_02+
                // with a driver listed as HidUsb
                // 
                // HID\VID_0FD9&PID_0060&MI_00\7&14F3C602&0&0000 (sd lcd) MI_00
                // with a driver listed as ScreenDeck-HID
                //
                // Notes:
                // - MI_0x is numbered from 0 and corresponds to the "index" of the device
                // - Hardware ID is identical produced for interface 1 and 2
                // - Physical Device Object Name is always \Device\00000NNN (used by SDK) distinguishes from each other
                try
                {
                    foreach (ManagementBaseObject item in items)
                    {
                        string deviceID;
                        if (item != null)
                        {
                            deviceID = item["PNPDeviceID"]?.ToString() ?? string.Empty;
                            if (deviceID != string.Empty && deviceID.Contains("VID_0FD9"))
                            {
                                // "HID\VID_0FD9&PID_006D&MI_00\7&171FA23C&0&0000" yields parts
                                // ["VID_0FD9", "PID_006D", "MI_00"]. An id without a backslash
                                // throws at the [1] index and ends the scan through the outer
                                // catch.
                                string[] parts = deviceID.Split('\\')[1].Split('&');
                                //[0] = PNP
                                //[1] = Vendor/Product
                                //[2] = Device/Func/(Sub func)/0

                                SystemDescriptionDevice newDevice = new()
                                {
                                    Name = item["Name"]?.ToString() ?? string.Empty
                                };
                                string part = parts[0];
                                // The text after the first four characters is read as hex, so
                                // "VID_0FD9" gives 0x0FD9. With only a VID part, as in
                                // "HID\VID_0FD9\5&4116913&0&0000", Pid is left as the new object
                                // holds it.
                                newDevice.Vid = ushort.Parse(part[4..], System.Globalization.NumberStyles.HexNumber);
                                if (parts.Length > 1)
                                {
                                    part = parts[1];
                                    newDevice.Pid = ushort.Parse(part[4..], System.Globalization.NumberStyles.HexNumber);
                                }
                                // Pid 0x61 and 0x62 are kept only for their &MI_00 interface.
                                // Every other Pid is kept for all interfaces, so a device exposing
                                // several interfaces can appear more than once.
                                if ((newDevice.Pid != 0x61 /*es1*/&& newDevice.Pid != 0x62 /*es2*/) || deviceID.Contains(@"&MI_00"))
                                {
                                    devices.Add(newDevice);
                                }
                            }
                            else if (deviceID != string.Empty && deviceID.Contains("1CFA&REV"))
                            {
                                // HID\VID_1CFA&PID_0068&REV_0200&MI_02\7&15B09CB3&1&0001
                                // In Stream Deck Mobile when connected over USB Ethernet it will appear as an Unknown USB CDC device on USB Vendor 0x1CFA
                                // This means when checking for valid Obvoto hardware we should also check these devices too.
                                SystemDescriptionDevice newDevice = new()
                                {
                                    Name = item["Name"]?.ToString() ?? string.Empty
                                };

                                try
                                {
                                    // The third '&'-separated field is read at fixed offsets: four
                                    // hex digits from index 7 become Pid, and four from index 11
                                    // become Vid. A short field or non-hex text throws and is
                                    // traced, leaving any value not yet parsed as the object held
                                    // it.
                                    string substr = deviceID.Split('&')[2];
                                    newDevice.Pid = ushort.Parse(substr.Substring(7, 4), System.Globalization.NumberStyles.HexNumber);
                                    newDevice.Vid = ushort.Parse(substr.Substring(11, 4), System.Globalization.NumberStyles.HexNumber);
                                }
                                catch (Exception ex)
                                {
                                    Trace.WriteLine(ex.Message);
                                }

                                if(newDevice.Pid != 0x08 /* USB CDC device is not an Obvoto device*/)
                                    devices.Add(newDevice);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }

            return devices;
        }

        /////////////////////////////////////////////////////////////////////////////
        //
        // Utility Functions
        //
        /////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Returns a ManagementObjectCollection of <see cref="ManagementObject"/> objects
        /// given a set of initial parameters to pass to WMI
        /// </summary>
        /// <param name="name"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        private static ManagementObjectCollection? GetManagementItems(string name, string? filter = null)
        {
            ManagementObjectSearcher? searcher = null;
            try
            {
                // Builds "Select * from <name>" plus the optional clause. For example, name
                // "Win32_PnPEntity" and filter "where ClassGuid='{x}'" give "Select * from
                // Win32_PnPEntity where ClassGuid='{x}'". Only string building and searcher
                // construction are guarded.
                var querystring = "Select * from " + name;
                if (!string.IsNullOrEmpty(filter))
                {
                    querystring = querystring + " " + filter;
                }
                searcher = new ManagementObjectSearcher(querystring);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            // The Get call runs outside the try, so query errors reach the caller. The result is
            // null only when the searcher could not be created.
            return searcher?.Get();
        }

        /// <summary>
        /// Returns a ManagementObject objects given a set of initial parameters to pass to WMI
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static ManagementObject? GetManagementItem(string name)
        {
            // Query errors from GetManagementItems pass straight through this method to its
            // caller.
            var results = GetManagementItems(name);
            if (results == null)
            {
                return null;
            }

            ManagementObject? firstResult = null;
            try
            {
                // An empty result returns null. Otherwise the first instance is taken and the loop
                // breaks, and a failure while counting or casting is traced and yields null.
                if (results.Count <= 0)
                {
                    return null;
                }

                foreach (ManagementBaseObject item in results)
                {
                    firstResult = (ManagementObject)item;
                    break;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            return firstResult;
        }

        private static ManagementObject? GetWmiObject(string propertyName, string categoryName)
        {
            // Selects only the requested property instead of all of them. Nothing here is guarded,
            // and an empty result returns null.
            ManagementObjectSearcher searcher = new("Select " + propertyName + " from " + categoryName);
            foreach (ManagementBaseObject item in searcher.Get())
            {
                return (ManagementObject)item;
            }
            return null;
        }

        private static int GetWmiObjectAsInt(string propertyName, string categoryName)
        {
            int nResult = 0;
            try
            {
                var item = GetWmiObject(propertyName, categoryName);
                if (item != null)
                {
                    // The value goes through ToString and then Convert.ToInt32, so 3600 from
                    // MaxClockSpeed gives 3600. A null value, non-numeric text or any query error
                    // lands in the catch and returns 0, so callers cannot tell a real 0 from a
                    // failure.
                    nResult = Convert.ToInt32(item.GetPropertyValue(propertyName).ToString());
                }
            }
            catch
            {
                nResult = 0;
            }
            return nResult;
        }

        /// <summary>
        /// Converts the specific property into a string if it exists
        /// </summary>
        /// <param name="obj">Object to pull the property from</param>
        /// <param name="property">Property name to attempt to colelct</param>
        /// <returns>The string if the property exists, or an empty string</returns>
        private static string PropToString(ManagementObject obj, string property)
        {
            string sResult = string.Empty;
            // The indexer is read outside the try for the null test, and only the string
            // conversion is guarded.
            if (obj[property] != null)
            {
                try
                {
                    sResult = obj[property]?.ToString() ?? string.Empty;
                }
                catch
                {
                    sResult = string.Empty;
                }
            }
            return sResult;
        }

        /// <summary>
        /// Converts the specific property into an Int64 if it exists
        /// </summary>
        /// <param name="obj">Object to pull the property from</param>
        /// <param name="property">Property name to attempt to colelct</param>
        /// <returns>The value if the property exists, or 0</returns>
        private static long PropToInt64(ManagementObject obj, string property)
        {
            long lResult = 0;
            if (obj[property] != null)
            {
                try
                {
                    // Convert.ToInt64 accepts the numeric types WMI returns, such as an AdapterRAM
                    // of 1073741824. A conversion failure returns 0.
                    lResult = Convert.ToInt64(obj[property]);
                }
                catch
                {
                    lResult = 0;
                }
            }
            return lResult;
        }

        private static string GetDeviceClassName(string deviceClassGuid)
        {
            // Reads the Class value from the class GUID's key under Control\Class in HKLM. A
            // missing key or value gives an empty string, which GetDevices then uses as the class
            // name.
            var regKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Class\" + deviceClassGuid);
            if (regKey != null)
            {
                return regKey?.GetValue("Class")?.ToString() ?? string.Empty;
            }
            return string.Empty;
        }

        private void UpdateWmiBios(ref SystemDescription desc)
        {
            // Uses the first Win32_BIOS instance, with the query itself unguarded. All four fields
            // share one try, so a failure stops at the field that failed.
            var item = GetManagementItem("Win32_BIOS");
            if (item != null)
            {
                try
                {
                    desc.MainboardBiosVersion = item["SMBIOSBIOSVersion"]?.ToString() ?? string.Empty;
                    desc.MainboardBiosManufacturer = item["Manufacturer"]?.ToString() ?? string.Empty;
                    desc.MainboardBiosName = item["Name"]?.ToString() ?? string.Empty;
                    desc.MainboardBiosVersionText = item["Version"]?.ToString() ?? string.Empty;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
        }


        private void UpdateWmiProcessorInfo(ref SystemDescription desc)
        {
            try
            {
                // Reads every value from the first Win32_Processor instance, so the values of any
                // later instance are not used.
                var item = GetManagementItem("Win32_Processor");
                if (item != null)
                {
                    desc.ProcessorName = GetProcessorName(item);
                    // Convert.ToInt32 gives 0 for a missing value, and a conversion failure skips
                    // the remaining fields, including the architecture.
                    desc.ProcessorMaxClockSpeedMHz = Convert.ToInt32(item["MaxClockSpeed"]);
                    desc.ProcessorCores = Convert.ToInt32(item["NumberOfCores"]);
                    desc.ProcessorLogicalCores = Convert.ToInt32(item["NumberOfLogicalProcessors"]);

                    // WMI Architecture codes are mapped to names. Any code not listed leaves
                    // ProcessorArchitecture unchanged.
                    short archIndex = Convert.ToInt16(item["Architecture"]);
                    switch (archIndex)
                    {
                        case 0:
                            desc.ProcessorArchitecture = "x86";
                            break;
                        case 1:
                            desc.ProcessorArchitecture = "MIPS";
                            break;
                        case 2:
                            desc.ProcessorArchitecture = "Alpha";
                            break;
                        case 3:
                            desc.ProcessorArchitecture = "PowerPC";
                            break;
                        case 5:
                            desc.ProcessorArchitecture = "ARM";
                            break;
                        case 6:
                            desc.ProcessorArchitecture = "Itanium";
                            break;
                        case 9:
                            desc.ProcessorArchitecture = "x64";
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// This is an updated and optimized procedure for doing this backed by
        /// GetWmiObject and GetWmiObjectAsInt to simplify reading from the classes
        /// </summary>
        /// <param name="desc">This is the <see cref="SystemDescription"/> object that will be updated by this logic</param>
        private void UpdateWmiProcessorInfoNew(ref SystemDescription desc)
        {
            var cat = "Win32_Processor";
            try
            {
                // Only the Name property is selected here. GetProcessorName still prefers the
                // registry string and uses this item only as a fallback.
                var item = GetWmiObject("Name", cat);
                if (item != null)
                {
                    desc.ProcessorName = GetProcessorName(item);
                }
                // Each value is a separate query, so one failing yields 0 for that value alone.
                desc.ProcessorMaxClockSpeedMHz = GetWmiObjectAsInt("MaxClockSpeed", cat);
                desc.ProcessorCores = GetWmiObjectAsInt("NumberOfCores", cat);
                desc.ProcessorLogicalCores = GetWmiObjectAsInt("NumberOfLogicalProcessors", cat);

                // A failed Architecture query also yields 0, which the switch maps to "x86".
                int archIndex = GetWmiObjectAsInt("Architecture", cat);
                switch (archIndex)
                {
                    case 0:
                        desc.ProcessorArchitecture = "x86";
                        break;
                    case 1:
                        desc.ProcessorArchitecture = "MIPS";
                        break;
                    case 2:
                        desc.ProcessorArchitecture = "Alpha";
                        break;
                    case 3:
                        desc.ProcessorArchitecture = "PowerPC";
                        break;
                    case 5:
                        desc.ProcessorArchitecture = "ARM";
                        break;
                    case 6:
                        desc.ProcessorArchitecture = "Itanium";
                        break;
                    case 9:
                        desc.ProcessorArchitecture = "x64";
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }


        /// <summary>
        /// Provides information about all graphics devices on the system
        /// </summary>
        /// <param name="desc"></param>
        private void UpdateWmiVideoController(ref SystemDescription desc)
        {
            // Creates one SystemDescGraphicsCard per Win32_VideoController instance. The per-item
            // try skips an adapter that fails, and the outer try covers failures while
            // enumerating.
            var items = GetManagementItems("Win32_VideoController");
            if (items != null)
            {
                try
                {
                    foreach (ManagementObject item in items)
                    {
                        if (item != null)
                        {
                            try
                            {
                                SystemDescGraphicsCard graphicsCard = new()
                                {
                                    GraphicsName = PropToString(item, "Name"),
                                    GraphicsDriverVersion = PropToString(item, "DriverVersion"),
                                    GraphicsProcessor = PropToString(item, "VideoProcessor")
                                };

                                long graphicsMemory = PropToInt64(item, "AdapterRAM");
                                // AdapterRAM bytes are shown in MiB with two decimals, so
                                // 1073741824 becomes "1024.00 MB". A missing value gives "0.00
                                // MB".
                                graphicsCard.GraphicsMemory = $"{graphicsMemory / 1024.0 / 1024.0:F2} MB";
                                desc.GraphicsDevices.Add(graphicsCard);
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine(ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        // Hook for tracking / profiling of WMI operations; currently does nothing.
        private void LogWmiQuery(DateTime startTime, string category)
        {
        }
    }
}
