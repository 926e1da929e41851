using System.Reflection;
using System.Runtime.Serialization;

namespace MiraDex.Core.Extensions;

/// <summary>
/// Windows system error codes that the exception conversion tells apart.
/// </summary>
public enum SystemErrorCodes
{
    SHARING_VIOLATION = 32,
    LOCK_VIOLATION = 33,
    ERROR_HANDLE_DISK_FULL = 39,
    ERROR_DISK_FULL = 112,
}

/// <summary>
/// Conversions between enum members, their numbers and their EnumMember values.
/// </summary>
public static class EnumExtensionMethods
{
    public static T ToEnum<T>(this int value) where T : struct, Enum
    {
        return (T)Enum.ToObject(typeof(T), value);
    }

    /// <summary>
    /// Matches the EnumMember value or the member name; anything else gives defaultValue.
    /// </summary>
    public static T ToEnum<T>(this string? value, T defaultValue, bool ignoreCase = false) where T : struct, Enum
    {
        if (string.IsNullOrEmpty(value))
        {
            return defaultValue;
        }

        var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        foreach (var member in Enum.GetValues<T>())
        {
            if (string.Equals(member.ToEnumMember(), value, comparison))
            {
                return member;
            }
        }

        return Enum.TryParse<T>(value, ignoreCase, out var result) && Enum.IsDefined(result) ? result : defaultValue;
    }

    /// <summary>
    /// The EnumMember value of the member, or its name when it has none.
    /// </summary>
    public static string ToEnumMember<T>(this T value) where T : struct, Enum
    {
        var name = value.ToString();
        var attribute = typeof(T).GetField(name)?.GetCustomAttribute<EnumMemberAttribute>();
        return attribute?.Value ?? name;
    }
}
