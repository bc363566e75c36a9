using System;
using System.Collections;
using System.Collections.Generic;

namespace Cytera.Mesa.Gui.Action.State.Source
{

	/// <summary>
	/// This class serves as the basis for a configurable state source (instead of IStateSource, see comments at the
	/// beginning of that code). You can derive from this class to create a custom state source or you can simply use
	/// if for collection state sources. The GetFactList() method will need to be overridden if you are deriving from
	/// this base class to create you own configurable state.
	/// </summary>
	public abstract class ConfigurableStateSource : DisposeNotifier, IStateSource
	{
		/// <summary>
		/// Stores the last result of GetFacts; NotifyIfFactsChanged compares against it to decide
		/// whether to raise an event.
		/// </summary>
		private int[] _LastKnownFacts;
		
		private IDictionary _FactValues;

		public ConfigurableStateSource()
		{
			_LastKnownFacts = NoFacts;
			_FactValues = new Hashtable();
		}

		protected int[] LastKnownFacts
		{
			get { return _LastKnownFacts; }
			set { _LastKnownFacts = value; }
		}

		/// <summary>
		/// This performs the big magic for a configurable state source. This method will simply iterate over the set of
		/// facts as specified by the implemented GetFactList() method and append the value for each. The GetFacts()
		/// method is responsible for packing the aggregate set of facts.
		/// </summary>
		public virtual int[] GetFacts()
		{
			IList factList = GetFactList();

			// implementor should have cleaned this up...
			if (factList.Count == 0)
			{
				// Every path updates LastKnownFacts, or the next change check would compare
				// against old facts.
				LastKnownFacts = NoFacts;

				return NoFacts;
			}
			
			ArrayList list = new ArrayList(factList.Count);
			foreach (Object factValue in factList)
			{
				// List entries are used as dictionary keys; facts with no stored value are left
				// out, so the result holds only the set values, in list order.
				int? enabledFactValue = GetFactValueFromDictionary(factValue);

				if (enabledFactValue != null)
				{
					// Unset facts are skipped, so the result can be shorter than the fact list.
					list.Add((int)enabledFactValue.Value);
				}
			}

			if (list.Count == 0)
			{
				LastKnownFacts = NoFacts;
				
				// The shared empty array is returned whenever nothing is set, so callers must not
				// write into it.
				return NoFacts;
			}
			
			int[] enabledFacts = new int[list.Count];
			list.CopyTo(enabledFacts);

			LastKnownFacts = enabledFacts;

			return enabledFacts;
		}

		public void SetFactValue(Object enumValue, int? value)
		{
			SetFactValue(enumValue, null, value);
		}

		public void SetFactValue(Object enumValue, object data, int? value)
		{                      
			Object factValueKey = GetFactValueKey(enumValue, data);

			SetFactValueInDictionary(factValueKey, value);
		}
		
		public int? GetFactValue(Object enumValue)
		{
			return GetFactValue(enumValue, null);
		}

		public int? GetFactValue(Object enumValue, object data)
		{
			Object factValueKey = GetFactValueKey(enumValue, data);

			return GetFactValueFromDictionary(factValueKey);
		}

		/// <summary>
		/// This method will get the facts and if they differ from the last ones known for this state source, will
		/// generate an OnStateFactsChanged event. This method is to be called by derived classes when your backing
		/// store changes values so that the container can be made aware of when your backing store changes.
		/// </summary>
		protected virtual void NotifyIfFactsChanged()
		{
			int[] oldFacts = LastKnownFacts;
			int[] facts = GetFacts();

			// GetFacts has already replaced LastKnownFacts, so oldFacts must be read before the
			// call.
			if (StateFactsComparer.CompareFacts(facts, oldFacts) != 0)
			{
				OnStateFactsChanged(new StateFactsEventArgs(facts));
			}
		}

		#region Plumbing IStateSource

		public event StateFactsEventHandler StateFactsChanged;

		#endregion

		protected IDictionary FactValues
		{
			get { return _FactValues; }
		}

		protected abstract IList GetFactList();

		protected virtual void OnStateFactsChanged(StateFactsEventArgs e)
		{
			if (StateFactsChanged != null)
			{
				StateFactsChanged(this, e);
			}
		}

		private void SetFactValueInDictionary(Object factValueKey, int? value)
		{
			if (value == null)
			{
				// A null value removes the entry, so "unset" and "never set" look the same to
				// GetFactValue.
				FactValues.Remove(factValueKey);
			}
			else
			{
				FactValues[factValueKey] = value;
			}
		}

		private int? GetFactValueFromDictionary(Object factValueKey)
		{
			if (factValueKey == null)
			{
				return null;
			}

			Object val = FactValues[factValueKey];

			if (val == null)
			{
				return null;
			}

			// Unboxes to int; values stored through SetFactValue are always boxed ints.
			return (int)val;
		}

		private object GetFactValueKey(Object enumValue, object data)
		{
			if (data == null)
			{
				// Without data the fact value itself is the key, so SetFactValue(x, v) and
				// SetFactValue(x, null, v) share one entry.
				return enumValue;
			}
			
			return new DataDependentFact(enumValue, data);
		}

		private static readonly int[] NoFacts = new int[0];

		private static readonly StateFactsComparer StateFactsComparer = new StateFactsComparer();
		
		protected class DataDependentFact
		{
			private Object _EnumValue;
			private object _Data;
		
			public DataDependentFact(Object enumValue, object data)
			{
				_EnumValue = enumValue;
				_Data = data;
			}

			public Object EnumValue
			{
				get { return _EnumValue; }
			}

			public object Data
			{
				get { return _Data; }
			}

			public override int GetHashCode()
			{
				// Both EnumValue and Data must be non-null here; GetFactValueKey creates this only
				// when data is non-null.
				return EnumValue.GetHashCode() ^ Data.GetHashCode();
			}
		
			public override bool Equals(object obj)
			{
				// Reference equality shortcut; otherwise both parts must be equal for the same
				// dictionary entry.
				if (base.Equals(obj))
				{
					return true;
				}

				if (!(obj is DataDependentFact))
				{
					return false;
				}
				
				DataDependentFact other = obj as DataDependentFact;
				return EnumValue.Equals(other.EnumValue) && Data.Equals(other.Data);
			}
		}
	}
}
