// Stand-in for the Jot package (not served here): Tracker, Configure<T>().Property(...), Track,
// Persist and Store.ClearAll, the members src/MiraDex.UI calls. Tracked properties are kept as JSON
// through an IStore (JsonFileStore writes one file per tracked type).
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Jot.Storage;

namespace Jot;

public class Tracker
{
    private readonly Dictionary<Type, TrackingConfiguration> _configurations = new();

    public Tracker(IStore store) => Store = store;

    public IStore Store { get; }

    /// <summary>The configuration of type T; repeated calls return the same one.</summary>
    public TrackingConfiguration<T> Configure<T>()
    {
        if (!_configurations.TryGetValue(typeof(T), out var configuration))
            _configurations[typeof(T)] = configuration = new TrackingConfiguration<T>();
        return (TrackingConfiguration<T>)configuration;
    }

    /// <summary>Applies the stored values (or the configured defaults) to the target's tracked properties.</summary>
    public void Track(object target)
    {
        if (!_configurations.TryGetValue(target.GetType(), out var configuration))
            return;
        var data = Store.GetData(configuration.Id);
        foreach (var property in configuration.Properties.Values)
        {
            if (data.TryGetValue(property.Info.Name, out var node))
                property.Info.SetValue(target, node.Deserialize(property.Info.PropertyType));
            else if (property.HasDefault)
                property.Info.SetValue(target, property.Default);
        }
    }

    /// <summary>Writes the target's tracked properties to the store.</summary>
    public void Persist(object target)
    {
        if (!_configurations.TryGetValue(target.GetType(), out var configuration))
            return;
        var data = new Dictionary<string, JsonNode?>();
        foreach (var property in configuration.Properties.Values)
            data[property.Info.Name] = JsonSerializer.SerializeToNode(property.Info.GetValue(target), property.Info.PropertyType);
        Store.SetData(configuration.Id, data);
    }
}

public abstract class TrackingConfiguration
{
    internal record TrackedProperty(PropertyInfo Info, bool HasDefault, object? Default);

    internal Dictionary<string, TrackedProperty> Properties { get; } = new();

    internal abstract string Id { get; }
}

public class TrackingConfiguration<T> : TrackingConfiguration
{
    internal override string Id => typeof(T).Name;

    public TrackingConfiguration<T> Property<TProperty>(Expression<Func<T, TProperty>> propertyAccessExpression)
        => Add(propertyAccessExpression, false, default);

    public TrackingConfiguration<T> Property<TProperty>(Expression<Func<T, TProperty>> propertyAccessExpression, TProperty defaultValue)
        => Add(propertyAccessExpression, true, defaultValue);

    private TrackingConfiguration<T> Add<TProperty>(Expression<Func<T, TProperty>> expression, bool hasDefault, object? defaultValue)
    {
        var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
        var info = (PropertyInfo)((MemberExpression)body).Member;
        Properties[info.Name] = new TrackedProperty(info, hasDefault, defaultValue);
        return this;
    }
}
