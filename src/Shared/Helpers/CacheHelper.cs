/*
 * Keeps a process-wide name-to-string cache in a ConcurrentDictionary, where adding a name again
 * overwrites it and nothing is ever removed.
 */
using System.Collections.Concurrent;

namespace Shared.Helpers
{
    public static class CacheHelper
    {
        private static readonly ConcurrentDictionary<string, string> _cache = new ConcurrentDictionary<string, string>();

        public static void AddOrUpdate(string name, string value)
        {
            _cache[name] = value;
        }

        public static string Get(string name)
        {
            // A missing name and a stored null both give null, and a null name throws.
            return _cache.TryGetValue(name, out var value) ? value : null;
        }
    }
}
