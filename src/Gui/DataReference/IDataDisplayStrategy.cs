/*
 * Derives the displayed data, text, image, image index and image key for an IDataDisplayItem, one
 * method per display aspect.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.DataReference
{
    public interface IDataDisplayStrategy
    {
        object GetDataForDisplay(IDataDisplayItem dataDisplayItem);


        string GetText(IDataDisplayItem dataDisplayItem);

        Image GetImage(IDataDisplayItem dataDisplayItem);

        int GetImageIndex(IDataDisplayItem dataDisplayItem);

        String GetImageKey(IDataDisplayItem dataDisplayItem);
    }
}
