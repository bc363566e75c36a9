using System.Collections.Generic;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Util
{
	/// <summary>
	/// Selection replacement and balloon tips for text boxes, through the managed TextBox and
	/// ToolTip API.
	/// </summary>
	public static class TextBoxUtils
	{
		/// <summary>
		/// The balloon tip shown on each text box, kept so that it can be hidden again.
		/// </summary>
		private static readonly Dictionary<TextBox, ToolTip> BalloonTips = new Dictionary<TextBox, ToolTip>();

		public static void SetSelectedText(TextBox textBox, string text, bool allowUndo)
		{
			textBox.SelectedText = text;
			if (!allowUndo) textBox.ClearUndo();
		}

		public static void ShowBalloonTip(TextBox textBox, string text, string title, TextBoxBalloonTipIcon icon)
		{
			HideBalloonTip(textBox);
			ToolTip toolTip = new ToolTip();
			toolTip.IsBalloon = true;
			toolTip.ToolTipTitle = title;
			// TextBoxBalloonTipIcon's values are those of ToolTipIcon.
			toolTip.ToolTipIcon = (ToolTipIcon)icon;
			BalloonTips[textBox] = toolTip;
			toolTip.Show(text, textBox, 0, textBox.Height);
		}

		public static void HideBalloonTip(TextBox textBox)
		{
			ToolTip toolTip;
			if (!BalloonTips.TryGetValue(textBox, out toolTip)) return;
			BalloonTips.Remove(textBox);
			toolTip.Hide(textBox);
			toolTip.Dispose();
		}
	}
}
