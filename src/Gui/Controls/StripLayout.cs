/*
 * Lays out the controls and virtual controls of a StripControl in a single row or column,
 * following the strip's Orientation, and stretches "spring" items to fill the space left over.
 * Each item's spring settings and its working location and size live in a Hashtable keyed by the
 * item. GetItemProperties creates an entry on first lookup, and the strip's removal events drop it
 * again. Layout places the fixed items and collects the springs, then divides the leftover pixels
 * evenly or by percentage while clamping to each item's minimum and maximum. It then shifts every
 * item that follows a spring and finally writes the positions and sizes back. Every setter calls
 * PerformLayout on the strip, so a change is applied at once.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Collections;
using System.Drawing;

namespace Cytera.Mesa.Gui.Controls
{
    public class StripLayout : LayoutEngine, IDisposable
    {
        #region Members
        /// <summary>
        /// Holds a reference to the <see cref="StripControl"/> owner of this layout engine.
        /// </summary>
        private StripControl _StripControl;
        /// <summary>
        /// Maps each item, whether a Control or a VirtualControl, to its ItemProperties.
        /// </summary>
        private IDictionary _ItemProperties;
        #endregion Members

        #region Creation

        /// <summary>
        /// Instantiates a new instance of the <see cref="StripLayout"/> class.
        /// </summary>
        public StripLayout(StripControl stripControl)
        {
            // Filled lazily by GetItemProperties rather than from the strip's current children.
            _ItemProperties = new Hashtable();

            _StripControl = stripControl;
            // Both removal handlers delete the removed item's entry, so the map does not keep
            // settings for items that have left the strip.
            _StripControl.ControlRemoved += new ControlEventHandler(Container_ControlRemoved);
            _StripControl.VirtualControlRemoved += new VirtualControlEventHandler(Container_VirtualControlRemoved);
        }

        #endregion Creation

        /// <summary>
        /// Enumerates every item whose properties have ever been looked up and not yet removed.
        /// This can include items that Layout has never placed.
        /// </summary>
        protected IEnumerable ItemControls
        {
            get
            {
                return _ItemProperties.Keys;
            }
        }

        /// <summary>
        /// Reading a setting for an item seen for the first time creates and stores default
        /// properties for it: springs off, percentage 0 and empty minimum and maximum sizes.
        /// </summary>
        public bool GetWidthSpring(object item)
        {
            return GetItemProperties(item).WidthSpring;
        }

        /// <summary>
        /// Each setter stores the value and then forces a layout pass of the strip.
        /// </summary>
        public void SetWidthSpring(object item, bool value)
        {
            GetItemProperties(item).WidthSpring = value;
            _StripControl.PerformLayout();
        }

        public bool GetHeightSpring(object item)
        {
            return GetItemProperties(item).HeightSpring;
        }

        public void SetHeightSpring(object item, bool value)
        {
            GetItemProperties(item).HeightSpring = value;
            _StripControl.PerformLayout();
        }

        /// <summary>
        /// The minimum applies only along the strip's main axis, during spring division.
        /// </summary>
        public Size GetMinimumSpringSize(object item)
        {
            return GetItemProperties(item).MinimumSpringSize;
        }

        public void SetMinimumSpringSize(object item, Size value)
        {
            GetItemProperties(item).MinimumSpringSize = value;
            _StripControl.PerformLayout();
        }

        /// <summary>
        /// A width or height of 0 or less means no cap. Layout checks maxPixels &gt; 0 before
        /// clamping.
        /// </summary>
        public Size GetMaximumSpringSize(object item)
        {
            return GetItemProperties(item).MaximumSpringSize;
        }

        public void SetMaximumSpringSize(object item, Size value)
        {
            GetItemProperties(item).MaximumSpringSize = value;
            _StripControl.PerformLayout();
        }

        /// <summary>
        /// Used only in SpringDivisionMode.Specified, as a relative weight. Layout normalises it
        /// against the sum over all items, so values need not add up to 1.
        /// </summary>
        public float GetSpringPercentage(object item)
        {
            return GetItemProperties(item).SpringPercentage;
        }

        public void SetSpringPercentage(object item, float value)
        {
            GetItemProperties(item).SpringPercentage = value;
            _StripControl.PerformLayout();
        }

        public override bool Layout(object containerObject, LayoutEventArgs layoutEventArgs)
        {
            // Nothing is placed until the strip has a window handle and is visible. The method
            // returns false, which tells the caller that the parent does not need to lay out
            // again.
            if (!_StripControl.IsHandleCreated)
            {
                return false;
            }

            StripControl container = _StripControl;
            if (!container.Visible)
            {
                return false;
            }

            Padding containerPadding = container.Padding;
            // The right and bottom padding are subtracted but the left and top are not, so these
            // values are the far edge coordinates rather than usable spans. Example: width 200
            // with padding 5 on each side gives containerWidth 195, and x starts at 5.
            float containerWidth = Math.Max(0f, container.ClientSize.Width - containerPadding.Right);
            float containerHeight = Math.Max(0f, container.ClientSize.Height - containerPadding.Bottom);
            float x = containerPadding.Left;
            float y = containerPadding.Top;
            // Tracks the main-axis edge after the last visible item. It stays 0 when no item is
            // visible.
            float position = 0f;

            IList allControls = container.AllControls;
            ArrayList autoSizingItems = new ArrayList(allControls.Count);

            // ignoredSpringPercentage collects the percentages of hidden items, while
            // totalSpringPercentage sums the percentages of all items, visible or not.
            float ignoredSpringPercentage = 0f;
            float totalSpringPercentage = 0f;
            // First pass: places each visible item at its natural size and queues the items that
            // spring along the main axis.
            foreach (object itemObject in allControls)
            {
                ItemProperties itemProperties = GetItemProperties(itemObject);
                totalSpringPercentage += itemProperties.SpringPercentage;

                if (!GetItemVisible(itemObject))
                {
                    ignoredSpringPercentage += itemProperties.SpringPercentage;
                    continue;
                }

                Size itemSize = GetItemSize(itemObject);
                float itemWidth = itemSize.Width;
                float itemHeight = itemSize.Height;

                Padding itemMargin = GetItemMargin(itemObject);

                float realItemWidth = itemWidth;
                float realItemHeight = itemHeight;
                // Horizontally x accumulates from item to item, while y is reset for each item to
                // the top padding plus that item's top margin. Vertically the roles are swapped.
                if (container.Orientation == Orientation.Horizontal)
                {
                    x += itemMargin.Left;
                    y = containerPadding.Top + itemMargin.Top;
                }
                else
                {
                    x = containerPadding.Left + itemMargin.Left;
                    y += itemMargin.Top;
                }

                // The location is recorded before the right margin and the width are added, so it
                // marks the item's own top-left corner.
                itemProperties.Location = new PointF(x, y);

                if (container.Orientation == Orientation.Horizontal)
                {
                    x += itemMargin.Right;
                    // A cross-axis spring fills the strip's height minus the top padding and both
                    // margins, capped by the maximum height if one is set.
                    if (itemProperties.HeightSpring)
                    {
                        realItemHeight = Math.Max(0, (containerHeight - (containerPadding.Top + itemMargin.Top + itemMargin.Bottom)));
                        if (itemProperties.MaximumSpringSize.Height > 0)
                        {
                            realItemHeight = Math.Min(realItemHeight, itemProperties.MaximumSpringSize.Height);
                        }
                    }
                    // A main-axis spring does not advance x yet. Later items are therefore placed
                    // as if the spring were zero wide and are pushed along in the final pass by
                    // springOffset.
                    if (itemProperties.WidthSpring)
                    {
                        autoSizingItems.Add(itemObject);
                    }
                    else
                    {
                        x += itemWidth;
                    }
                    position = x;
                }
                else
                {
                    y += itemMargin.Bottom;
                    if (itemProperties.WidthSpring)
                    {
                        realItemWidth = Math.Max(0, (containerWidth - (containerPadding.Left + itemMargin.Left + itemMargin.Right)));
                        if (itemProperties.MaximumSpringSize.Width > 0)
                        {
                            realItemWidth = Math.Min(realItemWidth, itemProperties.MaximumSpringSize.Width);
                        }
                    }
                    if (itemProperties.HeightSpring)
                    {
                        autoSizingItems.Add(itemObject);
                    }
                    else
                    {
                        y += itemHeight;
                    }
                    position = y;
                }

                // The main-axis size stays natural here; spring items get their real size only
                // after the division below.
                itemProperties.Size = new SizeF(realItemWidth, realItemHeight);
            }
            int itemCount = autoSizingItems.Count;
            int containerSize = 0;
            if (container.Orientation == Orientation.Horizontal)
            {
                // Leftover pixels along the main axis, truncated to int. Example: containerWidth
                // 195 with position 120 leaves 75.
                containerSize = (int)(containerWidth - position);
            }
            else
            {
                containerSize = (int)(containerHeight - position);
            }

            // With no spring items or no room left, this block is skipped. Spring items then keep
            // their natural size and no offset is applied.
            if ((itemCount > 0) && (containerSize > 0))
            {
                IDictionary pixelMap = new Hashtable(itemCount);
                int remainingPixels = 0;

                // Even mode splits the space equally. Within a pass, the first item whose share
                // breaks its maximum or minimum is fixed at that bound. Its pixels are removed
                // from the pool, and the pass restarts with fewer items.
                if (container.SpringDivisionMode == SpringDivisionMode.Even)
                {
                    int startingItemCount;
                    do
                    {
                        // Example: 75 pixels over 3 springs, one with a maximum of 10. The first
                        // pass gives 25 each, so that item is fixed at 10. The next pass splits 65
                        // over 2 as 32 each with a remainder of 1.
                        int springPixels = (int)containerSize / itemCount;
                        remainingPixels = containerSize % itemCount;

                        // A pass that fixes no item leaves itemCount equal to this value, which
                        // ends the loop.
                        startingItemCount = itemCount;

                        for (int i = 0; i < autoSizingItems.Count; i++)
                        {
                            object itemObject = autoSizingItems[i];
                            ItemProperties itemProperties = GetItemProperties(itemObject);

                            int maxPixels = 0;
                            int minPixels = 0;
                            if (container.Orientation == Orientation.Horizontal)
                            {
                                maxPixels = itemProperties.MaximumSpringSize.Width;
                                minPixels = itemProperties.MinimumSpringSize.Width;
                            }
                            else
                            {
                                maxPixels = itemProperties.MaximumSpringSize.Height;
                                minPixels = itemProperties.MinimumSpringSize.Height;
                            }

                            if ((maxPixels > 0) && (springPixels > maxPixels))
                            {
                                itemCount--;
                                containerSize -= maxPixels;
                                // The for loop breaks straight after RemoveAt, so no index is
                                // skipped and the next pass rescans the shortened list from the
                                // start.
                                autoSizingItems.RemoveAt(i);
                                pixelMap[itemObject] = maxPixels;
                                break;
                            }
                            else if (springPixels < minPixels)
                            {
                                itemCount--;
                                containerSize -= minPixels;
                                autoSizingItems.RemoveAt(i);
                                pixelMap[itemObject] = minPixels;
                                break;
                            }
                            else
                            {
                                pixelMap[itemObject] = springPixels;
                            }
                        }
                        // Stops once every spring has been fixed at a bound, which also avoids
                        // dividing by zero on the next pass.
                        if (itemCount <= 0)
                        {
                            break;
                        }

                    } while (startingItemCount > itemCount);
                }
                else if (container.SpringDivisionMode == SpringDivisionMode.Specified)
                {
                    // Specified mode gives each spring a share of the leftover space in proportion
                    // to its SpringPercentage.
                    float totalSpringPercentageInverted = 1f / (float)totalSpringPercentage;

                    int totalSpringPixels = 0;
                    int startingItemCount;
                    do
                    {
                        // Reset on each pass, so it sums only the unclamped shares from the last,
                        // settled pass.
                        totalSpringPixels = 0;

                        startingItemCount = itemCount;

                        for (int i = 0; i < autoSizingItems.Count; i++)
                        {
                            object itemObject = autoSizingItems[i];
                            ItemProperties itemProperties = GetItemProperties(itemObject);
                            float springPercentage = (float)itemProperties.SpringPercentage;
                            springPercentage = (float)(springPercentage * totalSpringPercentageInverted);
                            // The share works out to p divided by (total minus ignored), spread
                            // over the items still sharing. Example: percentages 0.2, 0.3 and a
                            // hidden 0.5 give 0.4 and 0.6, which is 30 and 45 of 75 pixels.
                            springPercentage = (float)(springPercentage / ((float)1 - ((float)ignoredSpringPercentage * totalSpringPercentageInverted)));

                            int springPixels = (int)((float)springPercentage * (float)containerSize); //Applying the percentage to the available size
                            
                            int maxPixels = 0;
                            int minPixels = 0;
                            if (container.Orientation == Orientation.Horizontal)
                            {
                                maxPixels = itemProperties.MaximumSpringSize.Width;
                                minPixels = itemProperties.MinimumSpringSize.Width;
                            }
                            else
                            {
                                maxPixels = itemProperties.MaximumSpringSize.Height;
                                minPixels = itemProperties.MinimumSpringSize.Height;
                            }

                            if ((maxPixels > 0) && (springPixels > maxPixels))
                            {
                                itemCount--;
                                containerSize -= maxPixels;
                                // A clamped item's percentage is added to the ignored sum, so the
                                // remaining items re-share the reduced pool on the next pass.
                                ignoredSpringPercentage += itemProperties.SpringPercentage;
                                autoSizingItems.RemoveAt(i);
                                pixelMap[itemObject] = maxPixels;
                                break;
                            }
                            else if (springPixels < minPixels)
                            {
                                itemCount--;
                                containerSize -= minPixels;
                                ignoredSpringPercentage += itemProperties.SpringPercentage;
                                autoSizingItems.RemoveAt(i);
                                pixelMap[itemObject] = minPixels;
                                break;
                            }
                            else
                            {
                                pixelMap[itemObject] = springPixels;
                                totalSpringPixels += springPixels;
                            }
                        }
                        if (itemCount <= 0)
                        {
                            break;
                        }

                    } while (startingItemCount > itemCount);

                    if (autoSizingItems.Count > 0)
                    {
                        // Truncating each share to int can leave pixels unused, and those go to
                        // the last unclamped spring. Example: 100 pixels in three equal shares
                        // gives 33 each, and the last one becomes 34.
                        int roundingError = containerSize - totalSpringPixels;
                        if (roundingError > 0)
                        {
                            object lastItem = autoSizingItems[autoSizingItems.Count - 1];
                            pixelMap[lastItem] = ((int)pixelMap[lastItem] + roundingError);
                        }
                    }
                }

                // Final pass: springOffset accumulates the main-axis size of each spring met so
                // far. This shifts that spring and every later item past the springs before it.
                int springOffset = 0;
                foreach (object itemObject in allControls)
                {
                    if (GetItemVisible(itemObject))
                    {
                        ItemProperties itemProperties = GetItemProperties(itemObject);
                        PointF location = itemProperties.Location;
                        x = location.X;
                        y = location.Y;
                        SizeF size = itemProperties.Size;
                        float width = size.Width;
                        float height = size.Height;
                        if (container.Orientation == Orientation.Horizontal)
                        {
                            x += springOffset;
                            if (itemProperties.WidthSpring)
                            {
                                // In Even mode the division remainder is given out one pixel at a
                                // time to spring items in strip order, including items fixed at a
                                // bound. In Specified mode remainingPixels stays 0.
                                width = (int)pixelMap[itemObject];
                                if (remainingPixels > 0)
                                {
                                    width++;
                                    remainingPixels--;
                                }
                                springOffset += (int)width;
                            }
                        }
                        else
                        {
                            y += springOffset;
                            if (itemProperties.HeightSpring)
                            {
                                height = (int)pixelMap[itemObject];
                                if (remainingPixels > 0)
                                {
                                    height++;
                                    remainingPixels--;
                                }
                                springOffset += (int)height;
                            }
                        }

                        itemProperties.Location = new PointF(x, y);
                        itemProperties.Size = new SizeF(width, height);
                    }
                }
            }

            // Writes the results back, truncating the float location and size to whole pixels.
            foreach (object itemObject in allControls)
            {
                if (GetItemVisible(itemObject))
                {
                    ItemProperties itemProperties = GetItemProperties(itemObject);
                    PointF location = itemProperties.Location;
                    SetItemLocation(itemObject, new Point((int)location.X, (int)location.Y));
                    SizeF size = itemProperties.Size;
                    SetItemSize(itemObject, new Size((int)size.Width, (int)size.Height));

                }
            }

            // Invalidating without children repaints only the strip's own client area.
            if (_StripControl.VirtualControls.Count > 0)
            {
                // Repaints the whole strip when virtual items are present, so hidden or moved ones
                // leave no marks behind.
                _StripControl.Invalidate(_StripControl.ClientRectangle, false); //Invalidates the whole control to avoid residue on the screen after changing items visibility
            }

            // Always reports that the parent needs no further layout.
            return false;
        }

        /// <summary>
        /// Clears all stored settings and detaches both removal handlers. Removing a new delegate
        /// instance works because delegates compare by target and method.
        /// </summary>
        public void Dispose()
        {
            _ItemProperties.Clear();
            _StripControl.ControlRemoved -= new ControlEventHandler(Container_ControlRemoved);
            _StripControl.VirtualControlRemoved -= new VirtualControlEventHandler(Container_VirtualControlRemoved);
        }

        /// <summary>
        /// Each of these helpers treats any item that is not a Control as a VirtualControl, so an
        /// item of any other type makes the cast throw InvalidCastException.
        /// </summary>
        internal Padding GetItemMargin(object item)
        {
            if (item is Control)
            {
                return ((Control)item).Margin;
            }
            else
            {
                return ((VirtualControl)item).Margin;
            }
        }

        internal bool GetItemVisible(object item)
        {
            if (item is Control)
            {
                return ((Control)item).Visible;
            }
            else
            {
                return ((VirtualControl)item).Visible;
            }
        }

        internal Size GetItemSize(object item)
        {
            if (item is Control)
            {
                return ((Control)item).Size;
            }
            else
            {
                return ((VirtualControl)item).Size;
            }
        }

        internal void SetItemLocation(object item, Point location)
        {
            if (item is Control)
            {
                ((Control)item).Location = location;
            }
            else
            {
                ((VirtualControl)item).SetLocation(location);
            }
        }

        internal void SetItemSize(object item, Size size)
        {
            if (item is Control)
            {
                ((Control)item).Size = size;
            }
            else
            {
                ((VirtualControl)item).SetSize(size);
            }
        }

        /// <summary>
        /// Creates and stores the properties on first request. The entry lasts until the strip
        /// reports the item removed or Dispose is called.
        /// </summary>
        internal ItemProperties GetItemProperties(object item)
        {
            ItemProperties itemProperties = (ItemProperties)_ItemProperties[item];
            if (itemProperties == null)
            {
                itemProperties = CreateItemProperties(item);
                _ItemProperties[item] = itemProperties;
            }
            return itemProperties;
        }
        internal ItemProperties CreateItemProperties(object item)
        {
            return new ItemProperties(item);
        }

        private void Container_ControlRemoved(object sender, ControlEventArgs e)
        {
            _ItemProperties.Remove(e.Control);
        }

        private void Container_VirtualControlRemoved(object sender, VirtualControlEventArgs e)
        {
            _ItemProperties.Remove(e.VirtualControl);
        }

        /// <summary>
        /// Holds an item's spring settings together with the working Location and Size that Layout
        /// passes between its stages.
        /// </summary>
        internal class ItemProperties
        {
            private SizeF _Size;
            private PointF _Location;
            private bool _WidthSpring;
            private bool _HeightSpring;
            private Size _MinimumSpringSize;
            private Size _MaximumSpringSize;
            private float _SpringPercentage;

            /// <summary>
            /// Seeds Size and Location from the item's current values. For an item that is neither
            /// type, they stay at their zero defaults.
            /// </summary>
            internal ItemProperties(object item)
            {
                if (item is Control)
                {
                    Control control = item as Control;
                    this.Size = control.Size;
                    this.Location = control.Location;
                }
                else if (item is VirtualControl)
                {
                    VirtualControl virtualControl = item as VirtualControl;
                    this.Size = virtualControl.Size;
                    this.Location = virtualControl.Location;
                }
            }

            internal bool WidthSpring
            {
                get { return _WidthSpring; }
                set { _WidthSpring = value; }
            }

            internal bool HeightSpring
            {
                get { return _HeightSpring; }
                set { _HeightSpring = value; }
            }

            internal Size MinimumSpringSize
            {
                get { return _MinimumSpringSize; }
                set { _MinimumSpringSize = value; }
            }

            internal Size MaximumSpringSize
            {
                get { return _MaximumSpringSize; }
                set { _MaximumSpringSize = value; }
            }

            internal float SpringPercentage
            {
                get { return _SpringPercentage; }
                set { _SpringPercentage = value; }
            }

            internal SizeF Size
            {
                get { return _Size; }
                set { _Size = value; }
            }

            internal PointF Location
            {
                get { return _Location; }
                set { _Location = value; }
            }
        }
    }
}
