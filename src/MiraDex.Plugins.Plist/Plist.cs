/*
 * Reads and writes property-list files through the Claunia.PropertyList parser, turning the parsed
 * root dictionary into plain .NET values. Read parses the file and passes the root to
 * ConvertToNativeDictionary, which recurses into nested dictionaries. Write wraps a native
 * dictionary and saves it as XML. GetObject parses the whole file again on every call.
 */
using Claunia.PropertyList;
using MiraDex.Core.Plugins.Plist;

namespace MiraDex.Plugins.Plist;

public class Plist : IPlist
{
    public Dictionary<string, object> Read(string path)
    {
        // Load the Plist file
        NSDictionary plist = (NSDictionary)PropertyListParser.Parse(path);

        return ConvertToNativeDictionary(plist);
    }

    public void Write(string path, Dictionary<string, object> data)
    {
        PropertyListParser.SaveAsXml(NSDictionary.Wrap(data), new FileInfo(path));
    }

    public object GetObject(string path, string key)
    {
        // Load the Plist file
        NSDictionary plist = (NSDictionary)PropertyListParser.Parse(path);

        // A missing key yields an empty string, and any present value comes back as its text form,
        // not its typed value.
        return plist.ObjectForKey(key)?.ToString() ?? string.Empty;
    }

    private static Dictionary<string, object> ConvertToNativeDictionary(NSDictionary? dictionary)
    {
        if (dictionary is null)
        {
            return [];
        }

        Dictionary<string, object> native = [];

        foreach (var kvp in dictionary)
        {
            // Exact type matches are used, so any other type goes through ToObject; number type
            // codes 0, 1 and 2 give long, double and bool, and any other code gives int 0.
            object value = kvp.Value.GetType() switch
            {
                Type t when t == typeof(NSDictionary) => ConvertToNativeDictionary(kvp.Value as NSDictionary),
                Type t when t == typeof(NSString) => kvp.Value.ToString() ?? string.Empty,
                Type t when t == typeof(NSNumber) => (kvp.Value as NSNumber)?.GetNSNumberType() switch
                {
                    0 => ((NSNumber)kvp.Value).ToLong(),
                    1 => ((NSNumber)kvp.Value).ToDouble(),
                    2 => ((NSNumber)kvp.Value).ToBool(),
                    _ => 0,
                },
                Type t when t == typeof(NSDate) => (kvp.Value as NSDate)?.Date ?? default,
                Type t when t == typeof(NSData) => (kvp.Value as NSData)?.Bytes ?? [],
                _ => kvp.Value.ToObject(),
            };
            native.Add(kvp.Key, value);
        }

        return native;
    }
}
