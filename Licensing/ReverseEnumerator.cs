/*
 * Walks a list of values from last to first and exposes the key at the same index as each value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Licensing
{
    class ReverseEnumerator<TKey,TValue> : IEnumerator<TValue>
    {
        private readonly IList<TValue> values;
        private int index;
        private readonly IList<TKey> keys;

        public ReverseEnumerator(IList<TKey> keys,IList<TValue> values)
        {
            this.keys = keys;
            this.values = values;
            this.index = values.Count;
        }

        public bool MoveNext()
        {
            // The index starts at the count and is decremented before use: three values yield 2,
            // 1, 0, then false; an empty list returns false at once.
            return (--index>=0);
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public TValue Current
        {
            get { return values[index]; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        /// <summary>
        /// Needs keys at least as long as values. Like Current, it is meaningful only after
        /// MoveNext returned true.
        /// </summary>
        public TKey Key
        {
            get { return keys[index]; }
        }

        public void Dispose()
        {
        }
    }
}
