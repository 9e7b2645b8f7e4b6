/*
 * Keeps a Dictionary whose own Add, Remove, Clear and indexer setter report every change through
 * OnChanged, which raises CollectionChanged and then PropertyChanged. These members hide rather
 * than override Dictionary's, so a call made through a Dictionary or IDictionary reference raises
 * no event.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// A dictionary that reports its changes. Add, Remove, Clear and the indexer setter raise
    /// CollectionChanged (items are KeyValuePairs) and PropertyChanged for Count and the indexer.
    /// </summary>
    [Serializable]
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// The handler list is not serialized, so a deserialized dictionary starts with no
        /// listeners.
        /// </summary>
        [field: NonSerialized]
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableDictionary()
        {
        }

        /// <summary>
        /// Dictionary restores its entries here during deserialization.
        /// </summary>
        protected ObservableDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public new TValue this[TKey key]
        {
            get => base[key];
            set
            {
                // An existing key raises Replace with both pairs: setting "a" to 2 where "a" held
                // 1 reports new ("a", 2) and old ("a", 1). A missing key goes through Add and
                // raises Add instead.
                if (TryGetValue(key, out TValue oldValue))
                {
                    base[key] = value;
                    OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                        new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, oldValue)));
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        public new void Add(TKey key, TValue value)
        {
            base.Add(key, value);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value)));
        }

        public new bool Remove(TKey key)
        {
            // Reading the value first lets the Remove event carry the removed pair; a missing key
            // returns false and raises nothing.
            if (!TryGetValue(key, out TValue value) || !base.Remove(key))
            {
                return false;
            }

            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, value)));
            return true;
        }

        public new void Clear()
        {
            base.Clear();
            // Reset carries no items, so listeners must re-read the whole dictionary.
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void ForEachValue(Action<TValue> action)
        {
            foreach (TValue value in Values)
            {
                action(value);
            }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetSimpleEnumerator()
        {
            return GetEnumerator();
        }

        private void OnChanged(NotifyCollectionChangedEventArgs args)
        {
            CollectionChanged?.Invoke(this, args);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            // "Item[]" is the name WPF bindings watch for indexer changes; Count is raised even on
            // Replace, where it has not changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        }
    }
}
