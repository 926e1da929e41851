// Stand-in for MonoMac (not served here): the members src/MiraDex.Plugins.Collector.MacCatalyst calls, doing
// the work on Linux from the file system. This file: MonoMac.ObjCRuntime, handles for objects and
// selectors and the one message send it makes (fileAttributesAtPath:traverseLink:).
using System.Collections.Concurrent;
using MonoMac.Foundation;

namespace MonoMac.ObjCRuntime;

public static class Runtime
{
    private static readonly ConcurrentDictionary<IntPtr, (NSObject Value, bool Returned)> Objects = new();
    private static long _lastHandle;

    internal static IntPtr NewHandle() => (IntPtr)Interlocked.Increment(ref _lastHandle);

    /// <summary>
    /// A returned object (the result of a message) lives in the table until its managed peer is taken.
    /// </summary>
    internal static IntPtr Register(NSObject value, bool returned = false)
    {
        var handle = NewHandle();
        Objects[handle] = (value, returned);
        return handle;
    }

    internal static void Release(IntPtr handle) => Objects.TryRemove(handle, out _);

    public static T? GetNSObject<T>(IntPtr ptr) where T : NSObject
    {
        if (!Objects.TryGetValue(ptr, out var entry))
        {
            return null;
        }

        if (entry.Returned)
        {
            Release(ptr);
        }

        return (T)entry.Value;
    }
}

public static class Selector
{
    private static readonly ConcurrentDictionary<string, IntPtr> Handles = new();
    private static readonly ConcurrentDictionary<IntPtr, string> Names = new();

    public static IntPtr GetHandle(string name) => Handles.GetOrAdd(name, n =>
    {
        var handle = Runtime.NewHandle();
        Names[handle] = n;
        return handle;
    });

    internal static string GetName(IntPtr handle) =>
        Names.TryGetValue(handle, out var name) ? name : throw new ArgumentException("Unknown selector", nameof(handle));
}

public static class Messaging
{
    public static IntPtr IntPtr_objc_msgSend_IntPtr_bool(IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2)
    {
        var target = Runtime.GetNSObject<NSObject>(receiver) ??
                     throw new ArgumentException("Unknown receiver", nameof(receiver));
        return target.Send(Selector.GetName(selector), arg1, arg2);
    }
}
