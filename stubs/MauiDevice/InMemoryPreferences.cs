// Stands in for MAUI's platform Preferences (Android SharedPreferences), which plain net10.0 lacks:
// values live in memory for the life of the process.
using System.Collections.Concurrent;
using Microsoft.Maui.Storage;

namespace MauiDevice;

public sealed class InMemoryPreferences : IPreferences
{
    private readonly ConcurrentDictionary<(string?, string), object?> _values = new();

    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        _values.TryGetValue((sharedName, key), out var value) && value is T typed ? typed : defaultValue;

    public void Set<T>(string key, T value, string? sharedName = null) => _values[(sharedName, key)] = value;

    public void Remove(string key, string? sharedName = null) => _values.TryRemove((sharedName, key), out _);

    public bool ContainsKey(string key, string? sharedName = null) => throw new NotSupportedException();

    public void Clear(string? sharedName = null) => throw new NotSupportedException();
}
