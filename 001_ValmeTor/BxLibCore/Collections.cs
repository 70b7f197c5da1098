using System;
using System.Collections.Generic;

namespace BxLibCore
{
    /// <summary>The dictionary interface the add-on passes its dictionaries around as.</summary>
    public interface IBxDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
    }

    /// <summary>A hash dictionary (optionally with a key comparer, e.g. BxCoreUtility.DictionaryEqualityComparer).</summary>
    [Serializable]
    public class BxDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IBxDictionary<TKey, TValue>
    {
        public BxDictionary() { }
        public BxDictionary(IEqualityComparer<TKey> comparer) : base(comparer) { }
        public BxDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary) { }
        protected BxDictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>A dictionary kept in key order (optionally with a key comparer, e.g. BxCoreUtility.SortedListComparer).</summary>
    [Serializable]
    public class BxSortedDictionary<TKey, TValue> : SortedDictionary<TKey, TValue>, IBxDictionary<TKey, TValue>
    {
        public BxSortedDictionary() { }
        public BxSortedDictionary(IComparer<TKey> comparer) : base(comparer) { }
        public BxSortedDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary) { }
    }

    /// <summary>A set of distinct values; adding a value already in the set does nothing.</summary>
    [Serializable]
    public class Set<T> : ICollection<T>
    {
        private readonly HashSet<T> myItems;

        public Set() { myItems = new HashSet<T>(); }
        public Set(IEqualityComparer<T> comparer) { myItems = new HashSet<T>(comparer); }

        public void Add(T item) { myItems.Add(item); }
        public bool Contains(T item) { return myItems.Contains(item); }
        public bool Remove(T item) { return myItems.Remove(item); }
        public void Clear() { myItems.Clear(); }
        public int Count { get { return myItems.Count; } }
        public bool IsReadOnly { get { return false; } }
        public void CopyTo(T[] array, int arrayIndex) { myItems.CopyTo(array, arrayIndex); }
        public IEnumerator<T> GetEnumerator() { return myItems.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Valid values of a field: stored value to the text shown for it, in the order added
    /// (the entries of a combo box or a grid column).
    /// </summary>
    [Serializable]
    public class BxValidValues : BxDictionary<string, string>
    {
        private readonly List<string> myOrder = new List<string>();

        public new void Add(string value, string description)
        {
            base.Add(value, description);
            myOrder.Add(value);
        }

        /// <summary>A number value (for example a year), stored as its text.</summary>
        public void Add(int value, string description)
        {
            Add(value.ToString(), description);
        }

        /// <summary>The stored values in the order they were added.</summary>
        public new IList<string> Keys
        {
            get { return myOrder.AsReadOnly(); }
        }

        public new bool Remove(string value)
        {
            myOrder.Remove(value);
            return base.Remove(value);
        }

        public new void Clear()
        {
            myOrder.Clear();
            base.Clear();
        }
    }
}
