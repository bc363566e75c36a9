/*
 * Editor plugin that only supplies the controls shown for the minimized, normal and maximized
 * window states, and each constructor overload forwards to the base. Its value methods do nothing:
 * setting discards the value and getting always returns null.
 */
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.FormView.Pluggable.Editor
{
	public class SimpleEditorPlugin : AbstractEditorPlugin
	{
		public SimpleEditorPlugin(Control windowStateMinimizedEditor)
			: base(windowStateMinimizedEditor)
		{
		}

		public SimpleEditorPlugin(Control windowStateMinimizedEditor, Control windowStateNormalEditor)
			: base(windowStateMinimizedEditor, windowStateNormalEditor)
		{
		}

		public SimpleEditorPlugin(Control windowStateMinimizedEditor, Control windowStateNormalEditor, Control windowStateMaximizedEditor)
			: base(windowStateMinimizedEditor, windowStateNormalEditor, windowStateMaximizedEditor)
		{
		}

		public SimpleEditorPlugin(Control windowStateMinimizedEditor, Control windowStateNormalEditor, Control windowStateMaximizedEditor, FormWindowState windowState)
			: base(windowStateMinimizedEditor, windowStateNormalEditor, windowStateMaximizedEditor, windowState)
		{
		}

		public override void SetEditorValue(object value)
		{
		}

		/// <summary>
		/// Null is returned whatever the controls display.
		/// </summary>
		public override object GetEditorValue()
		{
			return null;
		}
	}
}
