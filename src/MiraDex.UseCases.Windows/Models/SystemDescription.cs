namespace MiraDex.UseCases.Windows.Models;

/// <summary>
///     Hardware and system properties of the PC, written by SystemInformation.GetSystemDescription
/// </summary>
public class SystemDescription
{
    public string Language { get; set; } = string.Empty;
    /// <summary>
    /// The monitor values are kept as text, not numbers, in whatever format the writer used.
    /// </summary>
    public string MonitorCount { get; set; } = string.Empty;
    public string MonitorSize { get; set; } = string.Empty;
    public string MonitorVirtualSize { get; set; } = string.Empty;
    public string Domain { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string SystemType { get; set; } = string.Empty;
    public string PrimaryOwnerName { get; set; } = string.Empty;
    public string PcSystemType { get; set; } = string.Empty;
    public long TotalPhysicalMemoryBytes { get; set; }
    public int MemorySpeed { get; set; }
    /// <summary>
    /// Initialised, so it is never null by default. Any score that is not filled stays 0.
    /// </summary>
    public SystemDescExperience Experience { get; set; } = new();
    public string MainboardManufacturer { get; set; } = string.Empty;
    public string MainboardModel { get; set; } = string.Empty;
    public string MainboardSerial { get; set; } = string.Empty;
    public string MainboardBiosVersion { get; set; } = string.Empty;
    public string MainboardBiosManufacturer { get; set; } = string.Empty;
    public string MainboardBiosName { get; set; } = string.Empty;
    public string MainboardBiosVersionText { get; set; } = string.Empty;
    public string ProcessorName { get; set; } = string.Empty;
    public string ProcessorArchitecture { get; set; } = string.Empty;
    public int ProcessorMaxClockSpeedMHz { get; set; }
    public int ProcessorCores { get; set; }
    public int ProcessorLogicalCores { get; set; }
    /// <summary>
    /// The lists and the dictionary start empty rather than null, so readers can enumerate them
    /// without checks.
    /// </summary>
    public List<SystemDescGraphicsCard> GraphicsDevices { get; set; } = [];
    public List<string> SoundDevices { get; set; } = [];
    public string InternetExplorerVersion { get; set; } = string.Empty;
    public string BrowserControlVersion { get; set; } = string.Empty;
    public List<SystemDescriptionDevice> ObvotoDevices { get; set; } = [];
    /// <summary>
    /// One value per key. Adding the same key twice with Add throws, while the indexer keeps the
    /// last value.
    /// </summary>
    public Dictionary<string, string> ObvotoDrivers { get; set; } = [];
    /// <summary>
    /// Holds any number of controllers despite the singular name.
    /// </summary>
    public List<SystemDescBasicNetworkConnection> ActiveNetworkController { get; set; } = [];
}

/// <summary>
///     Windows experience index scores (Win32_WinSAT)
/// </summary>
public class SystemDescExperience
{
    /// <summary>
    /// Each score stays 0 when the system provides none.
    /// </summary>
    public double ScoreSystem { get; set; }
    public double ScoreCpu { get; set; }
    public double ScoreRam { get; set; }
    public double ScoreGraphics { get; set; }
    public double ScoreGamingGraphics { get; set; }
    public double ScorePrimaryHdd { get; set; }
}

/// <summary>
/// One graphics adapter. GraphicsMemory is text, not a numeric size.
/// </summary>
public class SystemDescGraphicsCard
{
    public string GraphicsName { get; set; } = string.Empty;
    public string GraphicsProcessor { get; set; } = string.Empty;
    public string GraphicsMemory { get; set; } = string.Empty;
    public string GraphicsDriverVersion { get; set; } = string.Empty;
}

/// <summary>
/// One network adapter. The addresses are stored as text, unparsed.
/// </summary>
public class SystemDescBasicNetworkConnection
{
    public string ControllerName { get; set; } = string.Empty;
    public string MacAddress { get; set; } = string.Empty;
    public string Ip4Address { get; set; } = string.Empty;
    public string DefaultGateway { get; set; } = string.Empty;
    public string SubnetMask { get; set; } = string.Empty;
}
