/*
 * Reads sub data by invoking the getter of a named property on the data object through reflection,
 * caching the getter after its first successful lookup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
    /// <summary>
    /// This provider assumes that it will only work on one type of data per instance.
    /// </summary>
    public class ReflectionSubDataProvider : AbstractSubDataProvider
    {
        private string _PropertyName;

        /// <summary>
        /// Resolved from the type of the first non-null data passed in and reused for every later
        /// call, whatever that data's type.
        /// </summary>
        private MethodInfo _PropertyGetMethod;

        /// <summary>
        /// Shared empty argument list for invoking a parameterless getter without allocating one
        /// per call.
        /// </summary>
        private static readonly object[] EmptyParameterArray = new object[0];

        public ReflectionSubDataProvider(string name,
                                         IEnumerable<ISubDataProviderFilter> filters,
                                         string propertyName)
            : base(name, filters)
        {
            _PropertyName = propertyName;
        }

        public string PropertyName
        {
            get { return _PropertyName; }
        }

        public override object GetSubData(object data)
        {
            if (data == null)
                return null;

            MethodInfo propertyGetMethod = GetPropertyGetMethod(data.GetType());
            if (propertyGetMethod == null)
                return null;

            return propertyGetMethod.Invoke(data, EmptyParameterArray);
        }

        private MethodInfo GetPropertyGetMethod(Type type)
        {
            // GetGetMethod returns null for a non-public getter; the field then stays null, so the
            // lookup repeats and GetSubData returns null each time.
            if (_PropertyGetMethod == null)
                _PropertyGetMethod = type.GetProperty(this.PropertyName).GetGetMethod();

            return _PropertyGetMethod;
        }
    }
}
