using System.Runtime.CompilerServices;

namespace MiraDex.Tests;

/// <summary>
/// Every test of this assembly runs with HOME at a fresh temporary folder, set before any code
/// reads the user's folders, so the collectors and the service never touch the real home. The
/// loggers' error reports, which go to an outside address the code fixes, are sent to a closed
/// local port instead, here and in the programs the tests start.
/// </summary>
internal static class TestHome
{
    public static string Path { get; private set; } = string.Empty;

    [ModuleInitializer]
    internal static void Initialize()
    {
        Path = Directory.CreateTempSubdirectory("miradex-home-").FullName;
        Environment.SetEnvironmentVariable("HOME", Path);
        Environment.SetEnvironmentVariable("HTTPS_PROXY", "http://127.0.0.1:9");
        Environment.SetEnvironmentVariable("NO_PROXY", "127.0.0.1,localhost");
    }
}
