/*
 * Stores object state as JSON files in a Cache folder under the platform's working directory,
 * through one shared Jot tracker.
 */
using Jot;
using Jot.Storage;
using System.IO;
using MiraDex.Core;

namespace MiraDex.UI.Utils;

public class AppStateUtil
{
    private const string CacheDirectoryName = "Cache";
    private static readonly string WindowsCacheLocation = Path.Combine(Constants.WindowsWorkingDirectory, CacheDirectoryName);
    private static readonly string MacCacheLocation = Path.Combine(Constants.MacWorkingDirectory, CacheDirectoryName);
    /// <summary>
    /// Chosen once, when the type is first used, from the platform flag.
    /// </summary>
    private static readonly string CacheLocation = Constants.IsWindows ? WindowsCacheLocation : MacCacheLocation;

    /// <summary>
    /// Every caller shares this single tracker and its file store.
    /// </summary>
    public static Tracker Tracker { get; } = new ( new JsonFileStore(CacheLocation));

    public static void Clear()
    {
        Tracker.Store.ClearAll();
    }

    public static void Save(object obj)
    {
        Tracker.Persist(obj);
    }

    /// <summary>
    /// Track applies any stored values to the object; Save writes its current values back.
    /// </summary>
    public static void Load(object obj)
    {
        Tracker.Track(obj); 
    }
}
