/*
 * Wraps a Dictionary<TKey, TValue> with three behaviours: null keys and values are ignored on
 * write, missing keys read as default(TValue), and each change raises an Added, Set, Removed or
 * Cleared event. Each stored key and value is passed to DisposeUtils with a handler of this
 * instance. When a key is reported disposed, its entry is removed; when a value is reported
 * disposed, every entry holding it is removed. Storage goes through the protected virtual Inner*
 * methods and events through the On* methods. A subclass can replace either while the registration
 * bookkeeping here stays in place.
 */
using System;

using System.Collections.Generic;
using Cytera.Mesa.Util;

namespace Cytera.Mesa.Collections
{
    public class BetterDictionary<TKey, TValue> : IDictionary<TKey, TValue> {
        #region Fields

        /// <summary>
        /// Set once in the constructor to a Dictionary; all storage goes through it, by way of
        /// InnerDictionary or the Inner* methods.
        /// </summary>
        private IDictionary<TKey, TValue> _InnerDictionary;

        #endregion

        #region Constructors

        public BetterDictionary() {
            _InnerDictionary = new Dictionary<TKey, TValue>();
        }

        #endregion

        #region Properties

        #region IDictionary Members

        public ICollection<TKey> Keys {
            get { return InnerDictionary.Keys; }
        }

        public ICollection<TValue> Values {
            get { return InnerDictionary.Values; }
        }

        #endregion

        #region IDictionary<TKey,TValue> Members

        public bool IsFixedSize {
            // Dictionary<TKey, TValue> also implements the non-generic IDictionary, so the cast
            // succeeds for the dictionary built in the constructor.
            get { return ((System.Collections.IDictionary)InnerDictionary).IsFixedSize; }
        }

        #endregion

        #region  ICollection<KeyValuePair<TKey,TValue>> Members

        public bool IsReadOnly {
            get { return InnerDictionary.IsReadOnly; }
        }

        #endregion

        #region ICollection Members

        public int Count {
            get { return InnerDictionary.Count; }
        }

        public bool IsSynchronized {
            get { return ((System.Collections.IDictionary)InnerDictionary).IsSynchronized; }
        }

        public object SyncRoot {
            get { return ((System.Collections.IDictionary)InnerDictionary).SyncRoot; }
        }

        #endregion

        protected IDictionary<TKey, TValue> InnerDictionary {
            get { return _InnerDictionary; }
        }

        #endregion

        #region Accessor Methods

        #region IDictionary<TKey,TValue> Members

        public TValue this[TKey key] {
            // Unlike Dictionary, a missing or null key yields default(TValue) instead of throwing.
            get { return (ContainsKey(key) ? InnerGet(key) : default(TValue)); }
            set {
                // A null key or value is dropped with no change and no event.
                if (key == null || value == null) return;

                TValue oldVal = default(TValue);
                if (ContainsKey(key)) {
                    oldVal = InnerGet(key);
                }

                // Replacing an existing key goes through Remove, so Removed fires with the old
                // value before Set. For example, setting key k from v1 to v2 fires Removed(k, v1,
                // default) and then Set(k, v1, v2). A new key fires only Set, with default(TValue)
                // as the old value.
                Remove(key);
                InnerSet(key, value);

                // Redundant after Remove for a present key, and passes default(TValue) when the
                // key was new. A value still stored under another key, or stored again under this
                // one, stays registered.
                if (!Values.Contains(oldVal)) UnregisterValueForDisposed(oldVal);

                RegisterKeyForDisposed(key);
                RegisterValueForDisposed(value);

                OnSet(new BetterDictionaryEventArgs<TKey, TValue>(key, oldVal, value));
            }
        }

        #endregion

        #endregion

        #region Events

        public event BetterDictionaryEventHandler<TKey, TValue> Set;

        public event BetterDictionaryEventHandler<TKey, TValue> Added;

        public event BetterDictionaryEventHandler<TKey, TValue> Removed;

        public event EventHandler Cleared;

        #endregion

        #region Methods

        #region Non-BetterDictionary Operations

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return InnerDictionary.GetEnumerator();
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {
            return InnerDictionary.GetEnumerator();
        }

        #endregion

        #endregion

        #region BetterDictionary Operations

        #region IDictionary<TKey,TValue> Members

        public void Add(TKey key, TValue val) {
            // Null keys or values are ignored silently. A duplicate key makes Dictionary.Add throw
            // ArgumentException before any registration or event.
            if (key == null || val == null) return;

            InnerAdd(key, val);

            RegisterKeyForDisposed(key);
            RegisterValueForDisposed(val);

            OnAdded(new BetterDictionaryEventArgs<TKey, TValue>(key, default(TValue), val));
        }

        public void Add(KeyValuePair<TKey, TValue> keyValuePair) {
            Add(keyValuePair.Key, keyValuePair.Value);
        }

