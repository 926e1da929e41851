namespace MiraDex.Upgrader.Common;

#pragma warning disable CS8981 // named as the resx class its callers use

/// <summary>
/// The localised strings the upgrader reads (its resource file is missing).
/// </summary>
public static class localization
{
    public static string Checking_for_updates => "Checking for updates...";
}
