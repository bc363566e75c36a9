/*
 * Static helpers for Windows Forms controls: finding the focused control from a native focus
 * handle, walking parent chains and child collections, reading or writing a control's boolean
 * ReadOnly property through reflection, and setting progress bar colours with window messages. The
 * only shared state is the two cached argument arrays that SetReadOnly passes to reflected
 * setters.
 */
namespace Cytera.Mesa.Gui.Util
{
	using System;
	using System.Windows.Forms;
	using System.Reflection;
	using System.Drawing;

	public class ControlUtils
	{
		#region Constants
		/// <summary>
		/// One-element argument arrays reused by SetReadOnly, so a reflected set call needs no new
		/// array.
		/// </summary>
		private static readonly object[] TrueArgs = new object[] {true};
		private static readonly object[] FalseArgs = new object[] {false};
		#endregion
		
		




		#region Control Methods

		public static Control GetFocusedControl()
		{
			Control focusedControl = null;

			IntPtr hFocus = Win32.GetFocus();

			if(hFocus != IntPtr.Zero)
			{
				focusedControl = Control.FromHandle(hFocus);
			}

			return focusedControl;

		}



		public static Control GetDotNetControlContainingFocus()
		{
			IntPtr hFocus = Win32.GetFocus();
			IntPtr hParent;

			// Climbs native parent handles until one maps to a .NET Control, so focus inside a
			// native child window still yields its nearest managed owner; null if no handle in the
			// chain does.
			while (hFocus != IntPtr.Zero)
			{
				Control parentControl = Control.FromHandle(hFocus);

				if (parentControl != null)
					return parentControl;
				
				hParent = Win32.GetParent(hFocus);
				hFocus = hParent;
			}

			return null;

		}



		public static bool IsAncestorOfControl(Control ancestor, Control toTest)
		{
			bool isAncestor = false;

			Control parent = ancestor.Parent;

			Control testParent = toTest;

			// Stopping at the ancestor's parent bounds the walk: reaching it means toTest lies
			// outside ancestor. A toTest equal to ancestor returns true.
			while (testParent != null && testParent != parent)
			{
				if (testParent == ancestor)
				{
					isAncestor = true;
					break;
				}
				testParent = testParent.Parent;
			}

			return isAncestor;

		}



		public static Control FindAncestorOfControlByType(Type ancestorType, Control toTest)
		{
			// Starting at the parent means toTest itself is never returned, even when its type
			// matches.
			Control parent = toTest.Parent;

			while ( parent != null)
			{
				if (ancestorType.IsAssignableFrom(parent.GetType()))
				{
					return parent;
				}
				parent = parent.Parent;
			}

			return null;
		}

		public static Control FindContainedControl(Control control, string containedControlName)
		{
			if (control == null)
			{
				return null;
			}

			// Direct children are matched by name first, then each child's subtree in collection
			// order, so the first subtree holding a match wins even if a later one has it nearer
			// the top.
			Control foundControl = control.Controls[containedControlName];

			if (foundControl != null)
			{
				return foundControl;
			}

			foreach (Control curControl in control.Controls)
			{
				foundControl = FindContainedControl(curControl, containedControlName);
				
				if (foundControl!=null)
				{
					return foundControl;
				}
			}
			return null;
		}
		#endregion
		#region ReadOnly Property

		/// <summary>
		/// Retrieve the value of the Control[s] "ReadOnly" property, via reflection.
		/// </summary>
		/// <param name="control"></param>
		/// <returns></returns>
		public static bool GetReadOnly(Control control)
		{
			if (control == null)
			{
				return false;
			}

			// TextControl is read directly; other controls use a public boolean ReadOnly property
			// with a getter, else false.
			if (control is Cytera.Mesa.Gui.Controls.TextControl)
			{
				return ((Cytera.Mesa.Gui.Controls.TextControl)control).ReadOnly;
			}

			PropertyInfo propInfo = control.GetType().GetProperty("ReadOnly", typeof(Boolean));

			if (propInfo == null)
			{
				return false;
			}

			MethodInfo getCall = propInfo.GetGetMethod();

			if (getCall == null)
			{
				return false;
			}

			return (bool)getCall.Invoke(control, null);
		}


		/// <summary>
		/// Set the value of the Control[s] "ReadOnly" property, via reflection.
		/// </summary>
		/// <param name="control"></param>
		/// <param name="value"></param>
		public static void SetReadOnly(Control control, bool value)
		{
			if (control == null)
			{
				return;
			}

			if (control is Cytera.Mesa.Gui.Controls.TextControl)
			{
				((Cytera.Mesa.Gui.Controls.TextControl)control).ReadOnly = value;
			}

			PropertyInfo propInfo = control.GetType().GetProperty("ReadOnly", typeof(Boolean));

			if (propInfo == null)
			{
				return;
			}

			MethodInfo setCall = propInfo.GetSetMethod();

			if (setCall == null)
			{
				return;
			}

			object[] args = FalseArgs;
			if (value)
			{
				args = TrueArgs;
			}

			setCall.Invoke(control, args);
		}
		#endregion

		public static void SetBarColor(System.Windows.Forms.ProgressBar progressBar, System.Drawing.Color c)
		{
			// ToWin32 packs red into the low byte and drops alpha, so Color.Red becomes 0xFF, sent
			// as lParam.
			int colorref = System.Drawing.ColorTranslator.ToWin32(c);

			Win32.SendMessage(progressBar.Handle, (int) Win32.ProgressBarMessages.PBM_SETBARCOLOR, 0, colorref); 
		}

		public static void SetBackColor(System.Windows.Forms.ProgressBar progressBar, System.Drawing.Color c)
		{
			int colorref = System.Drawing.ColorTranslator.ToWin32(c);

			Win32.SendMessage(progressBar.Handle, (int) Win32.ProgressBarMessages.PBM_SETBKCOLOR, 0, colorref); 
		}
	}
}
