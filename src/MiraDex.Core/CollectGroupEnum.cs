/*
 * Names the coarse groups that collection items fall into; each EnumMember string equals its
 * member name, and Unknown = 0 is what an unassigned field of this type reads as.
 */
using System.Runtime.Serialization;

namespace MiraDex.Core;

public enum CollectGroupEnum
{
    [EnumMember(Value = "Unknown")]
    Unknown = 0, 
    [EnumMember(Value = "ObvotoLogs")]
    ObvotoLogs = 1, 
    [EnumMember(Value = "SystemInfo")]
    SystemInfo = 2, 
    [EnumMember(Value = "SystemLogData")]
    SystemLogData = 3, 
    [EnumMember(Value = "DeviceInfo")]
    DeviceInfo = 4, 
    [EnumMember(Value = "ApplicationLogs")]
    ApplicationLogs = 5, 
    [EnumMember(Value = "Ioreg")]
    Ioreg = 6, 
    [EnumMember(Value = "ZipFiles")]
    ZipFiles = 7,
    [EnumMember(Value = "InstallationLogs")]
    InstallationLogs = 8,
}
