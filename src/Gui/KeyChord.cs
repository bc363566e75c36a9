/*
 * Holds an ordered list of keys that form a chord and converts it to and from text such as
 * "Ctrl+K, Ctrl+C" through a nested TypeConverter. That converter renders each key with the
 * standard Keys converter and joins the parts with comma-space, and when parsing it splits on
 * commas. Equality compares the lists element by element in order, and ToString goes through the
 * same converter, so the text form and parsing agree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

using System.Windows.Forms;

namespace Cytera.Mesa.Gui {
	
	/// <summary>
	/// Registers the nested converter, so TypeDescriptor.GetConverter, as used by ToString, finds
	/// it.
	/// </summary>
	[ TypeConverterAttribute(typeof(KeyChord.KeyChordConverter)) ]
	public class KeyChord : IEnumerable<Keys> {
		
		public class KeyChordConverter : TypeConverter {
			
			private static readonly string SEPARATOR_STRING = ", ";
			
			private const char SEPARATOR = ',';
			
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
				if ( destinationType == typeof(string) ) {
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}
			
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
				if ( value is KeyChord ) {
					KeyChord keyChord = (KeyChord) value;
					if ( destinationType == typeof(string) ) {
						StringBuilder sb = new StringBuilder();
						TypeConverter keysConverter = TypeDescriptor.GetConverter(typeof(Keys));
						// The separator goes only between items, so two keys give "A, B", one key
						// gives "A" and an empty chord gives an empty string.
						for ( int i = 0; i < keyChord.KeyList.Count; i++ ) {
							Keys key = keyChord.KeyList[i];
							string keyString = keysConverter.ConvertToString(key);
							sb.Append(keyString);
							if ( i < keyChord.KeyList.Count - 1 ) {
								sb.Append(SEPARATOR_STRING);
							}
						}
						return sb.ToString();
					}
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
			
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
				if ( sourceType == typeof(string) ) {
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}
			
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
				if ( value is string ) {
					KeyChord keyChord = new KeyChord();
					TypeConverter keysConverter = TypeDescriptor.GetConverter(typeof(Keys));
					string keyChordString = (string) value;
					// Splits on the comma alone and trims each part, so "A,B" and "A, B" both
					// parse. An empty string gives an empty chord.
					string[] keysStrings = keyChordString.Trim().Length == 0 ? new string[0] : keyChordString.Split(SEPARATOR);
					foreach ( string keysString in keysStrings ) {
						// Any exception the Keys converter raises for a part propagates, and no
						// partial chord is returned.
						Keys keys = (Keys) keysConverter.ConvertFromString(context, culture, keysString.Trim());
						keyChord.KeyList.Add(keys);
					}
					return keyChord;
				}
				return base.ConvertFrom(context, culture, value);
			}
		}
		
		private IList<Keys> _KeyList;
		public IList<Keys> KeyList { get { return _KeyList; } }
		
		public KeyChord() : this((IEnumerable<Keys>) null) {}
		
		public KeyChord(Keys keys) : this(new Keys[] { keys }) {}
		
		/// <summary>
		/// Copies the sequence into a new list, so later changes to the source do not affect the
		/// chord; null gives an empty chord.
		/// </summary>
		public KeyChord(IEnumerable<Keys> keyList) {
			if ( keyList != null ) {
				_KeyList = new List<Keys>(keyList);
			} else {
				_KeyList = new List<Keys>();
			}
		}
		
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return KeyList.GetEnumerator();
		}

		IEnumerator<Keys> IEnumerable<Keys>.GetEnumerator() {
			return KeyList.GetEnumerator();
		}
		
		public override bool Equals(object obj) {
			if ( ReferenceEquals(this, obj) ) {
				return true;
			}
			
			KeyChord other = obj as KeyChord;
			if ( other == null ) {
				return false;
			}
			
			if ( KeyList.Count != other.KeyList.Count ) {
				return false;
			}
			// Order matters, so Ctrl+K then Ctrl+C is not equal to Ctrl+C then Ctrl+K.
			for ( int i = 0; i < KeyList.Count; i++ ) {
				if ( !KeyList[i].Equals(other.KeyList[i]) ) {
					return false;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// XOR ignores order, so chords that are equal always hash alike; reordered chords collide,
		/// and a repeated key cancels, so "A, A" hashes to 0 like the empty chord.
		/// </summary>
		public override int GetHashCode() {
			int hashCode = 0;
			foreach ( Keys keys in KeyList ) {
				hashCode ^= keys.GetHashCode();
			}
			return hashCode;
		}
		
		public override string ToString() {
			TypeConverter typeConverter = TypeDescriptor.GetConverter(GetType());
			// Falls back to the default object text if no converter is found.
			if ( typeConverter == null ) {
				return base.ToString();
			}
			return typeConverter.ConvertToString(this);
		}
	}
}
