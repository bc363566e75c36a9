namespace Cytera.Mesa.Gui.Controls
{
    /// <summary>
    /// Even is listed first, so it is the default division mode.
    /// </summary>
    public enum SpringDivisionMode
    {
        /// <summary>
        /// Spring cells will divide unused horizontal space evenly in
        /// accordance to their <see cref="Cytera.Mesa.Gui.Controls.HTableLayoutPanel.SpringValue"/>.
        /// </summary>
        Even,


        /// <summary>
        /// Spring cells will divide unused horizontal space in accordance 
        /// to their <see cref="Cytera.Mesa.Gui.Controls.HTableLayoutPanel.SpringValue"/>.
        /// </summary>
        Specified,
    }

    /// <summary>
    /// Top is listed first, so it is the default alignment.
    /// </summary>
    public enum VerticalAlignment
    {
        Top,

        Center,

        Bottom
    }
}
