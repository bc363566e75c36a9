/*
 * Holds a pane's type, its rank within that type and its name, all fixed by the constructor and
 * read-only afterwards.
 */
using Cytera.Mesa.Gui.Controls.Perspective;

namespace Cytera.Mesa.Gui.Controls.Perspective
{
    public class Pane
    {
        #region Fields

        private PaneType _PaneType;
        private int _PaneTypeRank;
        private string _Name;

        #endregion Fields
        #region Constructors

        /// <summary>
        /// No argument is checked, so the name may be null and the rank may be any int, including a
        /// negative one.
        /// </summary>
        public Pane(PaneType paneType, int paneTypeRank, string name) 
        {
            _PaneType = paneType;
            _PaneTypeRank = paneTypeRank;
            _Name = name;
        }

        #endregion Constructors
        #region Properties

        public PaneType PaneType
        {
            get 
            {
                return _PaneType;
            }
        }

        public int PaneTypeRank
        {
            get 
            {
                return _PaneTypeRank;
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
        }

        #endregion Properties
    }
}
