using System.Runtime.Serialization;

namespace MiraDex.Core.Models;

/// <summary>
/// The languages the app has strings for; the EnumMember value names the file Assets/Languages/{value}.axaml.
/// </summary>
public enum IsoLanguageCode
{
    [EnumMember(Value = "en")]
    English = 0,
}
