/*
 * A WinForms panel that shows the elements of a FormViewModel as a vertical stack of element
 * views, optionally grouped under collapsible category headers, and lets the user activate,
 * maximize, minimize, resize and close them. Setting FormViewModel subscribes to the model's
 * collection and setting events. Each change then flows through ReorderElementViews, which sorts
 * the views and sets the child-control order, then DoLayout, which stacks the children top to
 * bottom, then OnPaint, which asks each visible view to draw itself. Mouse and keyboard input is
 * routed to the first visible view that accepts it. Recoloured chrome bitmaps come from shared
 * source images and are rebuilt whenever a colour changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cytera.Mesa.Gui.Util;
using static Cytera.Mesa.Gui.Util.Win32;

namespace Cytera.Mesa.Gui.Controls.FormView
{
    /// <summary>
    /// Owns one FormViewElementView per visible element, plus a FormViewCategoryControl per
    /// category in use. The editor controls and category controls are its children, and their child
    /// order must match the order of ElementViews for DoLayout to pair them correctly.
    /// </summary>
    public class FormViewElementsControl : BorderedPanel
    {
        /// <summary>
        /// Shared by every instance. ProcessCmdKey compares the whole key data for equality, so
        /// extra modifiers such as Shift stop a match.
        /// </summary>
        public static Keys PreviousElementKeys =
            Keys.Up | Keys.Alt;

        public static Keys NextElementKeys =
            Keys.Down | Keys.Alt;

        /// <summary>
        /// Toggles the active view between minimized and maximized. The combination is consumed
        /// even when no element is active.
        /// </summary>
        public static Keys ToggleMaximizeKeys =
            Keys.M | Keys.Control | Keys.Shift;

        /// <summary>
        /// Source images loaded once in the static constructor and shared by all instances. They
        /// are never drawn directly; CreateColorReplacedImages derives the per-instance recoloured
        /// bitmaps from them.
        /// </summary>
        internal static Image OriginalElementMinimizedInactiveLeftImage;
        internal static Image OriginalElementMinimizedInactiveRightImage;
        internal static Image OriginalElementMinimizedActiveLeftImage;
        internal static Image OriginalElementMinimizedActiveRightImage;
        internal static Image OriginalElementNormalInactiveLeftImage;
        internal static Image OriginalElementNormalInactiveRightImage;
        internal static Image OriginalElementNormalActiveLeftImage;
        internal static Image OriginalElementNormalActiveRightImage;
        internal static Image OriginalButtonMinimizeInactiveImage;
        internal static Image OriginalButtonMinimizeActiveImage;
        internal static Image OriginalButtonMaximizeInactiveImage;
        internal static Image OriginalButtonMaximizeActiveImage;
        internal static Image OriginalButtonRestoreInactiveImage;
        internal static Image OriginalButtonRestoreActiveImage;
        internal static Image OriginalButtonCloseInactiveImage;
        internal static Image OriginalButtonCloseActiveImage;

        /// <summary>
        /// Passed to each new FormViewCategoryControl in ReorderElementViews for its expand and
        /// collapse glyphs.
        /// </summary>
        internal static Image ExpandImage;
        internal static Image CollapseImage;

        /// <summary>
        /// Status icons shared by all instances and handed out unchanged, with no recolouring.
        /// </summary>
        internal static Image RequiredValueStatusImage;
        internal static Image ReadOnlyStatusImage;
        internal static Image InvalidStatusImage;
        internal static Image WarningStatusImage;
        internal static Image InformationStatusImage;
        internal static Image ModifiedStatusImage;

        /// <summary>
        /// Per-instance recoloured chrome for this control's colour scheme.
        /// CreateColorReplacedImages rebuilds them, and DisposeColorReplacedImages releases them.
        /// The Focused and Unfocused variants of the active images allow the active element to be
        /// drawn differently depending on whether this control holds focus.
        /// </summary>
        internal Bitmap ElementMinimizedInactiveLeftImage;
        internal Bitmap ElementMinimizedInactiveRightImage;
        internal Bitmap ElementMinimizedActiveFocusedLeftImage;
        internal Bitmap ElementMinimizedActiveFocusedRightImage;
        internal Bitmap ElementMinimizedActiveUnfocusedLeftImage;
        internal Bitmap ElementMinimizedActiveUnfocusedRightImage;
        internal Bitmap ElementNormalInactiveLeftTitleImage;
        internal Bitmap ElementNormalInactiveRightTitleImage;
        internal Bitmap ElementNormalActiveFocusedLeftTitleImage;
        internal Bitmap ElementNormalActiveFocusedRightTitleImage;
        internal Bitmap ElementNormalActiveUnfocusedLeftTitleImage;
        internal Bitmap ElementNormalActiveUnfocusedRightTitleImage;
        internal Bitmap ElementNormalInactiveLeftBottomImage;
        internal Bitmap ElementNormalInactiveRightBottomImage;
        internal Bitmap ElementNormalActiveFocusedLeftBottomImage;
        internal Bitmap ElementNormalActiveFocusedRightBottomImage;
        internal Bitmap ElementNormalActiveUnfocusedLeftBottomImage;
        internal Bitmap ElementNormalActiveUnfocusedRightBottomImage;
        internal Bitmap ButtonMinimizeDisabledImage;
        internal Bitmap ButtonMinimizeInactiveElementInactiveImage;
        internal Bitmap ButtonMinimizeActiveElementInactiveImage;
        internal Bitmap ButtonMinimizeInactiveElementActiveImage;
        internal Bitmap ButtonMinimizeActiveElementActiveImage;
        internal Bitmap ButtonMaximizeDisabledImage;
        internal Bitmap ButtonMaximizeInactiveElementInactiveImage;
        internal Bitmap ButtonMaximizeActiveElementInactiveImage;
        internal Bitmap ButtonMaximizeInactiveElementActiveImage;
        internal Bitmap ButtonMaximizeActiveElementActiveImage;
        internal Bitmap ButtonRestoreDisabledImage;
        internal Bitmap ButtonRestoreInactiveElementInactiveImage;
        internal Bitmap ButtonRestoreActiveElementInactiveImage;
        internal Bitmap ButtonRestoreInactiveElementActiveImage;
        internal Bitmap ButtonRestoreActiveElementActiveImage;
        internal Bitmap ButtonCloseDisabledImage;
        internal Bitmap ButtonCloseInactiveElementInactiveImage;
        internal Bitmap ButtonCloseActiveElementInactiveImage;
        internal Bitmap ButtonCloseInactiveElementActiveImage;
        internal Bitmap ButtonCloseActiveElementActiveImage;

        /// <summary>
        /// Width of the name area of minimized views. The user changes it by dragging the name
        /// splitter in OnMouseMove, which limits it to between 50 and Width - 100. DoLayout halves
        /// the available width when the stored value is larger than that width.
        /// </summary>
        internal int ElementWindowStateMinimizedNameAreaWidth=100;
        /// <summary>
        /// Set by OnEnter and cleared by OnLeave. OnClick uses it to tell a focusing click from a
        /// click inside an already focused control.
        /// </summary>
        internal bool HasFocus;

        private FormViewModel _FormViewModel;
        /// <summary>
        /// When non-null, DoLayout gives this element's view the whole padded client area, and
        /// ReorderElementViews hides every other view and all category controls.
        /// </summary>
        private IFormViewElement _MaximizedElement;
        /// <summary>
        /// The view that last received HandleMouseEnter. OnMouseMove and OnMouseLeave use it to
        /// send matching leave calls and to pick the tooltip.
        /// </summary>
        private FormViewElementView _MouseMoveTargetedElementView;
        /// <summary>
        /// The Normal-state view whose bottom edge is being dragged to change its height. It is set
        /// on an unhandled mouse down within the gap under the view, and cleared on mouse up.
        /// </summary>
        private FormViewElementView _ResizingElementView;
        /// <summary>
        /// The visible views in display order. ReorderElementViews replaces the list with a freshly
        /// sorted one, so code should not keep an old reference across a reorder.
        /// </summary>
        private List<FormViewElementView> _ElementViews = new List<FormViewElementView>();
        /// <summary>
        /// Maps each element to its view, for visible elements only. AddFormViewElementView and
        /// RemoveFormViewElementView keep it in step with ElementViews.
        /// </summary>
        private IDictionary _FormViewElementViewMap = new Hashtable();
        /// <summary>
        /// Maps a category name to its header control. Entries are created lazily in
        /// ReorderElementViews and removed there once no visible element uses the category.
        /// </summary>
        private IDictionary _CategoryControlMap = new Hashtable();
        /// <summary>
        /// Category header images set by callers. They are read only when a header control is first
        /// created, and they outlive model changes because DisposeElementData does not reset this
        /// map.
        /// </summary>
        private IDictionary _CategoryImagesMap = new Hashtable();
        /// <summary>
        /// Remembers the expand state of each category, keyed by name. Like the image map, it
        /// survives a change of model. Names with no entry are treated as expanded.
        /// </summary>
        private IDictionary _CategoryExpandedMap = new Hashtable();
        private bool _CategoryControlVisible = true;
        private bool _ElementStatusIconVisible = true;
        private bool _ElementModifiedStatusIconVisible = true;
        private bool _ElementCloseButtonVisible = false;
        private bool _ElementControlButtonAreaVisible = true;
        private bool _HideSelection = true;
        /// <summary>
        /// Vertical gap between stacked children. It is also the height of the band under a Normal
        /// view in which dragging resizes that view.
        /// </summary>
        private int _ElementVerticalMargin = 4;
        /// <summary>
        /// Extra left indent for element views when any category header exists, so that elements
        /// sit to the right of their header.
        /// </summary>
        private int _CategorizedElementIndent = 14;
        /// <summary>
        /// Lower limit, in pixels, on the height of a Normal view during a drag resize.
        /// </summary>
        private int _MinimumHeightOfNormalElementView = 50;
        /// <summary>
        /// The content height computed by the last DoLayout. It is reset to 0 when the model
        /// changes.
        /// </summary>
        private int _PreferredHeight;
        private Color _BaseColor;
        private Color _ElementActiveTextColor;
        private Color _ElementActiveForeColor;
        private Color _ElementActiveBackColor;
        private Color _ElementInactiveTextColor;
        private Color _ElementInactiveForeColor;
        private Color _ElementInactiveBackColor;
        private Color _ElementDisabledForeColor;
        /// <summary>
        /// True while the user drags the name-area splitter of a minimized view. OnMouseUp clears
        /// it and then swallows that mouse up.
        /// </summary>
        private bool _ResizingElementViewNameWidth;
        /// <summary>
        /// Records whether the last mouse down was consumed by an element view. OnClick then skips
        /// deactivating the active element for the click that follows.
        /// </summary>
        private bool _MouseDownActivatedElement;
        private IContainer _Components;
        private ToolTip _ToolTip;

        /// <summary>
        /// Loads every shared source image from embedded resources once per type, before the first
        /// instance exists. The resource paths are relative to this type.
        /// </summary>
        static FormViewElementsControl()
        {
            System.Type type = typeof(FormViewElementsControl);

            OriginalElementMinimizedInactiveLeftImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.ElementView.element_minimized_inactive_left.png");
            OriginalElementMinimizedInactiveRightImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.ElementView.element_minimized_inactive_right.png");
            OriginalElementMinimizedActiveLeftImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.ElementView.element_minimized_active_left.png");
            OriginalElementMinimizedActiveRightImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.ElementView.element_minimized_active_right.png");
            OriginalElementNormalInactiveLeftImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.ElementView.element_normal_inactive_left.png");
            OriginalElementNormalInactiveRightImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.ElementView.element_normal_inactive_right.png");
            OriginalElementNormalActiveLeftImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.ElementView.element_normal_active_left.png");
            OriginalElementNormalActiveRightImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.ElementView.element_normal_active_right.png");
            OriginalButtonMinimizeInactiveImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.TitleButtons.button_minimize_inactive.png");
            OriginalButtonMinimizeActiveImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.TitleButtons.button_minimize_active.png");
            OriginalButtonMaximizeInactiveImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.TitleButtons.button_maximize_inactive.png");
            OriginalButtonMaximizeActiveImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.TitleButtons.button_maximize_active.png");
            OriginalButtonRestoreInactiveImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.TitleButtons.button_restore_inactive.png");
            OriginalButtonRestoreActiveImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.TitleButtons.button_restore_active.png");
            OriginalButtonCloseInactiveImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.TitleButtons.button_close_inactive.png");
            OriginalButtonCloseActiveImage =
                ImageUtils.LoadImageResource(type, "Resources.Images.TitleButtons.button_close_active.png");

            ExpandImage = ImageUtils.LoadImageResource(type, "Resources.Images.expand.png");
            CollapseImage = ImageUtils.LoadImageResource(type, "Resources.Images.collapse.png");

            RequiredValueStatusImage = ImageUtils.LoadImageResource(type, "Resources.Images.StatusIcons.required.png");
            ReadOnlyStatusImage = ImageUtils.LoadImageResource(type, "Resources.Images.StatusIcons.readonly.png");
            InvalidStatusImage = ImageUtils.LoadImageResource(type, "Resources.Images.StatusIcons.invalid.png");
            WarningStatusImage = ImageUtils.LoadImageResource(type, "Resources.Images.StatusIcons.warning.png");
            InformationStatusImage = ImageUtils.LoadImageResource(type, "Resources.Images.StatusIcons.information.png");
            ModifiedStatusImage = ImageUtils.LoadImageResource(type, "Resources.Images.StatusIcons.modified.png");
        }

		/// <summary>
		/// Sets the default padding and system window colours. It creates the tooltip inside
		/// _Components, so that Dispose releases the tooltip with the components, and enables
		/// drag-and-drop. The colour-derived bitmaps are not created here; they appear once
		/// BaseColor or SetColors is applied.
		/// </summary>
		public FormViewElementsControl()
		{
			// Layout is suspended so that changing Padding and the colours does not trigger a
			// layout pass per property.
			this.SuspendLayout();

            // Default Values
            this.Padding = new Padding(8, 8, 8, 8);
            this.BackColor = SystemColors.Window;
            this.ForeColor = SystemColors.WindowText;

            _Components = new Container();
            _ToolTip = new ToolTip(_Components);
            _ToolTip.InitialDelay = 1000;
            _ToolTip.ReshowDelay = 1000;
            _ToolTip.AutoPopDelay = 5000;
            _ToolTip.ShowAlways = true;

            this.AllowDrop = true;

			this.ResumeLayout();
		}

        /// <summary>
        /// Swapping models detaches from the old model and its elements, throws away all views and
        /// child controls, and rebuilds everything from the new model. Assigning the same model
        /// again does nothing.
        /// </summary>
        internal FormViewModel FormViewModel
        {
            get
            {
                return _FormViewModel;
            }
            set
            {
                if (_FormViewModel != value)
                {
                    // Detaches every handler attached by the previous assignment, so that the old
                    // model's events can no longer reach this control.
                    if (_FormViewModel != null)
                    {
                        _FormViewModel.ElementAdded -= 
                            new FormViewElementEventHandler(FormViewModel_ElementAdded);
                        _FormViewModel.ElementRangeAdded -= 
                            new FormViewElementRangeEventHandler(FormViewModel_ElementRangeAdded);
                        _FormViewModel.ElementRemoved -= 
                            new FormViewElementEventHandler(FormViewModel_ElementRemoved);
                        _FormViewModel.ElementRangeRemoved -= 
                            new FormViewElementRangeEventHandler(FormViewModel_ElementRangeRemoved);
                        _FormViewModel.BeforeElementsCleared -= 
                            new EventHandler(FormViewModel_BeforeElementsCleared);
                        _FormViewModel.SortOrderChanged -= 
                            new EventHandler(FormViewModel_SortOrderChanged);
                        _FormViewModel.ReadOnlyChanged -= 
                            new EventHandler(FormViewModel_ReadOnlyChanged);
                        _FormViewModel.CategoryAttributeChanged -= 
                            new EventHandler(FormViewModel_CategoryAttributeChanged);
                        _FormViewModel.DefaultCategoryChanged -= 
                            new EventHandler(FormViewModel_DefaultCategoryChanged);
                        _FormViewModel.ElementInfoUpdated -=
                            new FormViewElementRangeEventHandler(FormViewModel_ElementInfoApplied);

                        // WindowStateChanged was attached only for elements that had views, but it
                        // is detached here for every element of the old model.
                        foreach (IFormViewElement element in _FormViewModel.Elements)
                        {
                            UnregisterFromElement(element);
                            element.WindowStateChanged -= new WindowStateChangedEventHandler(Element_WindowStateChanged);
                        }
                    }

                    // The model is stored before the rebuild, because Elements and the other
                    // model-backed properties read it.
                    _FormViewModel = value;
                    _PreferredHeight = 0;

                    this.SuspendLayout();
                    // Clears the child controls, the view list, the view map, the category
                    // controls, MaximizedElement and both mouse-tracking references. Category
                    // expand states and category images are kept.
                    DisposeElementData();

                    if (_FormViewModel != null)
                    {
                        _FormViewModel.ElementAdded += 
                            new FormViewElementEventHandler(FormViewModel_ElementAdded);
                        _FormViewModel.ElementRangeAdded += 
                            new FormViewElementRangeEventHandler(FormViewModel_ElementRangeAdded);
                        _FormViewModel.ElementRemoved += 
                            new FormViewElementEventHandler(FormViewModel_ElementRemoved);
                        _FormViewModel.ElementRangeRemoved += 
                            new FormViewElementRangeEventHandler(FormViewModel_ElementRangeRemoved);
                        _FormViewModel.BeforeElementsCleared += 
                            new EventHandler(FormViewModel_BeforeElementsCleared);
                        _FormViewModel.SortOrderChanged += 
                            new EventHandler(FormViewModel_SortOrderChanged);
                        _FormViewModel.ReadOnlyChanged += 
                            new EventHandler(FormViewModel_ReadOnlyChanged);
                        _FormViewModel.CategoryAttributeChanged += 
                            new EventHandler(FormViewModel_CategoryAttributeChanged);
                        _FormViewModel.DefaultCategoryChanged += 
                            new EventHandler(FormViewModel_DefaultCategoryChanged);
                        _FormViewModel.ElementInfoUpdated +=
                            new FormViewElementRangeEventHandler(FormViewModel_ElementInfoApplied);

                        // Creates views only for visible elements. A visible element already in
                        // the Maximized state becomes MaximizedElement; if several qualify, the
                        // last one in model order wins.
                        foreach (IFormViewElement element in Elements)
                        {
                            AddFormViewElementView(element);
                            if (element.Visible && element.WindowState == FormWindowState.Maximized)
                            {
                                MaximizedElement = element;
                            }
                            // VisibleChanged and ValueChanged are attached for every element,
                            // including hidden ones, so that an element made visible later gets a
                            // view.
                            RegisterWithElement(element);
                        }
                        // Sorts the new views and creates the category headers before layout runs.
                        ReorderElementViews();
                    }
                    // ResumeLayout(false) avoids an immediate layout, because FullRefresh calls
                    // PerformLayout and then repaints.
                    this.ResumeLayout(false);

                    FullRefresh();
                }
            }
        }

        /// <summary>
        /// Handles the model's ElementInfoUpdated event. For each updated element that is in the
        /// Normal state and has a Normal editor, it copies that editor's current height into the
        /// matching view, so the view's size follows the editor. Views are matched by element Id
        /// rather than by reference.
        /// </summary>
        private void FormViewModel_ElementInfoApplied(
            object sender,
            FormViewElementRangeEventArgs e)
        {
            System.Windows.Forms.Control editor;

            // This is a nested linear search, so the cost grows with the number of updated
            // elements times the number of views.
            foreach (IFormViewElement element in e.Elements)
            {
                foreach (FormViewElementView elementView in _ElementViews)
                {
                    // The first view with an equal Id ends the inner loop, whether or not its
                    // height is updated.
                    if (element.Id.Equals(elementView.Element.Id))
                    {
                        editor = element.GetWindowStateEditor(FormWindowState.Normal);
                        // An element without a Normal editor, or one that is currently minimized
                        // or maximized, keeps the editor height already stored in its view.
                        if (editor == null || 
                            element.WindowState != FormWindowState.Normal)
                        {
                            break;
                        }
                        elementView.WindowStateNormalEditorHeight = editor.Height;
                        break;
                    }
                }
            }
            // A full layout is needed because a changed height moves every view below it.
            FullRefresh();
        }

        /// <summary>
        /// Returns null when no model is attached, so callers must check it before enumerating.
        /// </summary>
        internal FormViewModel.ElementCollection Elements
        {
            get
            {
                if (FormViewModel != null)
                    return FormViewModel.Elements;
                else
                    return null;
            }
        }

        /// <summary>
        /// Read-only here. Only DoLayout sets it, as the bottom of the last visible child plus the
        /// gap and the bottom padding.
        /// </summary>
        internal int PreferredHeight
        {
            get
            {
                return _PreferredHeight;
            }
        }

        /// <summary>
        /// The active element is stored on the model, not here. Without a model the getter returns
        /// null and the setter does nothing.
        /// </summary>
        internal IFormViewElement ActiveElement
        {
            get
            {
                if (FormViewModel != null)
                    return FormViewModel.ActiveElement;
                else
                    return null;
            }
            set
            {
                if (FormViewModel != null)
                    FormViewModel.ActiveElement = value;
            }
        }

        /// <summary>
        /// A plain field accessor. Setting it triggers no reorder; callers run ReorderElementViews
        /// or ReorderElementViewsWithSuspendedLayout themselves.
        /// </summary>
        internal IFormViewElement MaximizedElement
        {
            get
            {
                return _MaximizedElement;
            }
            set
            {
                _MaximizedElement = value;
            }
        }

        /// <summary>
        /// Forwards to the model, falling back to SortOrder.None when no model is attached. A
        /// change reaches this control through the model's SortOrderChanged event.
        /// </summary>
        internal SortOrder SortOrder
        {
            get
            {
                return (FormViewModel != null) ? FormViewModel.SortOrder : SortOrder.None;
            }
            set
            {
                if (FormViewModel != null) FormViewModel.SortOrder = value;
            }
        }

        /// <summary>
        /// Forwards to the model. With no model attached it reads false and ignores writes.
        /// </summary>
        internal bool ReadOnly
        {
            get
            {
                return (FormViewModel != null) ? FormViewModel.ReadOnly : false;
            }
            set
            {
                if (FormViewModel != null) FormViewModel.ReadOnly = value;
            }
        }

        internal string CategoryAttribute
        {
            get
            {
                return (FormViewModel != null) ? FormViewModel.CategoryAttribute : null;
            }
            set
            {
                if (FormViewModel != null) FormViewModel.CategoryAttribute = value;
            }
        }

        internal string DefaultCategory
        {
            get
            {
                return (FormViewModel != null) ? FormViewModel.DefaultCategory : null;
            }
            set
            {
                if (FormViewModel != null) FormViewModel.DefaultCategory = value;
            }
        }

        /// <summary>
        /// Turning category grouping off or on needs a full reorder, because ReorderElementViews
        /// creates and removes header controls based on this flag.
        /// </summary>
        internal bool CategoryControlVisible
        {
            get
            {
                return _CategoryControlVisible;
            }
            set
            {
                if (_CategoryControlVisible != value)
                {
                    _CategoryControlVisible = value;
                    // Reorders, lays out and repaints before the change event is raised, so
                    // listeners see the new arrangement.
                    ReorderElementViewsWithSuspendedLayout();
                    OnCategoryControlVisibleChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Affects only drawing, so a repaint is enough.
        /// </summary>
        internal bool ElementStatusIconVisible
        {
            get
            {
                return _ElementStatusIconVisible;
            }
            set
            {
                if (_ElementStatusIconVisible != value)
                {
                    _ElementStatusIconVisible = value;
                    // Refresh repaints synchronously. The element views are expected to read this
                    // flag while painting.
                    Refresh();
                    OnElementStatusIconVisibleChanged(EventArgs.Empty);
                }
            }
        }

        internal bool ElementModifiedStatusIconVisible
        {
            get
            {
                return _ElementModifiedStatusIconVisible;
            }
            set
            {
                if (_ElementModifiedStatusIconVisible != value)
                {
                    _ElementModifiedStatusIconVisible = value;
                    Refresh();
                    OnElementModifiedStatusIconVisibleChanged(EventArgs.Empty);
                }
            }
        }

        internal bool ElementCloseButtonVisible
        {
            get
            {
                return _ElementCloseButtonVisible;
            }
            set
            {
                if (_ElementCloseButtonVisible != value)
                {
                    _ElementCloseButtonVisible = value;
                    Refresh();
                    OnElementCloseButtonVisibleChanged(EventArgs.Empty);
                }
            }
        }

        internal bool ElementControlButtonAreaVisible
        {
            get
            {
                return _ElementControlButtonAreaVisible;
            }
            set
            {
                if (_ElementControlButtonAreaVisible != value)
                {
                    _ElementControlButtonAreaVisible = value;
                    Refresh();
                    OnElementControlButtonAreaVisibleChanged(EventArgs.Empty);
                }
            }
        }

        internal bool HideSelection
        {
            get
            {
                return _HideSelection;
            }
            set
            {
                if (_HideSelection != value)
                {
                    _HideSelection = value;
                    Refresh();
                    OnHideSelectionChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Derives all seven element colours from one base colour by its lightness. It then swaps
        /// fore and back colours for the active state, rebuilds the recoloured bitmaps and
        /// repaints. Colours set later through the individual properties or SetColors override the
        /// derived ones.
        /// </summary>
        internal Color BaseColor
        {
            get
            {
                return _BaseColor;
            }
            set
            {
                if (_BaseColor != value)
                {
                    _BaseColor = value;

                    // The colour is converted through a COLORREF into hue, lightness and
                    // saturation. Only the lightness is changed below; hue and saturation are
                    // kept.
                    short h, l, s;
                    ColorUtils.ColorRGBToHLS(ColorUtils.CreateCOLORREF(value.R, value.G, value.B), 
                        out h, out l, out s);

                    int inactiveForeColor, disabledForeColor, inactiveBackColor;
                    // For dark bases, the base becomes the inactive fore colour, and the disabled
                    // and back colours are lightened by one third and two thirds of the way to
                    // 0xFF. For l = 0x30 (48): fore l = 48, disabled l = 48 + 207/3 = 117, back l
                    // = 48 + 2*207/3 = 186.
                    if (l < 0x55)
                    {
                        inactiveForeColor = ColorUtils.ColorHLSToRGB(h, l, s);
                        disabledForeColor =
                            ColorUtils.ColorHLSToRGB(h, (short)(l + ((0xFF - l) / 3)), s);
                        inactiveBackColor =
                            ColorUtils.ColorHLSToRGB(h, (short)(l + ((2 * (0xFF - l)) / 3)), s);
                    }
                    else if (l >= 0x55 && l <= 0xAA)
                    {
                        // For mid-lightness bases, the base becomes the disabled colour, the fore
                        // colour is darkened by two thirds, and the back colour is lightened by
                        // two thirds of the remaining range. For l = 0x80 (128): fore l = 128 -
                        // 256/3 = 43, disabled l = 128, back l = 128 + 254/3 = 212.
                        inactiveForeColor = ColorUtils.ColorHLSToRGB(h, (short)(l - ((2 * l) / 3)), s);
                        disabledForeColor = ColorUtils.ColorHLSToRGB(h, l, s);
                        inactiveBackColor =
                            ColorUtils.ColorHLSToRGB(h, (short)(l + ((2 * (0xFF - l)) / 3)), s);
                    }
                    else
                    {
                        // For light bases, the base becomes the back colour and the others are
                        // darker. For l = 0xC0 (192): fore l = 192 - 384/3 = 64, disabled l = 192
                        // - 64 = 128, back l = 192.
                        inactiveForeColor = ColorUtils.ColorHLSToRGB(h, (short)(l - ((2 * l) / 3)), s);
                        disabledForeColor = ColorUtils.ColorHLSToRGB(h, (short)(l - (l / 3)), s);
                        inactiveBackColor = ColorUtils.ColorHLSToRGB(h, l, s);
                    }

                    // Each COLORREF is split back into its R, G and B parts. The resulting colours
                    // are fully opaque, so any alpha in the base colour is lost.
                    _ElementInactiveForeColor = Color.FromArgb(
                        ColorUtils.GetRValue(inactiveForeColor),
                        ColorUtils.GetGValue(inactiveForeColor),
                        ColorUtils.GetBValue(inactiveForeColor));
                    _ElementDisabledForeColor = Color.FromArgb(
                        ColorUtils.GetRValue(disabledForeColor),
                        ColorUtils.GetGValue(disabledForeColor),
                        ColorUtils.GetBValue(disabledForeColor));
                    _ElementInactiveBackColor = Color.FromArgb(
                        ColorUtils.GetRValue(inactiveBackColor),
                        ColorUtils.GetGValue(inactiveBackColor),
                        ColorUtils.GetBValue(inactiveBackColor));
                    // The active scheme is the inactive one inverted: the active element uses the
                    // dark fore colour as its background and the light back colour as its
                    // foreground. Text colours follow the matching fore colour.
                    _ElementActiveForeColor = _ElementInactiveBackColor;
                    _ElementActiveBackColor = _ElementInactiveForeColor;
                    _ElementActiveTextColor = _ElementActiveForeColor;
                    _ElementInactiveTextColor = _ElementInactiveForeColor;

                    // The bitmaps bake in the colours, so they must be rebuilt before the repaint
                    // or the old scheme would still show.
                    CreateColorReplacedImages();

                    Refresh();
                }
            }
        }

        /// <summary>
        /// Text colours are not baked into any bitmap, so a change only repaints, with no image
        /// rebuild.
        /// </summary>
        internal Color ElementActiveTextColor
        {
            get
            {
                return _ElementActiveTextColor;
            }
            set
            {
                if (_ElementActiveTextColor != value)
                {
                    _ElementActiveTextColor = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Fore, back and disabled colours are baked into the chrome bitmaps. Each setter therefore
        /// rebuilds all of them before repainting, which is costly to call repeatedly; SetColors
        /// sets them all with a single rebuild.
        /// </summary>
        internal Color ElementActiveForeColor
        {
            get
            {
                return _ElementActiveForeColor;
            }
            set
            {
                if (_ElementActiveForeColor != value)
                {
                    _ElementActiveForeColor = value;
                    CreateColorReplacedImages();
                    Refresh();
                }
            }
        }

        internal Color ElementDisabledForeColor
        {
            get
            {
                return _ElementDisabledForeColor;
            }
            set
            {
                if (_ElementDisabledForeColor != value)
                {
                    _ElementDisabledForeColor = value;
                    CreateColorReplacedImages();
                    Refresh();
                }
            }
        }

        internal Color ElementActiveBackColor
        {
            get
            {
                return _ElementActiveBackColor;
            }
            set
            {
                if (_ElementActiveBackColor != value)
                {
                    _ElementActiveBackColor = value;
                    CreateColorReplacedImages();
                    Refresh();
                }
            }
        }

        internal Color ElementInactiveTextColor
        {
            get
            {
                return _ElementInactiveTextColor;
            }
            set
            {
                if (_ElementInactiveTextColor != value)
                {
                    _ElementInactiveTextColor = value;
                    Refresh();
                }
            }
        }

        internal Color ElementInactiveForeColor
        {
            get
            {
                return _ElementInactiveForeColor;
            }
            set
            {
                if (_ElementInactiveForeColor != value)
                {
                    _ElementInactiveForeColor = value;
                    CreateColorReplacedImages();
                    Refresh();
                }
            }
        }

        internal Color ElementInactiveBackColor
        {
            get
            {
                return _ElementInactiveBackColor;
            }
            set
            {
                if (_ElementInactiveBackColor != value)
                {
                    _ElementInactiveBackColor = value;
                    CreateColorReplacedImages();
                    Refresh();
                }
            }
        }

        /// <summary>
        /// This is the live list. ReorderElementViews replaces it, so callers should read it afresh
        /// rather than keep a reference.
        /// </summary>
        internal List<FormViewElementView> ElementViews
        {
            get
            {
                return _ElementViews;
            }
        }

        /// <summary>
        /// The element-to-view map, keyed by element reference and holding visible elements only.
        /// </summary>
        internal IDictionary FormViewElementViewMap
        {
            get
            {
                return _FormViewElementViewMap;
            }
        }

        internal IDictionary CategoryControlMap
        {
            get
            {
                return _CategoryControlMap;
            }
        }

        internal IDictionary CategoryImagesMap
        {
            get
            {
                return _CategoryImagesMap;
            }
        }

        /// <summary>
        /// The getter looks up the view of the model's active element. The setter activates through
        /// the element's own Active property, while null clears the model's active element
        /// directly.
        /// </summary>
        internal FormViewElementView ActiveElementView
        {
            get
            {
                return (ActiveElement != null) ? GetElementView(ActiveElement) : null;
            }
            set
            {
                if (value != null)
                {
                    value.Element.Active = true;
                }
                else
                {
                    ActiveElement = null;
                }
            }
        }

        /// <summary>
        /// Returns the element of the first view whose Visible flag is set, in display order. Views
        /// hidden by a collapsed category or by a maximized element are skipped.
        /// </summary>
        internal IFormViewElement FirstVisibleElement
        {
            get
            {
                List<FormViewElementView> views = ElementViews;
                if (views == null)
                    return null;
                foreach (FormViewElementView view in views)
                {
                    if (view.Visible)
                        return view.Element;
                }
                return null;
            }
        }

        /// <summary>
        /// Makes a reversed copy of the list and scans it for the first visible view. The live list
        /// is left untouched.
        /// </summary>
        internal IFormViewElement LastVisibleElement
        {
            get
            {
                List<FormViewElementView> views = ElementViews;
                if (views == null)
                    return null;
                FormViewElementView[] reverseArray = views.ToArray();
                Array.Reverse(reverseArray);
                foreach (FormViewElementView view in reverseArray)
                {
                    if (view.Visible)
                        return view.Element;
                }
                return null;
            }
        }

        private FormViewElementView MouseMoveTargetedElementView
        {
            get
            {
                return _MouseMoveTargetedElementView;
            }
            set
            {
                _MouseMoveTargetedElementView = value;
            }
        }

        private FormViewElementView ResizingElementView
        {
            get
            {
                return _ResizingElementView;
            }
            set
            {
                _ResizingElementView = value;
            }
        }

        internal event EventHandler CategoryControlVisibleChanged;
        internal event EventHandler ElementStatusIconVisibleChanged;
        internal event EventHandler ElementModifiedStatusIconVisibleChanged;
        internal event EventHandler ElementCloseButtonVisibleChanged;
        internal event EventHandler ElementControlButtonAreaVisibleChanged;
        internal event EventHandler HideSelectionChanged;
        internal event FormViewElementCancelEventHandler ElementClosing;
        internal event FormViewElementEventHandler ElementClosed;
        internal event FormViewElementEventHandler ElementValueChanged;
        internal event FormViewCategoryEventHandler AfterCategoryExpand;
        internal event FormViewCategoryEventHandler AfterCategoryCollapse;

        /// <summary>
        /// Finds the visible element that follows startElement in display order, wrapping to the
        /// first visible element after the end. With views A, B, C all visible, start B returns C,
        /// and start C wraps round to A. A null start returns the first visible element.
        /// </summary>
        public IFormViewElement GetNextVisibleElement(IFormViewElement startElement)
        {
            List<FormViewElementView> views = ElementViews;
            if (views == null)
                return null;
            IFormViewElement firstVisibleElement = null;
            foreach (FormViewElementView view in views)
            {
                // Once the start view has been passed, startElement is set to null, so this branch
                // picks the next visible view after it.
                if (startElement == null)
                {
                    if (!view.Visible)
                        continue;
                    firstVisibleElement = view.Element;
                    break;
                }
                // The start view itself is never returned by the forward pass, because the match
                // is detected only after the null check for that view.
                if (startElement == view.Element)
                {
                    startElement = null;
                }
            }
            // No visible view followed the start view, or the start view was not in the list. The
            // search wraps to the first visible view.
            if (firstVisibleElement == null)
            {
                foreach (FormViewElementView view in views)
                {
                    if (view.Visible)
                    {
                        firstVisibleElement = view.Element;
                        break;
                    }
                }
            }
            // The comparison uses startElement as it stands after the loop, which is null if the
            // start view was found. The result is null when no visible view exists.
            return (firstVisibleElement != startElement) ? firstVisibleElement : null;
        }

        /// <summary>
        /// Finds the visible element before startElement in display order, wrapping to the last
        /// visible one. With views A, B, C all visible, start B returns A, and start A wraps to C.
        /// If startElement is the only visible element, the result is null.
        /// </summary>
        public IFormViewElement GetPreviousVisibleElement(IFormViewElement startElement)
        {
            List<FormViewElementView> views = ElementViews;
            if (views == null)
                return null;
            IFormViewElement visibleElement = null;
            // Tracks the most recent visible element seen before reaching the start. If the start
            // is never found, this ends as the last visible element.
            foreach (FormViewElementView view in views)
            {
                if (view.Visible)
                {
                    IFormViewElement element = view.Element;
                    if (startElement == element)
                        break;
                    visibleElement = element;
                }
            }
            // The start was the first visible view, so there was nothing before it. The search
            // wraps to the last visible view.
            if (visibleElement == null)
            {
                for (int i = views.Count - 1; i >= 0; i--)
                {
                    FormViewElementView view = views[i];
                    if (view.Visible)
                    {
                        visibleElement = view.Element;
                        break;
                    }
                }
            }
            // Prevents returning the start element itself when it is the only visible element.
            return (visibleElement != startElement) ? visibleElement : null;
        }

        /// <summary>
        /// Moves activation to the next visible element, restoring a maximized active element
        /// first. Activation goes through the element's Active property.
        /// </summary>
        public void ActivateNextElement()
        {
            IFormViewElement element = ActiveElement;
            if (element != null)
            {
                FormViewElementView view = GetElementView(element);
                if (view != null)
                {
                    // While MaximizedElement is set, ReorderElementViews hides every other view,
                    // so the visible-element search would find nothing to move to. The maximized
                    // state is therefore undone first.
                    if (element.WindowState == FormWindowState.Maximized)
                    {
                        view.RestoreWindowState();
                    }
                }
            }
            // With no active element, the search starts from null and activates the first visible
            // element.
            IFormViewElement next = GetNextVisibleElement(element);
            if (next != null)
            {
                next.Active = true;
            }
        }

        /// <summary>
        /// Mirror of ActivateNextElement, moving backwards and wrapping to the last visible
        /// element.
        /// </summary>
        public void ActivatePreviousElement()
        {
            IFormViewElement element = ActiveElement;
            if (element != null)
            {
                FormViewElementView view = GetElementView(element);
                if (view != null)
                {
                    if (element.WindowState == FormWindowState.Maximized)
                    {
                        view.RestoreWindowState();
                    }
                }
            }
            IFormViewElement previous = GetPreviousVisibleElement(element);
            if (previous != null)
            {
                previous.Active = true;
            }
        }

        /// <summary>
        /// Opens a modal checklist of the model's elements and applies the checked set. Showing
        /// simply sets Visible; hiding goes through CloseElement, so ElementClosing handlers can
        /// refuse. Cancelling the dialog changes nothing.
        /// </summary>
        public void ShowOrHideElements()
        {
            if (FormViewModel == null)
                return;

            // The dialog is owned by the top-level form, so it stays in front of it.
            ShowHideElementsDialog showHideElementsDialog = new ShowHideElementsDialog(this.FormViewModel);
            DialogResult result = showHideElementsDialog.ShowDialog(this.TopLevelControl);

            if (result == DialogResult.Cancel)
            {
                return;
            }

            // Each visibility change triggers Element_VisibleChanged, which adds or removes a view
            // and reorders. Layout is suspended so that these changes collapse into the single
            // FullRefresh in finally.
            this.SuspendLayout();
            try
            {
                CheckedListBox.CheckedItemCollection checkedItems = showHideElementsDialog.CheckedItems;
                bool show;
                foreach (IFormViewElement element in FormViewModel.Elements)
                {
                    // Elements are matched by reference against the dialog's checked items.
                    show = checkedItems.Contains(element);
                    if (show != element.Visible)
                    {
                        if (show)
                        {
                            element.Visible = true;
                        }
                        else
                        {
                            // A vetoed close leaves the element visible even though it was
                            // unchecked. CloseElement may show a message box for it.
                            CloseElement(element);
                        }
                    }
                }
            }
            finally
            {
                // Runs even if a handler throws, so layout is never left suspended.
                this.ResumeLayout(false);
                FullRefresh();
            }
        }

        /// <summary>
        /// Raises ElementClosing and, unless it is cancelled, hides the element, clears activation
        /// if the element was active, and raises ElementClosed. It returns whether the element was
        /// hidden. A cancelled close can show the handler's reason in a message box.
        /// </summary>
        public bool CloseElement(IFormViewElement element)
        {
            FormViewElementCancelEventArgs e = new FormViewElementCancelEventArgs(element);
            // Handlers set Cancel on the shared args. They can also set ShowCancelMessageBox and
            // CancelReasonMessage to control the message box below.
            OnElementClosing(e);
            bool closed = !e.Cancel;
            if (closed)
            {
                // Hiding raises the element's VisibleChanged, which removes its view and reorders
                // through Element_VisibleChanged.
                element.Visible = false;
                // The active element is cleared after hiding, so the model does not keep pointing
                // at an element that is no longer shown.
                if (element == ActiveElement)
                {
                    ActiveElement = null;
                }
                // ElementClosed is raised only after the view is gone and activation is cleared.
                OnElementClosed(new FormViewElementEventArgs(element));
            }
            else
            {
                if (e.ShowCancelMessageBox)
                {
                    MessageBox.Show(
                        e.CancelReasonMessage, 
                        "Hide Failed",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                }
            }
            return closed;
        }

        /// <summary>
        /// Expands the header of the element's category, so that its view can be shown. Elements
        /// whose category is null are left alone.
        /// </summary>
        public void ExpandElementCategory(IFormViewElement element)
        {
            string category = this.FormViewModel.GetElementCategory(element);
            if (category != null)
            {
                ExpandCategory(category);
            }
        }

        /// <summary>
        /// Setting Expanded raises the header's AfterExpand, which records the state and reorders
        /// through CategoryControl_AfterExpand. Unknown or null names do nothing.
        /// </summary>
        public void ExpandCategory(string categoryName)
        {
            if (categoryName == null)
            {
                return;
            }

            FormViewCategoryControl categoryControl = 
                CategoryControlMap[categoryName] as FormViewCategoryControl;
            if (categoryControl != null)
            {
                categoryControl.Expanded = true;
            }
        }

        /// <summary>
        /// Expands every visible category header and then restores every visible minimized element
        /// that supports the Normal state. Headers go first so that the elements inside them become
        /// visible.
        /// </summary>
        public void ExpandAllElements()
        {
            this.SuspendLayout();

            // Captured so that the active element can be put back afterwards, whatever the
            // expansion did to activation.
            IFormViewElement previousActiveElement = FormViewModel.ActiveElement;

            try
            {
                // Categories First
                foreach (Control control in this.Controls)
                {
                    // Only headers that are currently visible are expanded. While an element is
                    // maximized all headers are hidden, so none change.
                    if (control.Visible && (control is FormViewCategoryControl))
                    {
                        ((FormViewCategoryControl)control).Expanded = true;
                    }
                }

                // Vertical Elements
                foreach (IFormViewElement element in FormViewModel.Elements)
                {
                    // Minimized elements that do not support Normal are skipped, and elements that
                    // are already Normal or Maximized are left as they are.
                    if (element.Visible && element.WindowState == FormWindowState.Minimized && 
                        element.WindowStateSupported(FormWindowState.Normal))
                    {
                        element.WindowState = FormWindowState.Normal;
                    }
                }
            }
            finally
            {
                // Done in finally, so activation is restored and layout resumed even if an element
                // throws.
                FormViewModel.ActiveElement = previousActiveElement;

                this.ResumeLayout();
                FullRefresh();
            }
        }

        /// <summary>
        /// Minimizes every visible element that supports minimizing, and then collapses the visible
        /// category headers. This is the reverse order of ExpandAllElements.
        /// </summary>
        public void CollapseAllElements()
        {
            this.SuspendLayout();

            IFormViewElement previousActiveElement = FormViewModel.ActiveElement;

            try
            {
                // Vertical Elements
                foreach (IFormViewElement element in FormViewModel.Elements)
                {
                    // Maximized elements are minimized too. Their WindowStateChanged clears
                    // MaximizedElement and reorders, which brings the headers back before they are
                    // collapsed below.
                    if (element.Visible && element.WindowState != FormWindowState.Minimized &&
                        element.WindowStateSupported(FormWindowState.Minimized))
                    {
                        element.WindowState = FormWindowState.Minimized;
                    }
                }

                // Categories
                foreach (Control control in this.Controls)
                {
                    if (control.Visible && (control is FormViewCategoryControl))
                    {
                        ((FormViewCategoryControl)control).Expanded = false;
                    }
                }
            }
            finally
            {
                // Restores the active element captured before the loops, even though collapsing a
                // category deactivates its active element in CategoryControl_AfterCollapse.
                FormViewModel.ActiveElement = previousActiveElement;

                this.ResumeLayout();
                FullRefresh();
            }
        }

        /// <summary>
        /// When focus enters the control, it moves into the active element's current editor, unless
        /// focus is already inside that editor. It then repaints so that the focused chrome shows.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            if (ActiveElement != null)
            {
                if (!ActiveElement.CurrentEditor.ContainsFocus)
                {
                    ActiveElement.CurrentEditor.Focus();
                }
            }

            // The flag is set after base.OnEnter, so that OnClick and painting see the focused
            // state for the rest of this focus period.
            HasFocus = true;
            Refresh();
        }

        /// <summary>
        /// Clears the focus flag and repaints so that the active element switches to its unfocused
        /// chrome.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);

            HasFocus = false;
            Refresh();
        }

        /// <summary>
        /// Routes a mouse down to the first visible view that accepts it. A press in that view's
        /// name splitter starts a name-width drag; otherwise the view handles the press itself.
        /// Unhandled presses may start a height-resize drag and are passed to the base control.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Reset on every press, so that only the press just before a click affects that click.
            _MouseDownActivatedElement = false;

            bool handled = false;

            foreach (FormViewElementView elementView in ElementViews)
            {
                if (elementView.Visible && elementView.AcceptMouseEvent(e))
                {
                    // Checked before the view's own handling, so a press on the splitter never
                    // reaches the view.
                    if (elementView.AcceptNameResizeMouseEvent(e))
                    {
                        _ResizingElementViewNameWidth = true;
                        handled = true;
                    }
                    else
                    {
                        // Only the first accepting view is asked, even if it declines the press.
                        handled = elementView.HandleMouseDown(e);
                    }
                    break;
                }
            }

            if (!handled)
            {
                // A null result means the press was not in any resize band, which also clears any
                // earlier resize target.
                this.ResizingElementView = GetResizableElementView(e.Y);
                base.OnMouseDown(e);
            }
            else
            {
                // Tells the following OnClick that an element consumed this press, so the click
                // does not deactivate anything.
                _MouseDownActivatedElement = true;
            }
        }

        /// <summary>
        /// Ends both drag modes. If a name-width drag was in progress, the release is swallowed;
        /// otherwise it goes to the first visible accepting view, or to the base control if that
        /// view does not handle it.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Read before clearing, because the flag decides whether the release is delivered at
            // all.
            bool wasResizingElementViewNameWidth = _ResizingElementViewNameWidth;
            ResizingElementView = null;
            _ResizingElementViewNameWidth = false;

            if (wasResizingElementViewNameWidth)
                return;

            bool handled = false;

            // Only the first accepting visible view gets the release, just as in OnMouseDown.
            foreach (FormViewElementView elementView in ElementViews)
            {
                if (elementView.Visible && elementView.AcceptMouseEvent(e))
                {
                    handled = elementView.HandleMouseUp(e);
                    break;
                }
            }

            if (!handled)
            {
                base.OnMouseUp(e);
            }
        }

        /// <summary>
        /// Does several jobs on each move: enter and leave tracking for views, tooltip updates, the
        /// cursor shape, and the name-width and height drags. The view under the pointer gets
        /// HandleMouseMove, and only moves over no view reach the base control.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            bool handled = false;
            bool acceptMouseEvent = false;

            // The first visible accepting view becomes the tracked target. When the target
            // changes, the old one gets HandleMouseLeave before the new one gets HandleMouseEnter.
            foreach (FormViewElementView elementView in ElementViews)
            {
                if (elementView.Visible && elementView.AcceptMouseEvent(e))
                {
                    if (MouseMoveTargetedElementView != null)
                    {
                        if (MouseMoveTargetedElementView != elementView)
                        {
                            MouseMoveTargetedElementView.HandleMouseLeave(e);
                            MouseMoveTargetedElementView = elementView;
                            MouseMoveTargetedElementView.HandleMouseEnter(e);
                        }
                    }
                    else
                    {
                        MouseMoveTargetedElementView = elementView;
                        MouseMoveTargetedElementView.HandleMouseEnter(e);
                    }

                    // Repeats the assignment made in each branch above, so the tracked view is
                    // this one whatever branch ran.
                    MouseMoveTargetedElementView = elementView;

                    // Done Ahead of HandleMouseMove to prevent recursions
                    acceptMouseEvent = true;

                    // Shows the vertical-split cursor over the name splitter. Elsewhere the cursor
                    // is reset only if this code set it, so other cursors are left alone.
                    if (elementView.AcceptNameResizeMouseEvent(e))
                    {
                        this.Cursor = Cursors.VSplit;
                    }
                    else
                    {
                        if (this.Cursor == Cursors.VSplit)
                        {
                            this.Cursor = Cursors.Default;
                        }
                    }

                    elementView.HandleMouseMove(e);
                    handled = true;
                    break;
                }
            }

            // The pointer is over no view, so the previous target gets its leave call and tracking
            // stops.
            if (!acceptMouseEvent && MouseMoveTargetedElementView != null)
            {
                MouseMoveTargetedElementView.HandleMouseLeave(e);
                MouseMoveTargetedElementView = null;
            }

            // The tooltip text is replaced only when it differs. Setting the same text again on
            // every move would restart the tooltip delay.
            if (MouseMoveTargetedElementView != null)
            {
                // Set Tool Tip
                ToolTipData tooltipData = MouseMoveTargetedElementView.GetToolTipData(e);
                if (tooltipData != null)
                {
                    // Reads the text currently set on this control, because one tooltip serves the
                    // whole panel.
                    string toolTipText = _ToolTip.GetToolTip((Control)this);
                    if (toolTipText == null || !toolTipText.Equals(tooltipData.Text))
                    {
                        SetToolTip(tooltipData);
                    }
                }
            }
            else
            {
                // Clears the tooltip when the pointer is not over any view.
                SetToolTip(null);
            }

            // Name-width drag with the left button held. The width is measured from the element
            // column's left edge and limited to 50..(Width - 100). With Padding.Left 8, categories
            // shown and e.X 200: 200 - (8 + 14) = 178. For a 600-wide control, min(500, 178) =
            // 178.
            if (_ResizingElementViewNameWidth && e.Button == MouseButtons.Left)
            {
                this.Cursor = Cursors.VSplit;

                // The category indent applies whenever any header control exists. DoLayout uses
                // the same rule to place the element column.
                int leftIndent = this.Padding.Left + ((this.CategoryControlMap.Count > 0) ? _CategorizedElementIndent : 0);
                // The upper limit is applied after the lower one, so on a control narrower than
                // 150 the result can fall below 50.
                this.ElementWindowStateMinimizedNameAreaWidth = Math.Max(50, e.X - leftIndent);
                this.ElementWindowStateMinimizedNameAreaWidth = Math.Min(
                    this.Width - 100, 
                    this.ElementWindowStateMinimizedNameAreaWidth);
                FullRefresh();
            }

            // Height drag with the left button held. The view's new bottom follows the pointer,
            // with the height never below 50. With Bottom 300, Height 120 and e.Y 330: yDiff 30,
            // new height 150, and the stored editor height also grows by 30.
            if (ResizingElementView != null && e.Button == MouseButtons.Left)
            {
                this.Cursor = Cursors.HSplit;
                // Measured from the current bottom, so each move adds only the change since the
                // last resize.
                int yDiff = e.Y - ResizingElementView.Bottom;
                FormViewElementView resizingView = ResizingElementView;
                int newHeight = Math.Max(_MinimumHeightOfNormalElementView, resizingView.Height + yDiff);
                Rectangle oldBounds = resizingView.Bounds;
                int heightDiff = newHeight - oldBounds.Height;
                // The view's editor height is changed by the same amount as its bounds, so the
                // next layout keeps the new size.
                resizingView.WindowStateNormalEditorHeight += heightDiff;
                resizingView.Bounds =
                    new Rectangle(oldBounds.X, oldBounds.Y, oldBounds.Width, newHeight);
                Refresh();
            }
            else
            {
                // With no drag in progress, the horizontal-split cursor shows whenever the pointer
                // is in a resize band. Otherwise the cursor is reset only if it is the split
                // cursor.
                FormViewElementView resizableView = GetResizableElementView(e.Y);
                if (resizableView != null)
                {
                    this.Cursor = Cursors.HSplit;
                }
                else
                {
                    if (this.Cursor == Cursors.HSplit)
                    {
                        this.Cursor = Cursors.Default;
                    }
                }
            }

            // Moves over a view are treated as handled, so the base MouseMove event fires only
            // over empty areas.
            if (!handled)
            {
                base.OnMouseMove(e);
            }
        }

        /// <summary>
        /// OnClick receives no coordinates, so a MouseEventArgs is built from the current cursor
        /// position and buttons. A click while already focused goes to the first accepting view,
        /// and an unhandled click on empty space deactivates the element. A focusing click takes
        /// focus first and then always passes the click to the view.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            Point mousePosition = Control.MousePosition;
            mousePosition = this.PointToClient(mousePosition);
			MouseEventArgs mouseArgs 
                = new MouseEventArgs(Control.MouseButtons, 1, mousePosition.X, mousePosition.Y, 0);

			// HasFocus is set in OnEnter, so a click that has just given this control focus is
			// already seen as focused here.
			if (this.HasFocus)
			{
                bool handled = false;

                foreach (FormViewElementView elementView in ElementViews)
                {
                    if (elementView.Visible && elementView.AcceptMouseEvent(mouseArgs))
                    {
                        handled = elementView.HandleClick(mouseArgs);
                        break;
                    }
                }

				// Empty-space clicks are ignored when the preceding mouse down was consumed by an
				// element view. The base Click event is also not raised in that case.
				if (!handled)
				{
					// Clicking into not element
					if (!this._MouseDownActivatedElement)
					{
						// Deactivation is skipped only when a height resize of the active view is
						// being tracked, so releasing a drag on the active view's bottom band
						// keeps it active.
						if ((this.ResizingElementView == null) 
                            || (this.ResizingElementView != null 
                                && this.ResizingElementView != this.ActiveElementView))
						{
							DeactivateElement();
						}
						base.OnClick(e);
					}
				}
			}
			else
			{
				// Focus is taken first, so OnEnter moves focus into the active editor before the
				// click reaches a view. The view's result is ignored, and the base Click always
				// fires.
				this.Focus();

                foreach (FormViewElementView elementView in ElementViews)
                {
                    if (elementView.Visible && elementView.AcceptMouseEvent(mouseArgs))
                    {
                        elementView.HandleClick(mouseArgs);
                        break;
                    }
                }

				base.OnClick(e);
			}
		}

		/// <summary>
		/// Like OnClick, this rebuilds mouse arguments from the cursor position. An unhandled
		/// double-click deactivates the active element and raises the base DoubleClick event; a
		/// handled one raises nothing here.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
            Point mousePosition = Control.MousePosition;
            mousePosition = this.PointToClient(mousePosition);
			MouseEventArgs mouseArgs 
                = new MouseEventArgs(Control.MouseButtons, 1, mousePosition.X, mousePosition.Y, 0);

            bool handled = false;

            foreach (FormViewElementView elementView in ElementViews)
            {
                if (elementView.Visible && elementView.AcceptMouseEvent(mouseArgs))
                {
                    handled = elementView.HandleDoubleClick(mouseArgs);
                    break;
                }
            }

            // Double-clicking empty space always deactivates, whatever the focus state.
            if (!handled)
            {
                // Double clicking into not element
                DeactivateElement();
                base.OnDoubleClick(e);
            }
		}

        /// <summary>
        /// When the pointer leaves the panel, the tracked view gets a leave call, built from the
        /// current cursor position, before tracking is cleared.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            if (MouseMoveTargetedElementView != null)
            {
                Point mousePosition = Control.MousePosition;
                mousePosition = this.PointToClient(mousePosition);
                MouseEventArgs mouseArgs =
                    new MouseEventArgs(Control.MouseButtons, 1, mousePosition.X, mousePosition.Y, 0);

                MouseMoveTargetedElementView.HandleMouseLeave(mouseArgs);
                MouseMoveTargetedElementView = null;
            }
            // Resets any split cursor left over from hovering a splitter or a resize band.
            this.Cursor = Cursors.Default;
            base.OnMouseLeave(e);
        }

		/// <summary>
		/// Layout is suspended while DoLayout changes child bounds, so those changes do not start
		/// nested layout passes. ResumeLayout(false) then avoids a second pass before the base
		/// handler runs.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
            SuspendLayout();
			DoLayout();
            ResumeLayout(false);
			base.OnLayout(levent);
		}

        /// <summary>
        /// Paints only the views whose bounds meet the clip rectangle. The element views draw their
        /// own chrome through Paint; the editors and category headers are child controls and paint
        /// themselves.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (FormViewModel == null)
                return;
            // The loop stops at the first visible view past the painted ones that misses the clip.
            // This is correct only because DoLayout stacks ElementViews top to bottom in list
            // order.
            Rectangle clipRectangle = e.ClipRectangle;
            bool foundVisible = false;
            // Loop through the element views to see if anything within the clip
            // rectangle needs to be repainted.
            for (int i = 0; i < ElementViews.Count; i++)
            {
                FormViewElementView elementView = ElementViews[i];
                if (elementView.Visible)
                {
                    Rectangle elementViewBounds = elementView.Bounds;
                    if (clipRectangle.IntersectsWith(elementViewBounds))
                    {
                        elementView.Paint(e);
                        foundVisible = true;
                    }
                    else if (foundVisible)
                    {
                        // As long as we've found visible elements
                        // and this control didn't intersect, we
                        // can just exit right away.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the element navigation shortcuts before child editors see them. Only key-down
        /// messages are checked: WM_KEYFIRST shares its value with WM_KEYDOWN, and Alt combinations
        /// arrive as WM_SYSKEYDOWN. Every other key goes to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (((WM)msg.Msg) == WM.WM_KEYFIRST || ((WM)msg.Msg) == WM.WM_SYSKEYDOWN)
            {
                if (keyData == NextElementKeys)
                {
                    ActivateNextElement();
                    return true;
                }
                else if (keyData == PreviousElementKeys)
                {
                    ActivatePreviousElement();
                    return true;
                }
                else if (keyData == ToggleMaximizeKeys)
                {
                    // ToggleBetweenMinimizedAndMaximized is defined on the view. The shortcut
                    // returns true whether or not a view is active, so it never reaches the
                    // editors.
                    if (ActiveElementView != null)
                    {
                        ActiveElementView.ToggleBetweenMinimizedAndMaximized();
                    }
                    return true;
                }
            }
            return base.ProcessCmdKey (ref msg, keyData);
        }

        /// <summary>
        /// Releases the tooltip container and the recoloured bitmaps, empties the category image
        /// map, and detaches from the model by setting FormViewModel to null. That assignment also
        /// clears the children and the views. Nothing runs if the control is already disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    // Disposing the container also disposes the tooltip created in the
                    // constructor.
                    if (_Components != null)
                    {
                        _Components.Dispose();
                        _Components = null;
                    }
                    // The map is only emptied, not disposed; the images belong to whoever supplied
                    // them.
                    CategoryImagesMap.Clear();
                    DisposeColorReplacedImages();
                    // This goes through the property setter, which detaches all model and element
                    // handlers so the model stops calling into a disposed control.
                    FormViewModel = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A layout pass followed by a synchronous repaint. It is used after any change that can
        /// move or resize views.
        /// </summary>
        internal void FullRefresh()
        {
            PerformLayout();
            Refresh();
        }

        /// <summary>
        /// Stores the image by category name. Only headers created afterwards in
        /// ReorderElementViews pick it up; existing headers keep their current image.
        /// </summary>
        internal void SetCategoryImage(string categoryName, Image image)
        {
            CategoryImagesMap[categoryName] = image;
        }

        internal Image GetCategoryImage(string categoryName)
        {
            return (Image)CategoryImagesMap[categoryName];
        }

        /// <summary>
        /// Records the state under the category name. The header control itself is not changed
        /// here.
        /// </summary>
        internal void SetCategoryExpanded(string categoryName, bool expanded)
        {
            _CategoryExpandedMap[categoryName] = expanded;
        }

        /// <summary>
        /// Categories never recorded default to expanded, so a new category first appears open.
        /// </summary>
        internal bool GetCategoryExpanded(string categoryName)
        {
            return(_CategoryExpandedMap.Contains(categoryName)) 
                ? (bool)_CategoryExpandedMap[categoryName]
                : true;
        }

        /// <summary>
        /// Sets all seven element colours at once, with no derivation from BaseColor. The bitmaps
        /// are rebuilt and the control repainted only once, instead of once per property.
        /// </summary>
        internal void SetColors(
            Color elementInactiveTextColor,
            Color elementInactiveForeColor,
            Color elementInactiveBackColor,
            Color elementActiveTextColor,
            Color elementActiveForeColor,
            Color elementActiveBackColor,
            Color elementDisabledForeColor)
        {
            _ElementInactiveTextColor = elementInactiveTextColor;
            _ElementInactiveForeColor = elementInactiveForeColor;
            _ElementInactiveBackColor = elementInactiveBackColor;

            _ElementActiveTextColor = elementActiveTextColor;
            _ElementActiveForeColor = elementActiveForeColor;
            _ElementActiveBackColor = elementActiveBackColor;

            _ElementDisabledForeColor = elementDisabledForeColor;

            CreateColorReplacedImages();
            Refresh();
        }

        /// <summary>
        /// These raise helpers read the delegate into no local copy. Each handler receives this
        /// control as sender.
        /// </summary>
        private void OnCategoryControlVisibleChanged(EventArgs e)
        {
            if (CategoryControlVisibleChanged != null)
                CategoryControlVisibleChanged(this, e);
        }

        private void OnElementStatusIconVisibleChanged(EventArgs e)
        {
            if (ElementStatusIconVisibleChanged != null)
                ElementStatusIconVisibleChanged(this, e);
        }

        private void OnElementModifiedStatusIconVisibleChanged(EventArgs e)
        {
            if (ElementModifiedStatusIconVisibleChanged != null)
                ElementModifiedStatusIconVisibleChanged(this, e);
        }

        private void OnElementCloseButtonVisibleChanged(EventArgs e)
        {
            if (ElementCloseButtonVisibleChanged != null)
                ElementCloseButtonVisibleChanged(this, e);
        }

        private void OnElementControlButtonAreaVisibleChanged(EventArgs e)
        {
            if (ElementControlButtonAreaVisibleChanged != null)
                ElementControlButtonAreaVisibleChanged(this, e);
        }

        private void OnHideSelectionChanged(EventArgs e)
        {
            if (HideSelectionChanged != null)
                HideSelectionChanged(this, e);
        }

        /// <summary>
        /// Handlers may set Cancel, and with it the message-box settings, on the args. CloseElement
        /// reads them afterwards.
        /// </summary>
        private void OnElementClosing(FormViewElementCancelEventArgs e)
        {//  raise the ElementClosing event
            if (ElementClosing != null)
                ElementClosing(this, e);
        }

        private void OnElementClosed(FormViewElementEventArgs e)
        {//  raise the ElementClosed event
            if (ElementClosed != null)
                ElementClosed(this, e);
        }

        /// <summary>
        /// Forwards an element's ValueChanged as this control's ElementValueChanged, with the
        /// element in the args.
        /// </summary>
        private void OnElementValueChanged(FormViewElementEventArgs e)
        {
            if (ElementValueChanged != null)
                ElementValueChanged(this, e);
        }

        private void OnAfterCategoryExpand(FormViewCategoryEventArgs e)
        {
            if (AfterCategoryExpand != null)
                AfterCategoryExpand(this, e);
        }

        private void OnAfterCategoryCollapse(FormViewCategoryEventArgs e)
        {
            if (AfterCategoryCollapse != null)
                AfterCategoryCollapse(this, e);
        }

        /// <summary>
        /// Applies a tooltip description to the single panel-wide tooltip. Null clears the text and
        /// restores the default 1000 ms delay with no title or icon.
        /// </summary>
        private void SetToolTip(ToolTipData toolTipData)
        {
            string text = null;
            string title = null;
            ToolTipIcon icon = ToolTipIcon.None;
            bool isBalloon = false;
            int delay = 1000;

            if (toolTipData != null)
            {
                text = toolTipData.Text;
                title = toolTipData.Title;
                icon = toolTipData.Icon;
                isBalloon = toolTipData.IsBalloon;
                delay = toolTipData.Delay;
            }

            // The tooltip is switched off while its properties change. IsBalloon is false while
            // SetToolTip runs and is applied just before the tooltip is switched back on.
            _ToolTip.Active = false;
            _ToolTip.IsBalloon = false;
            _ToolTip.ToolTipTitle = title;
            _ToolTip.ToolTipIcon = icon;
            _ToolTip.InitialDelay = delay;
            _ToolTip.ReshowDelay = delay;
            _ToolTip.SetToolTip(this, text);
            _ToolTip.IsBalloon = isBalloon;
            _ToolTip.Active = true;
        }

        /// <summary>
        /// Disposes the previous bitmaps and builds the full per-instance set from the shared
        /// source images and the current colours. It must run before painting whenever a fore, back
        /// or disabled colour changes.
        /// </summary>
        private void CreateColorReplacedImages()
        {
            DisposeColorReplacedImages();

            // Background Images
            ElementMinimizedInactiveLeftImage =
                CreateInactiveColorReplacedBitmap(OriginalElementMinimizedInactiveLeftImage);
            ElementMinimizedInactiveRightImage =
                CreateInactiveColorReplacedBitmap(OriginalElementMinimizedInactiveRightImage);
            // The focused active backgrounds pass ElementActiveBackColor as both replacement
            // colours.
            ElementMinimizedActiveFocusedLeftImage =
                CreateSingleColorReplacedBitmap(OriginalElementMinimizedActiveLeftImage, ElementActiveBackColor);
            ElementMinimizedActiveFocusedRightImage =
                CreateSingleColorReplacedBitmap(OriginalElementMinimizedActiveRightImage, ElementActiveBackColor);
            // The unfocused active backgrounds start from the active source images but use the
            // inactive colours.
            ElementMinimizedActiveUnfocusedLeftImage =
                CreateInactiveColorReplacedBitmap(OriginalElementMinimizedActiveLeftImage);
            ElementMinimizedActiveUnfocusedRightImage =
                CreateInactiveColorReplacedBitmap(OriginalElementMinimizedActiveRightImage);

            ElementNormalInactiveLeftTitleImage =
                CreateInactiveColorReplacedBitmap(OriginalElementNormalInactiveLeftImage);
            ElementNormalInactiveRightTitleImage =
                CreateInactiveColorReplacedBitmap(OriginalElementNormalInactiveRightImage);
            ElementNormalActiveFocusedLeftTitleImage =
                CreateSingleColorReplacedBitmap(OriginalElementNormalActiveLeftImage, ElementActiveBackColor);
            ElementNormalActiveFocusedRightTitleImage =
                CreateSingleColorReplacedBitmap(OriginalElementNormalActiveRightImage, ElementActiveBackColor);
            ElementNormalActiveUnfocusedLeftTitleImage =
                CreateInactiveColorReplacedBitmap(OriginalElementNormalActiveLeftImage);
            ElementNormalActiveUnfocusedRightTitleImage =
                CreateInactiveColorReplacedBitmap(OriginalElementNormalActiveRightImage);

            // Each bottom image is a copy of its title image flipped upside down; Rotate180FlipX
            // gives a vertical flip. The copies have their own lifetime and are disposed
            // separately.
            ElementNormalInactiveLeftBottomImage = new Bitmap(ElementNormalInactiveLeftTitleImage);
            ElementNormalInactiveLeftBottomImage.RotateFlip(RotateFlipType.Rotate180FlipX);
            ElementNormalInactiveRightBottomImage = new Bitmap(ElementNormalInactiveRightTitleImage);
            ElementNormalInactiveRightBottomImage.RotateFlip(RotateFlipType.Rotate180FlipX);
            ElementNormalActiveFocusedLeftBottomImage = new Bitmap(ElementNormalActiveFocusedLeftTitleImage);
            ElementNormalActiveFocusedLeftBottomImage.RotateFlip(RotateFlipType.Rotate180FlipX);
            ElementNormalActiveFocusedRightBottomImage = new Bitmap(ElementNormalActiveFocusedRightTitleImage);
            ElementNormalActiveFocusedRightBottomImage.RotateFlip(RotateFlipType.Rotate180FlipX);
            ElementNormalActiveUnfocusedLeftBottomImage = new Bitmap(ElementNormalActiveUnfocusedLeftTitleImage);
            ElementNormalActiveUnfocusedLeftBottomImage.RotateFlip(RotateFlipType.Rotate180FlipX);
            ElementNormalActiveUnfocusedRightBottomImage = new Bitmap(ElementNormalActiveUnfocusedRightTitleImage);
            ElementNormalActiveUnfocusedRightBottomImage.RotateFlip(RotateFlipType.Rotate180FlipX);

            // Disabled buttons pass black and white along with the disabled fore colour and the
            // inactive back colour to a four-colour overload of CreateColorReplacedBitmap.
            ButtonMinimizeDisabledImage = ImageUtils.CreateColorReplacedBitmap(OriginalButtonMinimizeInactiveImage,
                Color.Black, Color.White, ElementDisabledForeColor, ElementInactiveBackColor);
            // The first state in each button name is the button image used, and the second is the
            // element state whose colours are applied.
            ButtonMinimizeInactiveElementInactiveImage =
                CreateInactiveColorReplacedBitmap(OriginalButtonMinimizeInactiveImage);
            ButtonMinimizeActiveElementInactiveImage =
                CreateInactiveColorReplacedBitmap(OriginalButtonMinimizeActiveImage);
            ButtonMinimizeInactiveElementActiveImage =
                CreateActiveColorReplacedBitmap(OriginalButtonMinimizeInactiveImage);
            ButtonMinimizeActiveElementActiveImage =
                CreateActiveColorReplacedBitmap(OriginalButtonMinimizeActiveImage);

            ButtonMaximizeDisabledImage = ImageUtils.CreateColorReplacedBitmap(OriginalButtonMaximizeInactiveImage,
                Color.Black, Color.White, ElementDisabledForeColor, ElementInactiveBackColor);
            ButtonMaximizeInactiveElementInactiveImage =
                CreateInactiveColorReplacedBitmap(OriginalButtonMaximizeInactiveImage);
            ButtonMaximizeActiveElementInactiveImage =
                CreateInactiveColorReplacedBitmap(OriginalButtonMaximizeActiveImage);
            ButtonMaximizeInactiveElementActiveImage =
                CreateActiveColorReplacedBitmap(OriginalButtonMaximizeInactiveImage);
            ButtonMaximizeActiveElementActiveImage =
                CreateActiveColorReplacedBitmap(OriginalButtonMaximizeActiveImage);

            ButtonRestoreDisabledImage = ImageUtils.CreateColorReplacedBitmap(OriginalButtonRestoreInactiveImage,
                Color.Black, Color.White, ElementDisabledForeColor, ElementInactiveBackColor);
            ButtonRestoreInactiveElementInactiveImage =
                CreateInactiveColorReplacedBitmap(OriginalButtonRestoreInactiveImage);
            ButtonRestoreActiveElementInactiveImage =
                CreateInactiveColorReplacedBitmap(OriginalButtonRestoreActiveImage);
            ButtonRestoreInactiveElementActiveImage =
                CreateActiveColorReplacedBitmap(OriginalButtonRestoreInactiveImage);
            ButtonRestoreActiveElementActiveImage =
                CreateActiveColorReplacedBitmap(OriginalButtonRestoreActiveImage);

            ButtonCloseDisabledImage = ImageUtils.CreateColorReplacedBitmap(OriginalButtonCloseInactiveImage,
                Color.Black, Color.White, ElementDisabledForeColor, ElementInactiveBackColor);
            ButtonCloseInactiveElementInactiveImage =
                CreateInactiveColorReplacedBitmap(OriginalButtonCloseInactiveImage);
            ButtonCloseActiveElementInactiveImage =
                CreateInactiveColorReplacedBitmap(OriginalButtonCloseActiveImage);
            ButtonCloseInactiveElementActiveImage =
                CreateActiveColorReplacedBitmap(OriginalButtonCloseInactiveImage);
            ButtonCloseActiveElementActiveImage =
                CreateActiveColorReplacedBitmap(OriginalButtonCloseActiveImage);
        }

        /// <summary>
        /// Recolours with the inactive fore and back pair through the two-colour form of
        /// CreateColorReplacedBitmap.
        /// </summary>
        private Bitmap CreateInactiveColorReplacedBitmap(Image srcImage)
        {
            return ImageUtils.CreateColorReplacedBitmap(srcImage,
                ElementInactiveForeColor, ElementInactiveBackColor);
        }

        /// <summary>
        /// Recolours with the active fore and back pair, which BaseColor sets to the inactive pair
        /// swapped.
        /// </summary>
        private Bitmap CreateActiveColorReplacedBitmap(Image srcImage)
        {
            return ImageUtils.CreateColorReplacedBitmap(srcImage,
                ElementActiveForeColor, ElementActiveBackColor);
        }

        /// <summary>
        /// Passes one colour for both replacements.
        /// </summary>
        private Bitmap CreateSingleColorReplacedBitmap(Image srcImage, Color color)
        {
            return ImageUtils.CreateColorReplacedBitmap(srcImage, color, color);
        }

        /// <summary>
        /// Disposes and nulls every per-instance bitmap that exists. It is safe to call before the
        /// first build or twice in a row, because each field is null-checked and nulled afterwards.
        /// </summary>
        private void DisposeColorReplacedImages()
        {
            // Background Images
            if (ElementMinimizedInactiveLeftImage != null)
            {
                ElementMinimizedInactiveLeftImage.Dispose();
                ElementMinimizedInactiveLeftImage = null;
            }
            if (ElementMinimizedInactiveRightImage != null)
            {
                ElementMinimizedInactiveRightImage.Dispose();
                ElementMinimizedInactiveRightImage = null;
            }
            if (ElementMinimizedActiveFocusedLeftImage != null)
            {
                ElementMinimizedActiveFocusedLeftImage.Dispose();
                ElementMinimizedActiveFocusedLeftImage = null;
            }
            if (ElementMinimizedActiveUnfocusedLeftImage != null)
            {
                ElementMinimizedActiveUnfocusedLeftImage.Dispose();
                ElementMinimizedActiveUnfocusedLeftImage = null;
            }
            if (ElementMinimizedActiveFocusedRightImage != null)
            {
                ElementMinimizedActiveFocusedRightImage.Dispose();
                ElementMinimizedActiveFocusedRightImage = null;
            }
            if (ElementMinimizedActiveUnfocusedRightImage != null)
            {
                ElementMinimizedActiveUnfocusedRightImage.Dispose();
                ElementMinimizedActiveUnfocusedRightImage = null;
            }

            if (ElementNormalInactiveLeftTitleImage != null)
            {
                ElementNormalInactiveLeftTitleImage.Dispose();
                ElementNormalInactiveLeftTitleImage = null;
            }
            if (ElementNormalInactiveRightTitleImage != null)
            {
                ElementNormalInactiveRightTitleImage.Dispose();
                ElementNormalInactiveRightTitleImage = null;
            }
            if (ElementNormalActiveFocusedLeftTitleImage != null)
            {
                ElementNormalActiveFocusedLeftTitleImage.Dispose();
                ElementNormalActiveFocusedLeftTitleImage = null;
            }
            if (ElementNormalActiveUnfocusedLeftTitleImage != null)
            {
                ElementNormalActiveUnfocusedLeftTitleImage.Dispose();
                ElementNormalActiveUnfocusedLeftTitleImage = null;
            }
            if (ElementNormalActiveFocusedRightTitleImage != null)
            {
                ElementNormalActiveFocusedRightTitleImage.Dispose();
                ElementNormalActiveFocusedRightTitleImage = null;
            }
            if (ElementNormalActiveUnfocusedRightTitleImage != null)
            {
                ElementNormalActiveUnfocusedRightTitleImage.Dispose();
                ElementNormalActiveUnfocusedRightTitleImage = null;
            }
            if (ElementNormalInactiveLeftBottomImage != null)
            {
                ElementNormalInactiveLeftBottomImage.Dispose();
                ElementNormalInactiveLeftBottomImage = null;
            }
            if (ElementNormalInactiveRightBottomImage != null)
            {
                ElementNormalInactiveRightBottomImage.Dispose();
                ElementNormalInactiveRightBottomImage = null;
            }
            if (ElementNormalActiveFocusedLeftBottomImage != null)
            {
                ElementNormalActiveFocusedLeftBottomImage.Dispose();
                ElementNormalActiveFocusedLeftBottomImage = null;
            }
            if (ElementNormalActiveUnfocusedLeftBottomImage != null)
            {
                ElementNormalActiveUnfocusedLeftBottomImage.Dispose();
                ElementNormalActiveUnfocusedLeftBottomImage = null;
            }
            if (ElementNormalActiveFocusedRightBottomImage != null)
            {
                ElementNormalActiveFocusedRightBottomImage.Dispose();
                ElementNormalActiveFocusedRightBottomImage = null;
            }
            if (ElementNormalActiveUnfocusedRightBottomImage != null)
            {
                ElementNormalActiveUnfocusedRightBottomImage.Dispose();
                ElementNormalActiveUnfocusedRightBottomImage = null;
            }

            // Buttons
            if (ButtonMinimizeDisabledImage != null)
            {
                ButtonMinimizeDisabledImage.Dispose();
                ButtonMinimizeDisabledImage = null;
            }
            if (ButtonMinimizeInactiveElementInactiveImage != null)
            {
                ButtonMinimizeInactiveElementInactiveImage.Dispose();
                ButtonMinimizeInactiveElementInactiveImage = null;
            }
            if (ButtonMinimizeActiveElementInactiveImage != null)
            {
                ButtonMinimizeActiveElementInactiveImage.Dispose();
                ButtonMinimizeActiveElementInactiveImage = null;
            }
            if (ButtonMinimizeInactiveElementActiveImage != null)
            {
                ButtonMinimizeInactiveElementActiveImage.Dispose();
                ButtonMinimizeInactiveElementActiveImage = null;
            }
            if (ButtonMinimizeActiveElementActiveImage != null)
            {
                ButtonMinimizeActiveElementActiveImage.Dispose();
                ButtonMinimizeActiveElementActiveImage = null;
            }

            if (ButtonMaximizeDisabledImage != null)
            {
                ButtonMaximizeDisabledImage.Dispose();
                ButtonMaximizeDisabledImage = null;
            }
            if (ButtonMaximizeInactiveElementInactiveImage != null)
            {
                ButtonMaximizeInactiveElementInactiveImage.Dispose();
                ButtonMaximizeInactiveElementInactiveImage = null;
            }
            if (ButtonMaximizeActiveElementInactiveImage != null)
            {
                ButtonMaximizeActiveElementInactiveImage.Dispose();
                ButtonMaximizeActiveElementInactiveImage = null;
            }
            if (ButtonMaximizeInactiveElementActiveImage != null)
            {
                ButtonMaximizeInactiveElementActiveImage.Dispose();
                ButtonMaximizeInactiveElementActiveImage = null;
            }
            if (ButtonMaximizeActiveElementActiveImage != null)
            {
                ButtonMaximizeActiveElementActiveImage.Dispose();
                ButtonMaximizeActiveElementActiveImage = null;
            }

            if (ButtonRestoreDisabledImage != null)
            {
                ButtonRestoreDisabledImage.Dispose();
                ButtonRestoreDisabledImage = null;
            }
            if (ButtonRestoreInactiveElementInactiveImage != null)
            {
                ButtonRestoreInactiveElementInactiveImage.Dispose();
                ButtonRestoreInactiveElementInactiveImage = null;
            }
            if (ButtonRestoreActiveElementInactiveImage != null)
            {
                ButtonRestoreActiveElementInactiveImage.Dispose();
                ButtonRestoreActiveElementInactiveImage = null;
            }
            if (ButtonRestoreInactiveElementActiveImage != null)
            {
                ButtonRestoreInactiveElementActiveImage.Dispose();
                ButtonRestoreInactiveElementActiveImage = null;
            }
            if (ButtonRestoreActiveElementActiveImage != null)
            {
                ButtonRestoreActiveElementActiveImage.Dispose();
                ButtonRestoreActiveElementActiveImage = null;
            }

            if (ButtonCloseDisabledImage != null)
            {
                ButtonCloseDisabledImage.Dispose();
                ButtonCloseDisabledImage = null;
            }
            if (ButtonCloseInactiveElementInactiveImage != null)
            {
                ButtonCloseInactiveElementInactiveImage.Dispose();
                ButtonCloseInactiveElementInactiveImage = null;
            }
            if (ButtonCloseActiveElementInactiveImage != null)
            {
                ButtonCloseActiveElementInactiveImage.Dispose();
                ButtonCloseActiveElementInactiveImage = null;
            }
            if (ButtonCloseInactiveElementActiveImage != null)
            {
                ButtonCloseInactiveElementActiveImage.Dispose();
                ButtonCloseInactiveElementActiveImage = null;
            }
            if (ButtonCloseActiveElementActiveImage != null)
            {
                ButtonCloseActiveElementActiveImage.Dispose();
                ButtonCloseActiveElementActiveImage = null;
            }
        }

        /// <summary>
        /// VisibleChanged drives adding and removing views, and ValueChanged is forwarded as
        /// ElementValueChanged.
        /// </summary>
        private void RegisterWithElement(IFormViewElement element)
        {
            element.VisibleChanged += new EventHandler(Element_VisibleChanged);
            element.ValueChanged += new EventHandler(Element_ValueChanged);
        }

        /// <summary>
        /// Detaches exactly the two handlers attached in RegisterWithElement. WindowStateChanged is
        /// handled separately, together with the view.
        /// </summary>
        private void UnregisterFromElement(IFormViewElement element)
        {
            element.VisibleChanged -= new EventHandler(Element_VisibleChanged);
            element.ValueChanged -= new EventHandler(Element_ValueChanged);
        }

        /// <summary>
        /// Throws away all view state for the current model. The child collection, view list and
        /// view map are replaced or emptied, and the maximized and mouse-tracking references are
        /// cleared. Category expand states and images stay.
        /// </summary>
        private void DisposeElementData()
        {
            // Clears every child: element editors and category headers alike.
            this.Controls.Clear();
            _MaximizedElement = null;
            _MouseMoveTargetedElementView = null;
            _ResizingElementView = null;
            // New collections are created rather than cleared, so any list obtained earlier
            // through ElementViews keeps its old contents.
            _ElementViews = new List<FormViewElementView>();
            _FormViewElementViewMap = new Hashtable();
            _CategoryControlMap = new Hashtable();
        }

        /// <summary>
        /// Clears activation and takes focus for the panel itself, so that focus leaves the former
        /// editor.
        /// </summary>
        private void DeactivateElement()
        {
            if (ActiveElement != null)
            {
                ActiveElement = null;
            }
            this.Focus();
        }

        /// <summary>
        /// The view gets a reference to this control, which lets it read the shared bitmaps,
        /// colours and flags.
        /// </summary>
        private FormViewElementView CreateFormViewElementView(IFormViewElement element)
        {
            FormViewElementView elementView = new FormViewElementView(this);
            elementView.Element = element;
            return elementView;
        }

        /// <summary>
        /// Returns null for hidden elements or elements of another model, because only visible
        /// elements have entries.
        /// </summary>
        private FormViewElementView GetElementView(IFormViewElement element)
        {
            return _FormViewElementViewMap[element] as FormViewElementView;
        }

        /// <summary>
        /// Creates and registers a view only for a non-null visible element, and attaches its
        /// WindowStateChanged. It returns null otherwise, which callers use to skip a needless
        /// reorder.
        /// </summary>
        private FormViewElementView AddFormViewElementView(IFormViewElement element)
        {
            if (element != null && element.Visible)
            {
                FormViewElementView elementView = CreateFormViewElementView(element);
                AddFormViewElementView(elementView);
                _FormViewElementViewMap[element] = elementView;
                // This is attached only for elements with a view, and RemoveFormViewElementView
                // detaches it again, so hidden elements do not report window-state changes.
                element.WindowStateChanged += new WindowStateChangedEventHandler(Element_WindowStateChanged);
                return elementView;
            }
            return null;
        }

        /// <summary>
        /// Appends the view at the end of ElementViews; ReorderElementViews puts it in its sorted
        /// place. The element's editor is added as a child control.
        /// </summary>
        private void AddFormViewElementView(FormViewElementView elementView)
        {
            ElementViews.Add(elementView);
            // The editor is parked at int.MaxValue before it becomes a child, so it sits outside
            // the visible area until layout places it.
            elementView.Element.CurrentEditor.Location = new Point(int.MaxValue, int.MaxValue);
            this.Controls.Add(elementView.Element.CurrentEditor);
            // Close-button clicks on the view are routed to CloseElement through
            // ElementView_CloseButtonClick.
            elementView.CloseButtonClick += new MouseEventHandler(ElementView_CloseButtonClick);
        }

        /// <summary>
        /// Removes an element's view and clears any maximized or resize references to it before
        /// dropping it from the list and the map. It returns the removed view, or null when the
        /// element had none.
        /// </summary>
        private FormViewElementView RemoveFormViewElementView(IFormViewElement element)
        {
            FormViewElementView elementView = GetElementView(element);
            if (elementView != null)
            {
                // Clearing this stops DoLayout from looking up a view that no longer exists.
                if (elementView.Element == MaximizedElement)
                {
                    MaximizedElement = null;
                }
                if (elementView == ResizingElementView)
                {
                    ResizingElementView = null;
                }
                RemoveFormViewElementView(elementView);
                _FormViewElementViewMap.Remove(element);
                // Detached here so that window-state changes of a removed element no longer reach
                // Element_WindowStateChanged.
                element.WindowStateChanged -= new WindowStateChangedEventHandler(Element_WindowStateChanged);
                return elementView;
            }
            return null;
        }

        /// <summary>
        /// Removes the view from ElementViews and its editor from the children, and detaches the
        /// close handler.
        /// </summary>
        private void RemoveFormViewElementView(FormViewElementView elementView)
        {
            ElementViews.Remove(elementView);
            this.Controls.Remove(elementView.Element.CurrentEditor);
            elementView.CloseButtonClick -= new MouseEventHandler(ElementView_CloseButtonClick);
        }

        /// <summary>
        /// Rebuilds ElementViews in display order and matches the child controls to it. Category
        /// headers are created on demand and placed before their first element, and each editor's
        /// child index and TabIndex follow its position. Collapsed categories hide their elements,
        /// and a maximized element hides everything else. Unused headers are removed afterwards.
        /// </summary>
        private void ReorderElementViews()
        {
            if (FormViewModel == null)
                return;

            // Only visible elements are ordered; hidden ones have no view.
            ArrayList sortedElements = new ArrayList(Elements.Count);
            List<FormViewElementView> sortedElementViews = 
                new List<FormViewElementView>(ElementViews.Count);
            foreach (IFormViewElement element in Elements)
            {
                if (element.Visible)
                {
                    sortedElements.Add(element);
                }
            }

            // Grouping needs both the visibility flag and a category attribute on the model.
            bool useCategories = CategoryControlVisible && CategoryAttribute != null;

            FormViewModel.ElementComparer comparer = 
				new FormViewModel.ElementComparer(FormViewModel, useCategories);
            // With SortOrder.None the model's own order is kept, grouped by category when
            // categories are used.
            if (SortOrder != SortOrder.None || useCategories)
            {
                sortedElements.Sort(comparer);
            }

            // Categories placed during this pass. It ensures each header gets a child index only
            // once, before its first element, and shows which headers are still in use.
            IDictionary visitedCategoryControlMap = new Hashtable();

            // Shared child index for headers and editors. If the sort yields a and c in category X
            // and then b in category Y, the indices are: X header 0, a 1, c 2, Y header 3, b 4.
            int index = 0;
            foreach (IFormViewElement element in sortedElements)
            {
                FormViewElementView elementView = GetElementView(element);
                if (elementView != null)
                {
                    sortedElementViews.Add(elementView);
                    // While an element is maximized, no child indices change and no headers are
                    // created. Only the maximized view stays visible, and DoLayout gives it the
                    // whole area.
                    if (MaximizedElement != null)
                    {
                        if (MaximizedElement == elementView.Element)
                        {
                            elementView.Visible = true;
                            // The maximized editor comes first in the tab order.
                            elementView.Element.CurrentEditor.TabIndex = 0;
                        }
                        else
                        {
                            elementView.Visible = false;
                        }
                    }
                    else
                    {
                        if (useCategories)
                        {
                            // This becomes the key into CategoryControlMap and the expand-state
                            // map.
                            string category = this.FormViewModel.GetElementCategory(element);
                            FormViewCategoryControl categoryControl =
                                CategoryControlMap[category] as FormViewCategoryControl;
                            // A header is created the first time a category is used. Its stored
                            // image and expand state are applied before it is added as a child,
                            // and its events are wired to this control's handlers.
                            if (categoryControl == null)
                            {
                                categoryControl = new FormViewCategoryControl(
                                    category, ExpandImage, CollapseImage);
                                Image categoryImage = GetCategoryImage(category);
                                if (categoryImage != null)
                                {
                                    categoryControl.Image = categoryImage;
                                }
                                // A category never recorded defaults to expanded, as defined in
                                // GetCategoryExpanded.
                                categoryControl.Expanded = GetCategoryExpanded(category);
                                this.Controls.Add(categoryControl);
                                CategoryControlMap[category] = categoryControl;
                                categoryControl.Click += new EventHandler(CategoryControl_Click);
                                categoryControl.AfterExpand += new EventHandler(CategoryControl_AfterExpand);
                                categoryControl.AfterCollapse += new EventHandler(CategoryControl_AfterCollapse);
                            }
                            if (!visitedCategoryControlMap.Contains(category))
                            {
                                this.Controls.SetChildIndex(categoryControl, index++);
                                visitedCategoryControlMap[category] = category;
                            }
                            // The header may have been hidden by an earlier maximized state, so it
                            // is shown again here.
                            categoryControl.Visible = true;
                            // Elements of a collapsed category keep their views and child slots
                            // but are hidden. DoLayout then skips them, while the view list still
                            // lines up with the children.
                            elementView.Visible = categoryControl.Expanded;
                        }
                        else
                        {
                            elementView.Visible = true;
                        }
                        // Editors take consecutive child indices in sorted order, so DoLayout can
                        // pair each non-header child with the next entry of ElementViews.
                        this.Controls.SetChildIndex(elementView.Element.CurrentEditor, index);
                        elementView.Element.CurrentEditor.TabIndex = index;
                        index++;
                    }
                }
            }
            // The sorted list replaces the old one only after the loop, since GetElementView
            // lookups above do not depend on it.
            _ElementViews = sortedElementViews;

            // Headers whose category has no visible element any more are removed and unhooked. The
            // keys are copied first because entries are removed during the loop.
            if (MaximizedElement == null)
            {
                string[] controlMapCategoryNames = new string[CategoryControlMap.Keys.Count];
                CategoryControlMap.Keys.CopyTo(controlMapCategoryNames, 0);
                foreach (string categoryName in controlMapCategoryNames)
                {
                    FormViewCategoryControl categoryControl =
                        (FormViewCategoryControl)CategoryControlMap[categoryName];
                    if (!visitedCategoryControlMap.Contains(categoryName))
                    {
                        this.Controls.Remove(categoryControl);
                        CategoryControlMap.Remove(categoryName);
                        categoryControl.Click -= new EventHandler(CategoryControl_Click);
                        categoryControl.AfterExpand -= new EventHandler(CategoryControl_AfterExpand);
                        categoryControl.AfterCollapse -= new EventHandler(CategoryControl_AfterCollapse);
                    }
                }
            }
            else
            {
                // In maximized mode no headers are visited, so instead of removing them all, each
                // is hidden. They are shown again when the maximized state ends.
                foreach (FormViewCategoryControl categoryControl in CategoryControlMap.Values)
                {
                    categoryControl.Visible = false;
                }
            }
        }

        /// <summary>
        /// Runs a reorder with layout suspended, then resumes with layout and performs a full
        /// refresh. It is the usual reaction to sort, category and window-state changes.
        /// </summary>
        private void ReorderElementViewsWithSuspendedLayout()
        {
            this.SuspendLayout();
            ReorderElementViews();
            this.ResumeLayout(true);
            FullRefresh();
        }

        /// <summary>
        /// Positions the visible children top to bottom: category headers at the left padding, and
        /// element views indented when any header exists, all separated by _ElementVerticalMargin.
        /// It also records PreferredHeight. It does nothing until the window handle exists.
        /// </summary>
        private void DoLayout()
        {
            if (FormViewModel == null || !this.IsHandleCreated)
                return;

            // A maximized element fills the padded client area, and no other child is positioned
            // or measured.
            if (MaximizedElement != null)
            {
                FormViewElementView elementView = GetElementView(MaximizedElement);
                elementView.Bounds = new Rectangle(
                    this.Padding.Left, this.Padding.Top,
                    this.Bounds.Width - (this.Padding.Left + this.Padding.Right),
                    this.Bounds.Height - (this.Padding.Top + this.Padding.Bottom));
                return;
            }

            // The indent depends on whether any header exists, not on the CategoryControlVisible
            // flag.
            bool useCategories = CategoryControlMap.Count > 0;
            int height = 0;
            int bottom = this.Padding.Top;
            int elementIndex = 0;
            int elementXStart = this.Padding.Left;
            int xPos = this.Padding.Left;

            // With Padding 8 and categories present, views start at x = 22 while headers start at
            // x = 8. On a 600-wide control, headers may be up to 584 wide and views are 600 - (22
            // + 8) = 570 wide.
            xPos = (useCategories) ? xPos + _CategorizedElementIndent : xPos;
            int maxWidth = this.Bounds.Width - (this.Padding.Left + this.Padding.Right);
            int yPos = this.Padding.Top;
            int elementMaxWidth = this.Bounds.Width - (xPos + this.Padding.Right);
            // The name area is limited to half of the view width whenever it would not fit. For
            // example, 700 stored against 570 available becomes 285.
            if (ElementWindowStateMinimizedNameAreaWidth > elementMaxWidth)
            {
                ElementWindowStateMinimizedNameAreaWidth = elementMaxWidth / 2;
            }

            // Children are walked in child-index order. Every child that is not a category header
            // must be an element editor whose view is the next entry of ElementViews, which is the
            // order ReorderElementViews sets up.
            for (int i = 0; i < this.Controls.Count; i++)
            {
                Control control = this.Controls[i];
                FormViewCategoryControl categoryControl = control as FormViewCategoryControl;
                // Hidden views still take an ElementViews entry here, so the pairing stays aligned
                // even though they get no bounds.
                bool isElementView = categoryControl == null;
                FormViewElementView elementView = null;
                if (isElementView)
                {
                    elementView = this.ElementViews[elementIndex];
                    elementIndex++;
                    height = elementView.PreferredHeight;
                }
                else
                {
                    height = control.Height;
                }
                // Hidden children keep their old bounds and take no vertical space.
                if (control.Visible)
                {
                    bottom = yPos + height;

                    if (isElementView)
                    {
                        elementView.Bounds = 
                            new Rectangle(xPos, yPos, elementMaxWidth, height);
                    }
                    else
                    {
                        control.Bounds = new Rectangle(
                            elementXStart, yPos, Math.Min(maxWidth, categoryControl.PreferredWidth), height);
                    }

                    // Example with Padding.Top 8: a 20-high header spans 8..28, and the next child
                    // starts at 32; a 60-high view there spans 32..92, and the next starts at 96.
                    yPos = bottom + _ElementVerticalMargin;
                }
            }
            // The last bottom plus the gap and the bottom padding. With nothing visible, bottom
            // stays at Padding.Top, giving 8 + 4 + 8 = 20.
            _PreferredHeight = bottom + _ElementVerticalMargin + this.Padding.Bottom;
        }

        /// <summary>
        /// Returns the first Normal-state view whose resize band contains mouseY. The band runs
        /// from its bottom edge to _ElementVerticalMargin below it; with Bottom 300 and margin 4, y
        /// values 300 to 304 match. Minimized and maximized views are never resizable here.
        /// </summary>
        private FormViewElementView GetResizableElementView(int mouseY)
        {
            foreach (FormViewElementView elementView in ElementViews)
            {
                if (elementView.Element.WindowState == FormWindowState.Normal)
                {
                    if (mouseY >= elementView.Top)
                    {
                        int bottom = elementView.Bottom;
                        // Both ends of the band are inclusive, so the row at the view's bottom
                        // edge counts too.
                        if (mouseY >= bottom && mouseY <= (bottom + _ElementVerticalMargin))
                        {
                            return elementView;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a view for a newly added element. The reorder runs only if a view was created,
        /// since hidden elements get none. The element is registered either way, so it can get a
        /// view when it is shown later.
        /// </summary>
        private void FormViewModel_ElementAdded(object sender, FormViewElementEventArgs e)
        {
			IFormViewElement element = e.Element;

            this.SuspendLayout();
            if (AddFormViewElementView(element) != null)
            {
                ReorderElementViews();
            }
            this.ResumeLayout();
            FullRefresh();

            // Registration comes after the refresh, so the element's own events cannot run while
            // this control is still rebuilding.
            RegisterWithElement(element);
        }

        /// <summary>
        /// Batch form of ElementAdded. All views are added under one suspended layout, followed by
        /// a single reorder and refresh.
        /// </summary>
        private void FormViewModel_ElementRangeAdded(
            object sender, 
            FormViewElementRangeEventArgs e)
        {
            this.SuspendLayout();
            foreach (IFormViewElement element in e.Elements)
            {
                AddFormViewElementView(element);
                RegisterWithElement(element);
            }
            ReorderElementViews();
            this.ResumeLayout();
            FullRefresh();
        }

        /// <summary>
        /// Removes an element's view and detaches its handlers. The reorder runs only if the
        /// element had a view.
        /// </summary>
        private void FormViewModel_ElementRemoved(object sender, FormViewElementEventArgs e)
        {
            IFormViewElement element = e.Element;

            this.SuspendLayout();
            if (RemoveFormViewElementView(element) != null)
            {
                ReorderElementViews();
            }
            this.ResumeLayout();
            FullRefresh();

            // Detached even when the element had no view, because VisibleChanged and ValueChanged
            // are attached for every element.
            UnregisterFromElement(element);
        }

        /// <summary>
        /// Batch form of ElementRemoved. It reorders once after removing every view.
        /// </summary>
        private void FormViewModel_ElementRangeRemoved(object sender, FormViewElementRangeEventArgs e)
        {
            this.SuspendLayout();
            foreach (IFormViewElement element in e.Elements)
            {
                RemoveFormViewElementView(element);
                UnregisterFromElement(element);
            }
            ReorderElementViews();
            this.ResumeLayout();
            FullRefresh();
        }

        /// <summary>
        /// Runs before the model empties its collection, while the elements can still be enumerated
        /// for unregistering. The view state is then discarded without a repaint.
        /// </summary>
        private void FormViewModel_BeforeElementsCleared(object sender, EventArgs e)
        {
            foreach (IFormViewElement element in this.FormViewModel.Elements)
            {
                UnregisterFromElement(element);
            }
            DisposeElementData();
        }

        /// <summary>
        /// Sorting, category attribute and default category all change the display order or the
        /// grouping, so each triggers a full reorder and refresh.
        /// </summary>
        private void FormViewModel_SortOrderChanged(object sender, EventArgs e)
        {
            ReorderElementViewsWithSuspendedLayout();
        }

        private void FormViewModel_ReadOnlyChanged(object sender, EventArgs e)
        {
        }

        private void FormViewModel_CategoryAttributeChanged(object sender, EventArgs e)
        {
            ReorderElementViewsWithSuspendedLayout();
        }

        private void FormViewModel_DefaultCategoryChanged(object sender, EventArgs e)
        {
            ReorderElementViewsWithSuspendedLayout();
        }

        /// <summary>
        /// Adds a view when an element becomes visible and removes it when it is hidden, then
        /// reorders. An element hidden while maximized is set back to Normal after its view is
        /// gone.
        /// </summary>
        private void Element_VisibleChanged(object sender, EventArgs e)
        {
            IFormViewElement element = (IFormViewElement)sender;
            this.SuspendLayout();
            if (element.Visible)
            {
                if (AddFormViewElementView(element) != null)
                {
                    ReorderElementViews();
                }
            }
            else
            {
                if (RemoveFormViewElementView(element) != null)
                {
                    ReorderElementViews();
                    // RemoveFormViewElementView has already detached WindowStateChanged and
                    // cleared MaximizedElement, so this state change does not reach
                    // Element_WindowStateChanged.
                    if (element.WindowState == FormWindowState.Maximized)
                    {
                        element.WindowState = FormWindowState.Normal;
                    }
                }
            }
            this.ResumeLayout();
            FullRefresh();
        }

        /// <summary>
        /// Forwards an element's value change as ElementValueChanged, with the element in the args.
        /// </summary>
        private void Element_ValueChanged(object sender, EventArgs e)
        {
            IFormViewElement element = (IFormViewElement)sender;
            OnElementValueChanged(new FormViewElementEventArgs(element));
        }

        /// <summary>
        /// Only transitions into or out of Maximized are handled. Entering Maximized makes the
        /// element the maximized one, and leaving it restores the normal stacked view; both
        /// reorder. Changes between Normal and Minimized are not handled here.
        /// </summary>
        private void Element_WindowStateChanged(object sender, WindowStateChangedEventArgs e)
        {
            IFormViewElement element = sender as IFormViewElement;
            if (e.NewWindowState == FormWindowState.Maximized)
            {
                MaximizedElement = element;
                ReorderElementViewsWithSuspendedLayout();
            }
            else if (e.OldWindowState == FormWindowState.Maximized)
            {
                MaximizedElement = null;
                ReorderElementViewsWithSuspendedLayout();
            }
        }

        /// <summary>
        /// The sender is the view whose close button was clicked. Closing goes through
        /// CloseElement, so ElementClosing can still veto it.
        /// </summary>
        private void ElementView_CloseButtonClick(object sender, MouseEventArgs e)
        {
            FormViewElementView elementView = sender as FormViewElementView;
            IFormViewElement element = elementView.Element;

            CloseElement(element);
        }

        /// <summary>
        /// A click on a category header is handled like a click on the panel, so it can take focus
        /// or deactivate the active element.
        /// </summary>
        private void CategoryControl_Click(object sender, EventArgs e)
        {
            OnClick(e);
        }

        /// <summary>
        /// Records the expanded state, reorders so that the category's elements become visible, and
        /// then raises AfterCategoryExpand.
        /// </summary>
        private void CategoryControl_AfterExpand(object sender, EventArgs e)
		{
            FormViewCategoryControl categoryControl = (FormViewCategoryControl)sender;
            SetCategoryExpanded(categoryControl.Category, true);

            // The reorder runs before the event, so handlers see the expanded layout.
            ReorderElementViewsWithSuspendedLayout();
            OnAfterCategoryExpand(
                new FormViewCategoryEventArgs(categoryControl.Category));
        }

        /// <summary>
        /// Records the collapsed state, deactivates the active element if it belongs to this
        /// category, and then reorders and raises AfterCategoryCollapse.
        /// </summary>
        private void CategoryControl_AfterCollapse(object sender, EventArgs e)
		{
            FormViewCategoryControl categoryControl = (FormViewCategoryControl)sender;
            string category = categoryControl.Category;
            SetCategoryExpanded(category, false);
            // The active element's view is about to be hidden by the reorder, so activation is
            // cleared and focus returns to the panel first.
            if (ActiveElement != null)
            {
                if (this.FormViewModel.GetElementCategory(ActiveElement).Equals(category))
                {
                    DeactivateElement();
                }
            }

            ReorderElementViewsWithSuspendedLayout();
            OnAfterCategoryCollapse(
                new FormViewCategoryEventArgs(category));
        }
    }
}
