/*
 * Supplies item images from a fixed ImageList, looking an image up by the key from GetImageKey
 * first and by the index from GetImageIndex second.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.DataReference {
	public abstract class ImageListDataDisplayStrategy : ReflectionDataDisplayStrategy {
		
		/// <summary>
		/// Backing field for the <see cref="ImageList"/> property.
		/// </summary>
		private ImageList _ImageList;
		
		public ImageListDataDisplayStrategy(string[] propertyNames, ImageList imageList, string nullTextFormat) : base(propertyNames, null, -1, null, nullTextFormat) {
			_ImageList = imageList;
		}
		
		public ImageList ImageList { get { return _ImageList; } }
		
		public override Image GetImage(IDataDisplayItem dataDisplayItem) {
			if ( dataDisplayItem == null ) {
				return null;
			}
			Image image = null;
			string imageKey = GetImageKey(dataDisplayItem);
			if ( imageKey != null ) {
				image = _ImageList.Images[imageKey];
			}
			// Falls back to the index when there is no key or the list has no image under it; a
			// negative index leaves the result null.
			if ( image == null ) {
				int imageIndex = GetImageIndex(dataDisplayItem);
				if ( imageIndex >= 0 ) {
					image = _ImageList.Images[imageIndex];
				}
			}
			return image;
		}
	}
}
