/*
 * Switches the app's localized string resources at runtime and reads strings from them by key,
 * remembering which language is active.
 */
using MiraDex.Core.Extensions;
using MiraDex.Core.Models;

using System;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Styling;

namespace MiraDex.UI.Utils;

public static class LanguageUtils
{
    private const IsoLanguageCode DefaultLanguageCode = IsoLanguageCode.English;

    public static IsoLanguageCode CurrentLanguageCode { get; private set; }

    public static void ChangeToOsLanguage()
    {
        // Uses the current thread culture's two-letter name, with English passed as the fallback
        // value.
        ChangeLanguage(EnumExtensionMethods.ToEnum(Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName, DefaultLanguageCode, true));
    }

    public static void ChangeLanguage(IsoLanguageCode isoLanguageCode)
    {
        var languageCode = isoLanguageCode.ToEnumMember();
        // The file name is the enum member's value, so each language needs a matching axaml file
        // under Assets/Languages.
        var languagePath = $"avares://MiraDex.UI/Assets/Languages/{languageCode}.axaml";
        var languageResource = new ResourceInclude(new Uri(languagePath, UriKind.Absolute))
        {
            Source = new Uri(languagePath, UriKind.Absolute)
        };
        
        // Language strings must live in the first merged dictionary; the app needs at least one
        // there, or this index throws.
        Application.Current!.Resources.MergedDictionaries[0] = languageResource;
        // Updated only after the swap succeeds.
        CurrentLanguageCode = isoLanguageCode;
    }

    public static T GetLanguageResource<T>(string name)
    {
        // The "??" result suits only string; for any other T the cast throws outside the try
        // block.
        if(string.IsNullOrEmpty(name))
        {
            return (T)(object)"??";
        }

        try
        {
            // A missing key leaves result null, which returns null for reference types; for value
            // types the cast throws and the catch returns default.
            Application.Current!.TryFindResource(name, out var result);
            return (T)result!;
        }
        catch
        {
            return typeof(T) == typeof(string) ? (T)(object)"??" : default!;
        }
    }

    public static string GetLanguageResource(string name)
    {
        // Turns a null lookup into an empty string.
        return GetLanguageResource<string>(name) ?? string.Empty;
    }
}
