/*
 * Base for find-and-replace in a control. Find, Replace and ReplaceAll skip a null or empty
 * pattern, set Working while they run, and delegate to the abstract Inner methods that subclasses
 * implement. Activating the finder sets the control's HideSelection to false through reflection,
 * so found text stays highlighted after the control loses focus.
 */
using System.Reflection;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.TextFinder
{
	public abstract class TextFinder : DisposeNotifier
	{
		private Control _Control;
		private bool _Active;
		private bool _Working;

		public TextFinder(Control control)
		{
			_Control = control;
		}

		public Control Control
		{
			get
			{
				return _Control;
			}
		}

		public virtual bool Active
		{
			get
			{
				return _Active;
			}

			set
			{
				_Active = value;
				SetControlHideSelection(Control, !value);
			}
		}

		public bool Working
		{
			get
			{
				return _Working;
			}

			set
			{
				_Working = value;
			}
		}

		public abstract bool IsReset
		{
			get;
		}

		public bool Find(string findPattern, bool next, bool ignoreSelection, bool skipReadOnly, TextFinderFlags flags)
		{
			try
			{
				// Working is set before the empty-pattern check and cleared in finally, so it is
				// false again after either a return or an exception.
				Working = true;

				if (string.IsNullOrEmpty(findPattern))
				{
					return false;
				}
				return FindInner(findPattern, next, ignoreSelection, skipReadOnly, flags);
			}
			finally
			{
				Working = false;
			}
		}

		public void Replace(string findPattern, string replacePattern, bool next, bool ignoreSelection, TextFinderFlags flags)
		{
			try
			{
				Working = true;

				if (string.IsNullOrEmpty(findPattern))
				{
					return;
				}
				ReplaceInner(findPattern, replacePattern, next, ignoreSelection, flags);
			}
			finally
			{
				Working = false;
			}
		}

		public void ReplaceAll(string findPattern, string replacePattern, TextFinderFlags flags)
		{
			try
			{
				Working = true;

				if (string.IsNullOrEmpty(findPattern))
				{
					return;
				}
				// Unlike Find and Replace, ReplaceAll always resets before it runs.
				Reset();
				ReplaceAllInner(findPattern, replacePattern, flags);
			}
			finally
			{
				Working = false;
			}
		}

		public void Reset()
		{
			if (IsReset)
			{
				return;
			}

			ResetInner();
		}

		protected abstract bool FindInner(string findPattern, bool next, bool ignoreSelection, bool skipReadOnly, TextFinderFlags flags);

		protected abstract void ReplaceInner(string findPattern, string replacePattern, bool next, bool ignoreSelection, TextFinderFlags flags);

		protected abstract void ReplaceAllInner(string findPattern, string replacePattern, TextFinderFlags flags);

		protected abstract void ResetInner();

		protected virtual void SetControlHideSelection(Control control, bool hideSelection)
		{
			// Looked up by name so that any control type with a public writable HideSelection
			// works; controls without one are left alone.
			PropertyInfo hideSelectionProp = control.GetType().GetProperty("HideSelection");
			if (hideSelectionProp == null ||
				!hideSelectionProp.CanWrite)
			{
				return;
			}

			hideSelectionProp.SetValue(control, hideSelection, null);
		}
	}
}
