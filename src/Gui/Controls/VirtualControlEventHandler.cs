namespace Cytera.Mesa.Gui.Controls
{
    /// <exclude/>
    public delegate void VirtualControlEventHandler(object sender, VirtualControlEventArgs e);
}
