/*
 * Carries the path of a changed configuration value with its value before and after the change.
 * All three are fixed at construction and exposed read-only.
 */
using System;

namespace Cytera.Mesa.ConfigurationStore
{
    public class ConfigurationValueChangedEventArgs : EventArgs
    {
        private string _Path;
        private object _OldValue;
        private object _NewValue;

        /// <summary>
        /// No argument is checked, so any of the three may be null.
        /// </summary>
        public ConfigurationValueChangedEventArgs(string path, object oldValue, object newValue)
        {
            _Path = path;
            _OldValue = oldValue;
            _NewValue = newValue;
        }

        public string Path
        {
            get { return _Path; }
        }

        public object OldValue
        {
            get { return _OldValue; }
        }

        public object NewValue
        {
            get { return _NewValue; }
        }
    }
}
