using System.Drawing;

namespace Cytera.Mesa.Gui.Controls.Perspective
{
	/// <summary>
	/// A named arrangement of panes and views, the display object a PerspectiveModel stands for.
	/// </summary>
	public class Perspective : UniquelyNamedImmutableDisplayObject
	{
		public Perspective(
			string name,
			string displayName,
			string displayNameWithAccessKey,
			string shortDescription,
			string longDescription,
			Image smallIcon,
			Image largeIcon,
			bool showControlText)
			: base(
				name,
				displayName,
				displayNameWithAccessKey,
				shortDescription,
				longDescription,
				smallIcon,
				largeIcon,
				showControlText)
		{
		}
	}
}
