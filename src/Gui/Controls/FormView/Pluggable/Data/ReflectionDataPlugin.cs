using System.Reflection;
using System;

using Cytera.Mesa.Gui.DataReference;

/// <summary>
/// Use Reflection to get and set properties on a data reference
/// </summary>
namespace Cytera.Mesa.Gui.Controls.FormView.Pluggable.Data
{
	public class ReflectionDataPlugin: DataReferenceDataPlugin
	{
		private static readonly object[] EmptyParameterArray = new object[] { }; // Pre-allocate this to make calling Invoke quicker

		private MethodInfo _PropertyGetMethod;
		private MethodInfo _PropertySetMethod;

		public ReflectionDataPlugin(IDataReference dataReference,
		                            string propertyName) : base(dataReference)
		{
			Name = propertyName;
			// The property is resolved on the runtime type of the data present at construction, so
			// later data must be of a type that declares the same property for Invoke to succeed.
			Type dataType = Data.GetType();
			PropertyInfo propertyInfo = dataType.GetProperty(propertyName);

			// GetGetMethod and GetSetMethod return only public accessors; a property with a
			// private setter therefore makes the field read-only.
			_PropertyGetMethod = propertyInfo.GetGetMethod();
			if (_PropertyGetMethod == null)
			{
				throw new ArgumentException("Property: " + propertyName + " does not have a \"Get\" method.");
			}

			_PropertySetMethod = propertyInfo.GetSetMethod();
			if (_PropertySetMethod == null)
			{
				// Writes are silently skipped in StoreValue when no setter exists.
				ReadOnly = true;
			}
		}

		protected override object GetValue(object data)
		{
			if (data != null && _PropertyGetMethod != null)
			{
				return _PropertyGetMethod.Invoke(data, EmptyParameterArray);
			}

			return null;
		}

		public override void StoreValue(object value)
		{
			// If the "Set" method isn't null, call it and pass in the value that
			// we just got from the form fields.
			if (Data != null && _PropertySetMethod != null)
			{
				_PropertySetMethod.Invoke(Data, new object[] {value});
			}
		}
	}
}
