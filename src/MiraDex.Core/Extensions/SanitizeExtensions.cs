using System.Text.RegularExpressions;

namespace MiraDex.Core.Extensions;

/// <summary>
/// Keeps personal data out of the logs: the user's home folder and user name become placeholders
/// and e-mail addresses are masked, in messages, in their values and in exception messages.
/// </summary>
public static partial class SanitizeExtensions
{
    private const string UserPlaceholder = "<user>";

    [GeneratedRegex(@"[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}")]
    private static partial Regex EmailRegex();

    public static string SanitizeMessage(this string message)
    {
        if (string.IsNullOrEmpty(message))
        {
            return message;
        }

        var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        if (!string.IsNullOrEmpty(home) && home.Length > 1)
        {
            message = message.Replace(home, "~", StringComparison.OrdinalIgnoreCase);
        }

        var userName = Environment.UserName;
        if (userName.Length > 2)
        {
            message = Regex.Replace(message, $@"(?<=[\\/]){Regex.Escape(userName)}(?=[\\/]|$)", UserPlaceholder, RegexOptions.IgnoreCase);
        }

        return EmailRegex().Replace(message, "<email>");
    }

    public static object[] SanitizeMessage(this object[] propertyValues)
    {
        return propertyValues.Select(value => value is string text ? text.SanitizeMessage() : value).ToArray();
    }

    public static Exception SanitizeException(this Exception exception)
    {
        var message = exception.Message.SanitizeMessage();
        return message == exception.Message ? exception : new Exception(message, exception.InnerException) { Source = exception.Source };
    }
}
