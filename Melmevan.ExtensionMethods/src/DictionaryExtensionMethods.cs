using System.Collections.Generic;
using System.Linq;

namespace Melmevan.ExtensionMethods
{
    public static class DictionaryExtensionMethods
    {
        /// <summary>
        /// Gets the or create.
        /// http://stackoverflow.com/questions/4435507/getting-kvp-as-linq-result-from-dictionary-and-updating-it
        /// </summary>
        public static KeyValuePair<TKey, TValue> GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key) where TValue : new()
        {
            TValue value;
            // An existing entry is returned unchanged; only a missing key adds one.
            if (!dict.TryGetValue(key, out value))
            {
                // Reference types get a fresh instance while value types keep their default.
                value = default(TValue) == null ? new TValue() : default(TValue);
                dict.Add(key, value);
            }

            // The pair is built from the requested key and the value held for it.
            return new KeyValuePair<TKey, TValue>(key, value);
        }


        /// <summary>
        /// Gets the or create. Copied from the new dictionary class, since instantating a new object is impossible if unknown.
        /// </summary>
        public static KeyValuePair<TKey, TValue> GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue newValueInstance)
        {
            TValue value;
            if (!dict.TryGetValue(key, out value)) {
                // The caller's instance itself is stored, so it is only used when the key was
                // absent.
                value = newValueInstance;
                dict.Add(key, value);
            }

            // The pair is built the same way as in the overload above.
            return new KeyValuePair<TKey, TValue>(key, value);
        }

    }
}
