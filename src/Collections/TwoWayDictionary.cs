using System.Collections;
using System.Collections.Generic;

namespace Obrotro.Collections
{
    /// <summary>
    /// Looks up the key of a <see cref="TwoWayDictionary{TKey, TValue}"/> by its value.
    /// </summary>
    public class ReverseDictionary<TKey, TValue>
    {
        internal readonly Dictionary<TValue, TKey> Reverse = new Dictionary<TValue, TKey>();

        public TKey this[TValue value]
        {
            get { return Reverse[value]; }
        }
    }

    /// <summary>
    /// A dictionary whose values are unique too: indexed by a key it gives the value, and cast to
    /// <see cref="ReverseDictionary{TKey, TValue}"/> indexed by a value it gives the key.
    /// </summary>
    public class TwoWayDictionary<TKey, TValue> : ReverseDictionary<TKey, TValue>, IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly Dictionary<TKey, TValue> _forward = new Dictionary<TKey, TValue>();

        public TValue this[TKey key]
        {
            get { return _forward[key]; }
        }

        public void Add(TKey key, TValue value)
        {
            Reverse.Add(value, key);
            _forward.Add(key, value);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _forward.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
