/*
 * Merges the state facts of child state sources with its own configured facts. GetFacts puts the
 * base facts first and then appends each child's facts in the order the children were added. It
 * caches the merged array in LastKnownFacts. When a child raises StateFactsChanged, the merge is
 * recomputed and raised again as this source's own change. A child that is disposed is detached,
 * disposing this source disposes every child, and setting Owner ties this source's lifetime to
 * that object's Disposed notification.
 */
using System;
using System.Collections;

using Cytera.Mesa.Util;

namespace Cytera.Mesa.Gui.Action.State.Source
{
	public class ConfigurableAggregateStateSource : ConfigurableStateSource, IAggregateStateSource
	{
		private object _Owner;
		private ArrayList _Sources;
		private IStateSource _EventSource;
		private int[] _EventFacts;

		public ConfigurableAggregateStateSource()
		{
			_Sources = new ArrayList();
		}

		public object Owner
		{
			get
			{
				return _Owner;
			}
			set
			{
				// Owner can be set only once: a null value throws ArgumentNullException and a
				// second assignment throws InvalidOperationException.
				if (value == null)
					throw new ArgumentNullException();
				if (Owner != null)
					throw new InvalidOperationException();
				_Owner = value;
				DisposeUtils.RegisterForDisposed(_Owner, new EventHandler(Owner_Disposed));
			}
		}

		protected ArrayList Sources
		{
			get
			{
				return _Sources;
			}
		}

		public override int[] GetFacts()
		{
			int[] facts = base.GetFacts();
			// optimization: is there anything to do?
			if (Sources.Count == 0)
				return facts;

			// Duplicate facts are kept: for example, base facts {1,2} plus child facts {2,3} give
			// {1,2,2,3}.
			ArrayList factList = new ArrayList(facts);
			// The loop runs over a snapshot, so a source added or removed while the children are
			// queried does not break the enumeration.
			ArrayList sources = new ArrayList(Sources);
			foreach (IStateSource source in sources)
			{
				int[] sourceFacts = null;
				// While a child's change event is being handled, that child's facts come from the
				// event arguments instead of a fresh query.
				if (source == _EventSource)
					sourceFacts = _EventFacts; // optimization: reuse event facts
				else
					sourceFacts = source.GetFacts();
				// optimization: any facts to merge?
				if (sourceFacts.Length > 0)
				{
					factList.AddRange(sourceFacts);
				}
			}
			int[] facts2 = new int[factList.Count];
			factList.CopyTo(facts2);
			LastKnownFacts = facts2; // optimization: remember
			return facts2;
		}

		protected override IList GetFactList()
		{
			// Not used
			return new ArrayList();
		}

		// Contract: there can be no duplicate source objects in the Sources list!
		public virtual void AddSource(IStateSource source)
		{
			Sources.Add(source);
			source.StateFactsChanged += new StateFactsEventHandler(Source_StateFactsChanged);
			source.Disposed += new EventHandler(StateSource_Disposed);
		}

		public virtual void RemoveSource(IStateSource source)
		{
			Sources.Remove(source);
			source.StateFactsChanged -= new StateFactsEventHandler(Source_StateFactsChanged);
			source.Disposed -= new EventHandler(StateSource_Disposed);
		}

		override protected void DisposeManagedResources()
		{
			// Need to protect collection from being modified during the iteration
			if (Sources.Count > 0)
			{
				ArrayList sources = new ArrayList(Sources);
				foreach (IStateSource s in sources)
				{
					s.Dispose();
				}
			}
			base.DisposeManagedResources();
		}

		private void Source_StateFactsChanged(object sender, StateFactsEventArgs e)
		{
			// optimization: remember
			_EventSource = sender as IStateSource;
			_EventFacts = e.Facts;

			int[] facts = GetFacts(); // Thanks to polymorphism, any wrappers around us will call their GetFacts

			OnStateFactsChanged(new StateFactsEventArgs(facts));

			// The remembered event source is cleared after raising, so later GetFacts calls query
			// every child again.
			_EventSource = null;
			_EventFacts = null;
		}

		private void StateSource_Disposed(object sender, EventArgs e)
		{
			RemoveSource((IStateSource)sender);
		}

		private void Owner_Disposed(object sender, EventArgs e)
		{
			// The handler detaches itself before disposing, so the owner no longer holds a
			// reference to this instance.
			DisposeUtils.UnregisterForDisposed(sender, new EventHandler(Owner_Disposed));
			this.Dispose();
		}
	}
}
