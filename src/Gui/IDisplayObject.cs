using System.Drawing;

namespace Cytera.Mesa.Gui
{
	/// <summary>
	/// Designates an object as having display attributes.
	/// </summary>
	public interface IDisplayObject
	{
		#region properties

		///<summary>
		///Gets the name of the object as it should appear on-screen.
		///</summary>
		string DisplayName
		{
			// The plain on-screen name, without the accelerator that DisplayNameWithAccessKey
			// appends.
			get;
		}

		///<summary>
		///Gets the name of the object as it should appear on-screen, suffixed
        ///with an accelerator prefixed by the separator string.
		///</summary>
		string DisplayNameWithAccessKey
		{
			// Built from the display name, so keep the two consistent when either one changes.
			get;
		}

		///<summary>
		///Gets a short description of the object.
		///</summary>
		string ShortDescription
		{
			get;
		}

		///<summary>
		///Gets a longer description of the object.
		///</summary>
		string LongDescription
		{
			get;
		}

		///<summary>
		///Gets a small icon.
		///</summary>
		Image SmallIcon
		{
			get;
		}

		///<summary>
		///Gets a large icon.
		///</summary>
		Image LargeIcon
		{
			get;
		}

		///<summary>
		///Displays text.
		///</summary>
		bool ShowControlText
		{
			get;
		}
		#endregion
	}
}
