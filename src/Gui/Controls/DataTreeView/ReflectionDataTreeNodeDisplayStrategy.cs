/*
 * Chooses tree node images for four states: collapsed or expanded, each selected or not, on top of
 * the reflection-based display of its base. The constructor fills missing (-1) selected indices
 * from their unselected counterparts, and the getters fall back further at lookup time: an
 * expanded node with no image of its own uses the base image index, and an expanded selected node
 * with no image of its own uses SelectedImageIndex.
 */
using System.Drawing;
using Cytera.Mesa.Gui.DataReference;

namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
	public class ReflectionDataTreeNodeDisplayStrategy : ReflectionDataDisplayStrategy, IDataTreeNodeDisplayStrategy
	{
		/// <summary>
		/// Throughout this class -1 means that no image is chosen for that state.
		/// </summary>
		private int _ExpandedImageIndex = -1;
		private int _SelectedImageIndex = -1;
		private int _ExpandedSelectedImageIndex = -1;

		/// <param name="image">The image displayed for this data tree
		/// node when it is not expanded and not selected.</param>
		public ReflectionDataTreeNodeDisplayStrategy(string[] propertyNames, Image image, int imageIndex, int expandedImageIndex, int selectedImageIndex, int expandedSelectedImageIndex, string nullTextFormat)
			: base(propertyNames, image, imageIndex, null, nullTextFormat)
		{
			ExpandedImageIndex = expandedImageIndex;
			SelectedImageIndex = selectedImageIndex;
			// Example: imageIndex 2 with selectedImageIndex -1 gives SelectedImageIndex 2, so a
			// selected collapsed node keeps its normal image.
			if (selectedImageIndex == -1)
			{
				SelectedImageIndex = imageIndex;
			}
			ExpandedSelectedImageIndex = expandedSelectedImageIndex;
			// Copies expandedImageIndex, which may itself be -1; in that case
			// GetExpandedSelectedImageIndex falls back to SelectedImageIndex.
			if (expandedSelectedImageIndex == -1)
			{
				ExpandedSelectedImageIndex = expandedImageIndex;
			}
		}

		public int ExpandedImageIndex
		{
			get
			{
				return _ExpandedImageIndex;
			}

			set
			{
				_ExpandedImageIndex = value;
			}
		}

		public int SelectedImageIndex
		{
			get
			{
				return _SelectedImageIndex;
			}

			set
			{
				_SelectedImageIndex = value;
			}
		}

		public int ExpandedSelectedImageIndex
		{
			get
			{
				return _ExpandedSelectedImageIndex;
			}

			set
			{
				_ExpandedSelectedImageIndex = value;
			}
		}

		public override int GetImageIndex(IDataDisplayItem dataDisplayItem)
		{
			// The cast requires every item given to this strategy to be a DataTreeNode; any other
			// item throws InvalidCastException.
			DataTreeNode dataTreeNode = (DataTreeNode) dataDisplayItem;
			if (dataTreeNode.IsExpanded)
			{
				return GetExpandedImageIndex(dataTreeNode);
			}

			return base.GetImageIndex(dataDisplayItem);
		}

		#region IDataTreeNodeDisplayStrategy Members

		public virtual int GetSelectedImageIndex(DataTreeNode dataTreeNode)
		{
			if (dataTreeNode.IsExpanded)
			{
				return GetExpandedSelectedImageIndex(dataTreeNode);
			}

			return SelectedImageIndex;
		}

		#endregion

		/// <summary>
		/// This returns <c>ExpandedImageIndex</c>
		/// if it is not <c>-1</c> and <c>base.GetImageIndex(dataTreeNode)</c>
		/// otherwise.
		/// </summary>
		protected virtual int GetExpandedImageIndex(DataTreeNode dataTreeNode)
		{
			int expandedImageIndex = ExpandedImageIndex;
			if (expandedImageIndex != -1)
			{
				return expandedImageIndex;
			}
			return base.GetImageIndex(dataTreeNode);
		}

		/// <summary>
		/// This returns <c>ExpandedSelectedImageIndex</c>
		/// if it is not <c>-1</c> and <c>SelectedImageIndex</c>
		/// otherwise.
		/// </summary>
		protected virtual int GetExpandedSelectedImageIndex(DataTreeNode dataTreeNode)
		{
			int expandedSelectedImageIndex = ExpandedSelectedImageIndex;
			if (expandedSelectedImageIndex != -1)
			{
				return expandedSelectedImageIndex;
			}
			return SelectedImageIndex;
		}
	}
}
