namespace Cytera.Mesa.Gui.Action
{
	/// <summary>
	/// An element of an ActionGroup: an action model, an action model set, a nested group or a
	/// placeholder.
	/// </summary>
	public interface IActionGroupElement
	{
	}
}
