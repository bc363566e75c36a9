/*
 * Holds the settings for one automatic tool tip: text, title, ToolTipIcon, balloon style and
 * delay, all readable and writable. Every shorter constructor chains down to the five-argument
 * one. Unspecified values become null text and title, ToolTipIcon.None, balloon style true unless
 * passed in, and a delay of 1000. For example, new ToolTipData("Save") gives a balloon with no
 * title or icon and a delay of 1000.
 */
using System.Windows.Forms;

namespace Cytera.Mesa.Gui
{
    ///<summary>
    ///Declares object used by automatic tool tip.
    ///</summary>
    public class ToolTipData
    {
        private string _Text;
        private string _Title;
        private ToolTipIcon _Icon;
        private bool _IsBalloon;
		private int _Delay;
        public ToolTipData() : this(null)
        {}
        public ToolTipData(string text) : this(text, null)
        { }
        public ToolTipData(string text, string title) : this(text, title, ToolTipIcon.None)
        { }
        public ToolTipData(string text, string title, ToolTipIcon icon) : this(text, title, icon, true)
        { }
        /// <summary>
        /// Lets a caller choose the balloon flag without giving a title or icon.
        /// </summary>
        public ToolTipData(string text, bool isBalloon) : this(text, null, ToolTipIcon.None, isBalloon)
        { }
        public ToolTipData(bool isBalloon) : this(null, null, ToolTipIcon.None, isBalloon)
        { }
        public ToolTipData(string text, string title, ToolTipIcon icon, bool isBalloon) : this(text, title, icon, isBalloon, 1000)
        { }

		public ToolTipData(string text, string title, ToolTipIcon icon, bool isBalloon, int delay)
		{
			_Text = text;
			_Title = title;
			_Icon = icon;
			_IsBalloon = isBalloon;
			_Delay = delay;
		}

        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        public ToolTipIcon Icon
        {
            get { return _Icon; }
            set { _Icon = value; }
        }

        public bool IsBalloon
        {
            get { return _IsBalloon; }
            set { _IsBalloon = value; }
        }

        public int Delay
        {
          get{return _Delay;}
          set{_Delay=value;}
        }
    }
}
