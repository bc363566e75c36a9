using System;

namespace Cytera.Mesa.Gui.Controls.Perspective
{
	/// <summary>
	/// Designates an object as being able to be placed inside a <see cref="Cytera.Mesa.Gui.Controls.Perspective.ViewContainer" />.
	/// </summary>
	public interface IPaneStripElement
	{
        /// <summary>
        /// Float share of the strip's spare space; a change raises SpringPercentageChanged.
        /// </summary>
        float SpringPercentage
        {
            get;
            set;
        }

        bool Visible
        {
            get;
            set;
        }

        event EventHandler VisibleChanged;
        event EventHandler SpringPercentageChanged;
	}
}
