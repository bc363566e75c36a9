/*
 * Gets display data by following a chain of property names through the item's data with
 * reflection; for example, {"Owner","Name"} reads data.Owner.Name. After each step the value
 * passes through the base's enumerable or plain resolution. A null at any step, or a missing or
 * write-only property, gives null. Getter MethodInfos can be cached, one per chain position.
 */
using System;
using System.Reflection;
using System.Drawing;

namespace Cytera.Mesa.Gui.DataReference
{
	public class ReflectionDataDisplayStrategy : AbstractDataDisplayStrategy
	{
		private string[] _PropertyNames;
		private MethodInfo[] _PropertyGetMethods;
		private bool _CachePropertyGetMethods;

		public ReflectionDataDisplayStrategy(string[] propertyNames, Image image, int imageIndex, string imageKey, string nullTextFormat)
			: base(image, imageIndex, imageKey, nullTextFormat)
		{
			_PropertyNames = propertyNames;
			_CachePropertyGetMethods = true;
		}

		public string[] PropertyNames
		{
			get
			{
				return _PropertyNames;
			}
		}

		public bool CachePropertyGetMethods
		{
			get
			{
				return _CachePropertyGetMethods;
			}

			set
			{
				_CachePropertyGetMethods = value;
				// Turning caching off drops the cache, so turning it on again starts from empty
				// slots that refill on the following lookups.
				if (!value)
				{
					_PropertyGetMethods = null;
				}
			}
		}

		public override object GetDataForDisplay(IDataDisplayItem dataDisplayItem)
		{
			if (dataDisplayItem == null)
			{
				return null;
			}

			object backingObject = dataDisplayItem.Data;
			if (backingObject == null)
			{
				return null;
			}
			if (PropertyNames == null)
			{
				// With no property names, the item's data is returned as it is, without
				// ResolveData.
				return backingObject;
			}

			if (_PropertyGetMethods == null &&
				CachePropertyGetMethods)
			{
				// Slots are filled by position, not by type, so a cached getter is reused for
				// whatever object reaches that position on later calls.
				_PropertyGetMethods = new MethodInfo[PropertyNames.Length];
			}
			for (int i = 0; i < PropertyNames.Length; i++)
			{
				MethodInfo propertyGetMethodInfo = null;
				if (CachePropertyGetMethods)
				{
					propertyGetMethodInfo = _PropertyGetMethods[i];
				}
				if (propertyGetMethodInfo == null)
				{
					Type type = backingObject.GetType();
					// Only public properties are found; a missing one ends the lookup with null
					// instead of an exception.
					PropertyInfo propertyInfo = type.GetProperty(PropertyNames[i]);
					if (propertyInfo == null)
					{
						return null;
					}
					propertyGetMethodInfo = propertyInfo.GetGetMethod();
					if (propertyGetMethodInfo == null)
					{
						return null;
					}
					if (CachePropertyGetMethods)
					{
						_PropertyGetMethods[i] = propertyGetMethodInfo;
					}
				}
				backingObject = propertyGetMethodInfo.Invoke(backingObject, null);
				if (backingObject == null)
				{
					return null;
				}
                if (IsEnumerableData(backingObject))
                {
                    backingObject = ResolveEnumerableData(backingObject);
                }
                else
                {
    				backingObject = ResolveData(backingObject);
                }
				if (backingObject == null)
				{
					return null;
				}
			}

			return backingObject;
		}
	}
}
