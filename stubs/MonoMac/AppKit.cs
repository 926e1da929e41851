// Stand-in for MonoMac (see ObjCRuntime.cs). MonoMac.AppKit: NSApplication.Init, which starts the
// native layer once per process; on Linux there is no AppKit to load, so it only records the start.
namespace MonoMac.AppKit;

public static class NSApplication
{
    private static bool _initialized;

    public static void Init()
    {
        if (_initialized)
        {
            throw new InvalidOperationException("NSApplication.Init() has already been called.");
        }

        _initialized = true;
    }
}
