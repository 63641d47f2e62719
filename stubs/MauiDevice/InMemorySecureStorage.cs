// Stands in for MAUI's platform SecureStorage (Android Keystore), which plain net10.0 lacks:
// values live in memory for the life of the process.
using System.Collections.Concurrent;
using Microsoft.Maui.Storage;

namespace MauiDevice;

public sealed class InMemorySecureStorage : ISecureStorage
{
    private readonly ConcurrentDictionary<string, string> _values = new();

    public Task<string?> GetAsync(string key) =>
        Task.FromResult(_values.TryGetValue(key, out var value) ? value : null);

    public Task SetAsync(string key, string value)
    {
        _values[key] = value;
        return Task.CompletedTask;
    }

    public bool Remove(string key) => _values.TryRemove(key, out _);

    public void RemoveAll() => throw new NotSupportedException();
}
