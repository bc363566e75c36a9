/*
 * Collects the Windows message numbers, the FLASHWINFO structure and the user32 and gdi32 imports
 * that the controls call through P/Invoke, as one static class with nothing to set up.
 */
using System;
using System.Runtime.InteropServices;

namespace Cytera.Mesa.Gui.Util
{
	/// <summary>
	/// The Windows messages, structures and user32/gdi32 functions that the controls use.
	/// </summary>
	public static class Win32
	{
		public enum WM : int
		{
			WM_MOUSEACTIVATE = 0x21,
			WM_NCLBUTTONDOWN = 0xA1,
			WM_NCRBUTTONDOWN = 0xA4,
			WM_NCMBUTTONDOWN = 0xA7,
			/// <summary>
			/// WM_KEYFIRST and WM_KEYDOWN share 0x100, so a switch over WM can name only one of
			/// them in its case labels.
			/// </summary>
			WM_KEYFIRST = 0x100,
			WM_KEYDOWN = 0x100,
			WM_SYSKEYDOWN = 0x104,
			/// <summary>
			/// WM_MOUSEFIRST marks the start of the mouse message range, one below WM_LBUTTONDOWN.
			/// </summary>
			WM_MOUSEFIRST = 0x200,
			WM_LBUTTONDOWN = 0x201,
			WM_RBUTTONDOWN = 0x204,
			WM_MBUTTONDOWN = 0x207
		}

		public enum MK : int
		{
			/// <summary>
			/// Button flag carried in the wParam of mouse messages.
			/// </summary>
			MK_LBUTTON = 1
		}

		public enum ProgressBarMessages
		{
			PBM_SETBARCOLOR = 0x409,
			PBM_SETBKCOLOR = 0x2001
		}

		public const int WM_DESTROY = 0x2;
		public const int WM_DRAWCLIPBOARD = 0x308;
		public const int WM_CHANGECBCHAIN = 0x30D;
		public const int LVM_GETHEADER = 0x101F;

		/// <summary>
		/// Sequential layout keeps the native field order; cbSize must hold the structure's size,
		/// for example from Marshal.SizeOf, before FlashWindowEx is called.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct FLASHWINFO
		{
			public uint cbSize;
			public IntPtr hwnd;
			public uint dwFlags;
			public uint uCount;
			public uint dwTimeout;
		}

		[DllImport("user32.dll")]
		public static extern int FlashWindowEx(ref FLASHWINFO pwfi);

		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Overload for messages whose arguments fit in an int.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		[DllImport("user32.dll")]
		public static extern IntPtr GetFocus();

		[DllImport("user32.dll")]
		public static extern IntPtr GetParent(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

		[DllImport("user32.dll")]
		public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);

		/// <summary>
		/// Returns the object it replaces in the DC.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

		[DllImport("gdi32.dll")]
		public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);
	}
}
