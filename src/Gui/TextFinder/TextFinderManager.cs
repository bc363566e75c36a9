/*
 * A single shared instance maps controls to their TextFinder objects through the inherited
 * ControlObjectManager store. The private constructor leaves Instance as the only object. The
 * lookup and the collection of all finders pass straight to the base class.
 */
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace Cytera.Mesa.Gui.TextFinder
{
	/// <summary>
	/// A singleton manager for the TextFinder objects of controls.
	/// </summary>
	public sealed class TextFinderManager : ControlObjectManager<TextFinder>
	{
        [SuppressMessage( "Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline" )]
		public static readonly TextFinderManager Instance = new TextFinderManager();
		
		private TextFinderManager() {}

        public ICollection<TextFinder> TextFinders
        {
            get { return Values; }
        }


        public TextFinder FindTextFinder( Control control )
        {
            return FindObject( control );
        }

	}
}
