/*
 * Base for display strategies that turn an item's data into text and fixed image information.
 * Subclasses supply GetDataForDisplay. GetText then returns NullTextFormat for null data, a
 * comma-joined list for non-string enumerables, and GetDataAsString for anything else. Image,
 * ImageIndex and ImageKey are returned as stored, whatever item is passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using Cytera.Mesa.Data.Types;

namespace Cytera.Mesa.Gui.DataReference
{
	/// <summary>
	/// Base class for a strategy for displaying data
	/// </summary>
	public abstract class AbstractDataDisplayStrategy : IDataDisplayStrategy
	{
		#region Public Member Method

		public abstract object GetDataForDisplay(IDataDisplayItem dataDisplayItem);

		#endregion

		#region Constructor

		public AbstractDataDisplayStrategy(Image image, int imageIndex, string imageKey, string nullTextFormat)
		{
			_Image = image;
			_ImageIndex = imageIndex;
			_ImageKey = imageKey;
			_NullTextFormat = nullTextFormat;
		}

		#endregion

		#region Private Member Fields

		Image _Image;
		int _ImageIndex;
		string _ImageKey;
		string _NullTextFormat;

		#endregion

		#region Public Properties

		public Image Image
		{
			get { return _Image; }
			set { _Image = value; }
		}

		public int ImageIndex
		{
			get { return _ImageIndex; }
			set { _ImageIndex = value; }
		}

		public string ImageKey
		{
			get { return _ImageKey; }
			set { _ImageKey = value; }
		}

		public string NullTextFormat
		{
			get { return _NullTextFormat; }
			set { _NullTextFormat = value; }
		}

		#endregion

		#region Concrete IDataReferenceDisplayer

		/// <summary>
		/// Get the Text for the DataReferenceItem
		/// </summary>
		public virtual string GetText(IDataDisplayItem dataDisplayItem)
		{
			object data = GetDataForDisplay(dataDisplayItem);
			if (data == null)
			{
				// NullTextFormat is returned as is and is not used as a format string here.
				return NullTextFormat;
			}
			else if (IsEnumerableData(data))
			{
				return GetEnumerableDataAsString(data);
			}
			else 
			{
				return GetDataAsString(data);
			}
		}

		/// <summary>
		/// Get the Image for the DataReferenceItem
		/// </summary>
		public virtual Image GetImage(IDataDisplayItem dataDisplayItem)
		{
			return Image;
		}

		/// <summary>
		/// Get the ImageIndex for the DataReferenceItem
		/// </summary>
		public virtual int GetImageIndex(IDataDisplayItem dataDisplayItem)
		{
			return ImageIndex;
		}

		/// <summary>
		/// Get the ImageKey for the DataReferenceItem
		/// </summary>
		public virtual string GetImageKey(IDataDisplayItem dataDisplayItem)
		{
			return ImageKey;
		}

		#endregion

		#region Protected Methods

		protected bool IsEnumerableData(object data)
		{
			// Strings are excluded because they enumerate their characters, which would otherwise
			// display as "a, b, c".
			return data is IEnumerable && !(data is string);
		}

		/// <summary>
		/// Builds a new ArrayList by passing each element through ResolveData, which by default
		/// returns the element unchanged.
		/// </summary>
		protected object ResolveEnumerableData(object data)
		{
			IEnumerable enumerableData = data as IEnumerable;
			ArrayList newEnumerableData = new ArrayList();

			foreach (object dataElement in enumerableData)
				newEnumerableData.Add(ResolveData(dataElement));

			return newEnumerableData;
		}

		protected virtual object ResolveData(object data)
		{
			return data;
		}

		protected string GetEnumerableDataAsString(object data)
		{
			string seperator = ", ";

			IEnumerable enumerableData = data as IEnumerable;
			System.Text.StringBuilder valueAsString = new StringBuilder();

			string elementAsString;
			foreach (object dataElement in enumerableData)
			{
				// Null elements show as NullTextFormat, so [1, null, 3] with "(none)" gives "1,
				// (none), 3".
				elementAsString = NullTextFormat;
				if (dataElement != null)
					elementAsString = GetDataAsString(dataElement);

				valueAsString.Append(elementAsString).Append(seperator);
			}

			string enumerableDataAsString = valueAsString.ToString();
			// TrimEnd removes every trailing comma and space character, not just the final
			// separator. Elements "a" and "b," become "a, b", and an empty enumerable gives an
			// empty string.
			enumerableDataAsString = enumerableDataAsString.TrimEnd(seperator.ToCharArray());
			return enumerableDataAsString;
		}

		protected virtual string GetDataAsString(object data)
		{
			// Only called with non-null data, since both callers check for null first.
			return data.ToString();
		}

		#endregion
	}
}
