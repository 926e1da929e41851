/*
 * Initialises AppKit through NSApplication.Init at most once per process; a static lock and flag
 * make repeated or concurrent Initialize calls return early, and the flag is set only after Init
 * returns.
 */
using System.Diagnostics.CodeAnalysis;
using MiraDex.UseCases.MacCatalyst.Plugins.NativeApiBinding;
using MonoMac.AppKit;

namespace MiraDex.Plugins.Collector.MacCatalyst;

[RequiresUnreferencedCode("NativeApiBinding is incompatible with trimming.")]
public class NativeApiBinding : INativeApiBinding
{
    private static object IsInitializedLock { get; } = new();

    private static bool IsInitialized { get; set; }

    public void Initialize()
    {
        lock (IsInitializedLock)
        {
            if (IsInitialized)
            {
                return;
            }

            NSApplication.Init();

            IsInitialized = true;
        }
    }
}
