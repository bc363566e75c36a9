using System.Drawing;

namespace Cytera.Mesa.Gui.Controls.Perspective
{
	/// <summary>
	/// Immutable description of a view: the display details go to the base, and this class adds a
	/// preferred pane, the singular and document flags, and a preferred cache count, all fixed at
	/// construction.
	/// </summary>
	public class View : UniquelyNamedImmutableDisplayObject
	{
		private Pane _PreferredPane;
		private bool _Singular;
		private bool _Document;
		private int _PreferredCacheCount;

		public View(
			string name,
			string displayName,
			string displayNameWithAccessKey,
			string shortDescription,
			string longDescription,
			Image smallIcon,
			Image largeIcon,
			bool showControlText,
			Pane preferredPane,
			bool singular,
			bool document,
			int preferredCacheCount)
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
			_PreferredPane = preferredPane;
			_Singular = singular;
			_Document = document;
			_PreferredCacheCount = preferredCacheCount;
		}

		public Pane PreferredPane
		{
			get
			{
				return _PreferredPane;
			}
		}

		/// <summary>A singular <c>Control</c> may only appear once
		/// in the <c>Workspace</c> and may not be moved once created.</summary>
		public bool Singular
		{
			get
			{
				return _Singular;
			}
		}

		public bool Document
		{
			get
			{
				return _Document;
			}
		}

		public int PreferredCacheCount
		{
			get
			{
				return _PreferredCacheCount;
			}
		}
	}
}
