namespace Cytera.Mesa.Gui
{
	/// <summary>
	/// Platform message numbers used outside the Win32 class.
	/// </summary>
	public static class PlatformUtils
	{
		public const int WM_PAINT = 0x000F;
	}
}
