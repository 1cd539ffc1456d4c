/*
 * Defines the in-memory response cache and backs it with a thread-safe dictionary keyed by cache
 * key.
 */
using System.Collections.Concurrent;

namespace Dorriro.MobApp.SYROLIX.Services
{
    /// <summary>
    /// Responses kept in memory under their cache keys.
    /// </summary>
    public interface ICacheService
    {
        bool ContainsKey(string key);

        bool TryGetValue(string key, out object value);

        void AddOrUpdate(string key, object value);

        void Remove(string key);
    }

    public class InMemoryCacheService : ICacheService
    {
        readonly ConcurrentDictionary<string, object> _Items = new ConcurrentDictionary<string, object>();

        public bool ContainsKey(string key)
        {
            return _Items.ContainsKey(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            return _Items.TryGetValue(key, out value);
        }

        public void AddOrUpdate(string key, object value)
        {
            // The indexer adds a new key or overwrites an existing one, so storing under the same
            // key twice keeps the last value.
            _Items[key] = value;
        }

        public void Remove(string key)
        {
            // Removing a key that is not present does nothing.
            _Items.TryRemove(key, out _);
        }
    }
}