        public bool Remove(TKey key) {
            // Also covers a null key, since ContainsKey returns false for it.
            if (!ContainsKey(key)) return false;

            TValue val = InnerGet(key);
            // The value is read before removal so it can be unregistered and reported in the
            // Removed event.
            bool returnValue = InnerRemove(key);
            if (returnValue) {
                UnregisterKeyForDisposed(key);
                // A value still stored under another key keeps its handler, so disposing it
                // still removes that entry.
                if (!Values.Contains(val)) UnregisterValueForDisposed(val);

                OnRemoved(new BetterDictionaryEventArgs<TKey, TValue>(key, val, default(TValue)));
            }

            return returnValue;
        }

        public bool Remove(KeyValuePair<TKey, TValue> keyValuePair) {
            // Only the key is used and the pair's value is not compared, so whatever entry is
            // under that key is removed.
            return Remove(keyValuePair.Key);
        }

        public bool ContainsKey(TKey key) {
            if (key == null) return false;

            return InnerContainsKey(key);
        }

        public bool Contains(KeyValuePair<TKey, TValue> keyValuePair) {
            TKey key = keyValuePair.Key;

            if (!ContainsKey(key)) return false;

            // Equals is called on the stored value, and values written through Add or the indexer
            // are never null.
            return InnerGet(key).Equals(keyValuePair.Value);
        }

        public bool TryGetValue(TKey key, out TValue val) {
            if (!ContainsKey(key)) {
                val = default(TValue);
                return false;
            }

            // Reads through the indexer, which checks ContainsKey again before InnerGet.
            val = this[key];

            return true;
        }

        public void Clear() {
            // Registrations are dropped for every entry before the storage is emptied. No Removed
            // event is raised per entry, only Cleared.
            foreach (KeyValuePair<TKey, TValue> keyValue in this) {
                UnregisterKeyForDisposed(keyValue.Key);
                UnregisterValueForDisposed(keyValue.Value);
            }

            InnerClear();

            OnCleared(EventArgs.Empty);
        }

        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        public void CopyTo(KeyValuePair<TKey, TValue>[] array) {
            CopyTo(array, 0);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) {
            InnerDictionary.CopyTo(array, arrayIndex);
        }

        #endregion

        #region Inner* methods

        protected virtual TValue InnerGet(TKey key) {
            return InnerDictionary[key];
        }

        protected virtual void InnerSet(TKey key, TValue val) {
            InnerDictionary[key] = val;
        }

        protected virtual void InnerAdd(TKey key, TValue val) {
            InnerDictionary.Add(key, val);
        }

        protected virtual bool InnerRemove(TKey key) {
            return InnerDictionary.Remove(key);
        }

        protected virtual bool InnerContainsKey(TKey key) {
            return InnerDictionary.ContainsKey(key);
        }

        protected virtual void InnerClear() {
            InnerDictionary.Clear();
        }

        #endregion

        #region On* methods (events)

        protected virtual void OnSet(BetterDictionaryEventArgs<TKey, TValue> e) {
            if (Set != null) Set(this, e);
        }

        protected virtual void OnAdded(BetterDictionaryEventArgs<TKey, TValue> e) {
            if (Added != null) Added(this, e);
        }

        protected virtual void OnRemoved(BetterDictionaryEventArgs<TKey, TValue> e) {
            if (Removed != null) Removed(this, e);
        }

        protected virtual void OnCleared(EventArgs e) {
            if (Cleared != null) Cleared(this, e);
        }

        #endregion

        #endregion

        #region Helper Methods

        #region Remove on Dispose

        /// <summary>
        /// Each register or unregister call builds a new delegate. Delegates on the same instance
        /// and method compare equal, so the one built when unregistering matches the one built at
        /// registration.
        /// </summary>
        private void RegisterKeyForDisposed(TKey key) {
            RegisterForDisposed(key, new EventHandler(KeyDisposed));
        }

        private void UnregisterKeyForDisposed(TKey key) {
            UnregisterForDisposed(key, new EventHandler(KeyDisposed));
        }

        private void RegisterValueForDisposed(TValue val) {
            RegisterForDisposed(val, new EventHandler(ValueDisposed));
        }

        private void UnregisterValueForDisposed(TValue val) {
            UnregisterForDisposed(val, new EventHandler(ValueDisposed));
        }

        private void RegisterForDisposed(object obj, EventHandler eventHandler) {
            DisposeUtils.RegisterForDisposed(obj, eventHandler);
        }

        private void UnregisterForDisposed(object obj, EventHandler eventHandler) {
            DisposeUtils.UnregisterForDisposed(obj, eventHandler);
        }

        /// <summary>
        /// Called with the disposed key as source; the cast assumes it is a TKey.
        /// </summary>
        private void KeyDisposed(object source, EventArgs e) {
            Remove((TKey)source);
        }

        private void ValueDisposed(object source, EventArgs e) {
            // Entries are copied to an array first because Remove changes the dictionary, and
            // changing a Dictionary while enumerating it throws InvalidOperationException. Every
            // entry whose value equals the source is removed, so a value shared by several keys is
            // removed under all of them.
            KeyValuePair<TKey, TValue>[] kvpArray = new KeyValuePair<TKey, TValue>[Count];
            CopyTo(kvpArray);

            foreach (KeyValuePair<TKey, TValue> kvp in kvpArray) {
                if (kvp.Value.Equals(source)) Remove(kvp);
            }
        }

        #endregion

        #endregion

        #endregion

    }

}
