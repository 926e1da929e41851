// Part of the Jot stand-in (see Tracker.cs): the store interface and a store that keeps each
// tracked object's values in <folder>/<id>.json.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Jot.Storage;

public interface IStore
{
    IDictionary<string, JsonNode?> GetData(string id);
    void SetData(string id, IDictionary<string, JsonNode?> values);
    void ClearAll();
}

public class JsonFileStore : IStore
{
    public JsonFileStore(string folderPath) => FolderPath = folderPath;

    public string FolderPath { get; }

    private string PathOf(string id) => Path.Combine(FolderPath, id + ".json");

    public IDictionary<string, JsonNode?> GetData(string id)
    {
        var path = PathOf(id);
        return File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonNode?>>(File.ReadAllText(path))!
            : new Dictionary<string, JsonNode?>();
    }

    public void SetData(string id, IDictionary<string, JsonNode?> values)
    {
        Directory.CreateDirectory(FolderPath);
        File.WriteAllText(PathOf(id), JsonSerializer.Serialize(values));
    }

    public void ClearAll()
    {
        if (Directory.Exists(FolderPath))
            foreach (var file in Directory.GetFiles(FolderPath, "*.json"))
                File.Delete(file);
    }
}
