using System.Runtime.CompilerServices;

namespace MiraDex.Tests;

/// <summary>
/// Every test of this assembly runs with HOME at a fresh temporary folder, set before any code
/// reads the user's folders, so the collectors and the service never touch the real home.
/// </summary>
internal static class TestHome
{
    public static string Path { get; private set; } = string.Empty;

    [ModuleInitializer]
    internal static void Initialize()
    {
        Path = Directory.CreateTempSubdirectory("miradex-home-").FullName;
        Environment.SetEnvironmentVariable("HOME", Path);
    }
}
