/*
 * Draws one form element's frame inside a parent FormViewElementsControl, places the element's
 * current editor control within that frame, and hit-tests the frame for the parent's mouse and
 * tooltip handling. The frame is the title bar with the name, the window-state buttons, the bottom
 * strip and the status icon. The parent assigns an element through the Element setter, which
 * subscribes to the element's events and loads its value. It then sets Bounds, which positions the
 * editor, calls Paint from its own painting, and forwards mouse events to the Handle methods,
 * which return true when this view consumed the event. All geometry comes from the stored Bounds,
 * the pixel constants at the end and a few parent settings, chiefly whether the status icon column
 * is shown. Element events lead to partial invalidation, a recomputed status icon, or a swap of
 * editor controls when the window state changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.FormView
{
	/// <summary>
	/// Owns no control of its own: drawing goes through the Graphics and invalidation of the
	/// parent, and the only child control it touches is the element's editor.
	/// </summary>
	internal class FormViewElementView
	{
		internal FormViewElementView(FormViewElementsControl parent)
		{
			_Parent = parent;
			// Starts at an off-screen, zero-size rectangle, so hit areas derived from it lie at
			// negative coordinates until the parent assigns real bounds.
			_Bounds = new Rectangle(-1000, -1000, 0, 0);
		}

		internal FormViewElementsControl Parent
		{
			get
			{
				return _Parent;
			}
		}

		internal IFormViewElement Element
		{
			set
			{
				// Compares references, so assigning the element that is already shown does
				// nothing: no resubscription, no reload and no status update.
				if ( (object)_Element != (object)value )
				{
					// Detaches every handler from the outgoing element so its later events no
					// longer reach this view; each removal here must match an addition below, so a
					// new event needs an entry in both lists.
					if ( _Element != null )
					{
						_Element.ActiveChanged -= new EventHandler(Element_ActiveChanged);
						_Element.WindowStateChanged -= new WindowStateChangedEventHandler(Element_WindowStateChanged);
						_Element.ModifiedChanged -= new EventHandler(Element_ModifiedChanged);
						_Element.EditorValueChanged -= new EventHandler(Element_EditorValueChanged);
						_Element.EditorValueProgrammaticallyChanged -= new EventHandler(Element_EditorValueProgrammaticallyChanged);
						_Element.EditorValidationResultChanged -= new EventHandler(Element_EditorValidationResultChanged);
						_Element.EditorEnter -= new EventHandler(Element_EditorEnter);
						_Element.EditorLeave -= new EventHandler(Element_EditorLeave);
						_Element.IconChanged -= new EventHandler(Element_IconChanged);
						_Element.NameChanged -= new EventHandler(Element_NameChanged);
						_Element.ReadOnlyChanged -= new EventHandler(Element_ReadOnlyChanged);
						_Element.ValueRequiredChanged -= new EventHandler(Element_ValueRequiredChanged);
						_Element.ValueLoaded -= new EventHandler(Element_ValueLoaded);
						_Element.ValueStored -= new EventHandler(Element_ValueStored);
						_Element.Disposed -= new EventHandler(Element_Disposed);
					}

					_Element = value;
					// Cleared first so that a null element leaves all three buttons disabled.
					_MinimizeButtonEnabled = false;
					_RestoreButtonEnabled = false;
					_MaximizeButtonEnabled = false;

					if ( _Element != null )
					{
						_Visible = true;
						// The value is loaded before the handlers are attached, so a ValueLoaded
						// raised here is not handled; the UpdateStatusIconImage call at the end of
						// the setter covers it.
						_Element.LoadValue();
						_Element.ActiveChanged += new EventHandler(Element_ActiveChanged);
						_Element.WindowStateChanged += new WindowStateChangedEventHandler(Element_WindowStateChanged);
						_Element.ModifiedChanged += new EventHandler(Element_ModifiedChanged);
						_Element.EditorValueChanged += new EventHandler(Element_EditorValueChanged);
						_Element.EditorValueProgrammaticallyChanged += new EventHandler(Element_EditorValueProgrammaticallyChanged);
						_Element.EditorValidationResultChanged += new EventHandler(Element_EditorValidationResultChanged);
						_Element.EditorEnter += new EventHandler(Element_EditorEnter);
						_Element.EditorLeave += new EventHandler(Element_EditorLeave);
						_Element.IconChanged += new EventHandler(Element_IconChanged);
						_Element.NameChanged += new EventHandler(Element_NameChanged);
						_Element.ReadOnlyChanged += new EventHandler(Element_ReadOnlyChanged);
						_Element.ValueRequiredChanged += new EventHandler(Element_ValueRequiredChanged);
						_Element.ValueLoaded += new EventHandler(Element_ValueLoaded);
						_Element.ValueStored += new EventHandler(Element_ValueStored);
						_Element.Disposed += new EventHandler(Element_Disposed);
						// Caches the Normal editor's height even when the element starts minimized
						// or maximized, because PreferredHeight always sizes the non-minimized
						// layout from it.
						Control normalEditor = _Element.GetWindowStateEditor(FormWindowState.Normal);

						if ( normalEditor != null )
						{
							WindowStateNormalEditorHeight = normalEditor.Height;
						}

						// Each button is enabled only when the element supplies an editor for that
						// state; restore depends on the Normal editor.
						_MinimizeButtonEnabled = (_Element.GetWindowStateEditor(FormWindowState.Minimized) != null);
						_RestoreButtonEnabled = (_Element.GetWindowStateEditor(FormWindowState.Normal) != null);
						_MaximizeButtonEnabled = (_Element.GetWindowStateEditor(FormWindowState.Maximized) != null);
					}

					// Also runs when the new element is null, which clears the status icon and
					// invalidates its area.
					UpdateStatusIconImage();
				}
			}

			get
			{
				return _Element;
			}
		}

		/// <summary>
		/// The flag is always stored, but it is passed to the editor only while an element is
		/// attached and the element itself reports Visible, so an element that is hidden keeps its
		/// editor hidden.
		/// </summary>
		internal bool Visible
		{
			set
			{
				_Visible = value;

				if ( Element != null && Element.Visible )
				{
					Element.CurrentEditor.Visible = value;
				}
			}

			get
			{
				return _Visible;
			}
		}

		/// <summary>
		/// Height the parent should give this view: 0 without an element, 22 when minimized, and
		/// otherwise 23 plus the cached Normal editor height plus the 7-pixel bottom strip.
		/// Maximized uses the same sum. Example: an editor 100 high gives 23 + 100 + 7 = 130.
		/// </summary>
		internal int PreferredHeight
		{
			get
			{
				if ( Element == null )
				{
					return 0;
				}

				switch ( Element.WindowState )
				{
					case FormWindowState.Minimized:
						return WindowStateMinimizedHeight;

					default:
						// Round trip with the Bounds setter: a height of 130 leaves the editor 130
						// - (23 + 7) = 100, the cached value again.
						return 23 + WindowStateNormalEditorHeight + BottomHeight;
				}
			}
		}

		internal Rectangle Bounds
		{
			set
			{
				// Stored before the null check, so hit tests and painting rely on it even while no
				// element is attached.
				_Bounds = value;

				if ( Element == null )
				{
					return;
				}

				// Editor rectangle relative to the frame. Example, with the status icon shown
				// (RightMargin 20), buttons shown (43), a parent name-area width of 100 and a
				// width of 400: minimized gives X+101, Y+2, width 400 - (100 + 2 + 43 + 20) = 235
				// and height 18; otherwise X+2, Y+21, width 400 - 24 + 1 = 377 and height Height -
				// 30.
				Rectangle bounds = new Rectangle(value.X, value.Y, 0, 0);

				if ( Element.WindowState == FormWindowState.Minimized )
				{
					bounds.X += (Parent.ElementWindowStateMinimizedNameAreaWidth + 1);
					bounds.Y += WindowStateMinimizedEditorTop;
					bounds.Width = (value.Width - (Parent.ElementWindowStateMinimizedNameAreaWidth + 2 + ControlButtonAreaWidth + RightMargin));
					bounds.Height = WindowStateMinimizedEditorHeight;
				}
				else
				{
					bounds.X += 2;
					bounds.Y += WindowStateNormalEditorTop;
					bounds.Width = value.Width - (4 + RightMargin) + 1;
					bounds.Height = (value.Height - (23 + BottomHeight));
				}

				Element.CurrentEditor.Bounds = bounds;
				// The buttons have moved with the frame, so hover highlights are cleared; each
				// setter invalidates only when its state actually changes.
				MinimizeButtonActive = false;
				MaximizeButtonActive = false;
				CloseButtonActive = false;
			}

			get
			{
				return _Bounds;
			}
		}

		/// <summary>
		/// These accessors all read the stored Bounds, not the editor's bounds.
		/// </summary>
		internal Point Location
		{
			get
			{
				return Bounds.Location;
			}
		}

		internal int X
		{
			get
			{
				return Bounds.X;
			}
		}

		internal int Y
		{
			get
			{
				return Bounds.Y;
			}
		}

		internal Size Size
		{
			get
			{
				return Bounds.Size;
			}
		}

		internal int Width
		{
			get
			{
				return Bounds.Width;
			}
		}

		internal int Height
		{
			get
			{
				return Bounds.Height;
			}
		}

		internal int Left
		{
			get
			{
				return Bounds.Left;
			}
		}

		internal int Top
		{
			get
			{
				return Bounds.Top;
			}
		}

		internal int Right
		{
			get
			{
				return Bounds.Right;
			}
		}

		internal int Bottom
		{
			get
			{
				return Bounds.Bottom;
			}
		}

		/// <summary>
		/// Normal editor height remembered across state changes; set when an element is assigned
		/// and again just before the element leaves Normal.
		/// </summary>
		internal int WindowStateNormalEditorHeight
		{
			set
			{
				_WindowStateNormalEditorHeight = value;
			}
			get
			{
				return _WindowStateNormalEditorHeight;
			}
		}

		/// <summary>
		/// Name label area; it dereferences Element, so it is only valid with an element attached.
		/// Example: bounds (0,0,400,…) with the status icon shown gives (8,3) and height 16, width
		/// 400 - (8 + 43 + 20) = 329 when not minimized, or the parent's name-area width minus 8
		/// when minimized.
		/// </summary>
		private Rectangle NameLabelBounds
		{
			get
			{
				Rectangle bounds = Bounds;
				Rectangle nameLabelBounds = new Rectangle(bounds.X + NameLabelLeft, bounds.Y + NameLabelTop, 0, NameLabelHeight);

				if ( Element.WindowState == FormWindowState.Minimized )
				{
					nameLabelBounds.Width = (Parent.ElementWindowStateMinimizedNameAreaWidth - NameLabelLeft);
				}
				else
				{
					nameLabelBounds.Width = (bounds.Width - (NameLabelLeft + TitleButtonAreaWidth + RightMargin));
				}

				return nameLabelBounds;
			}
		}

		/// <summary>
		/// The three title buttons are 11x11 at Y+6 on a 12-pixel pitch, measured from the right
		/// margin. Example: width 400 and RightMargin 20 give minimize at 340, maximize at 352 and
		/// close at 364. Their position ignores window state and the enabled flags.
		/// </summary>
		private Rectangle MinimizeButtonBounds
		{
			get
			{
				Rectangle bounds = Bounds;
				Rectangle minimizeButtonBounds = new Rectangle(bounds.X, bounds.Y + TitleButtonTop, TitleButtonWidth, TitleButtonHeight);
				int rightMargin = 40 + RightMargin;
				minimizeButtonBounds.X += (bounds.Width - rightMargin);
				return minimizeButtonBounds;
			}
		}

		private Rectangle MaximizeButtonBounds
		{
			get
			{
				Rectangle bounds = Bounds;
				Rectangle maximizeButtonBounds = new Rectangle(bounds.X, bounds.Y + TitleButtonTop, TitleButtonWidth, TitleButtonHeight);
				int rightMargin = 28 + RightMargin;
				maximizeButtonBounds.X += (bounds.Width - rightMargin);
				return maximizeButtonBounds;
			}
		}

		private Rectangle CloseButtonBounds
		{
			get
			{
				Rectangle bounds = Bounds;
				Rectangle closeButtonBounds = new Rectangle(bounds.X, bounds.Y + TitleButtonTop, TitleButtonWidth, TitleButtonHeight);
				int rightMargin = 16 + RightMargin;
				closeButtonBounds.X += (bounds.Width - rightMargin);
				return closeButtonBounds;
			}
		}

		/// <summary>
		/// Flush with the right edge: X + Width - 16, Y + 3, 16x16. With the icon shown,
		/// RightMargin reserves these 16 pixels plus a 4-pixel gap.
		/// </summary>
		private Rectangle StatusIconBounds
		{
			get
			{
				Rectangle bounds = Bounds;
				Rectangle statusIconBounds = new Rectangle(bounds.X + (bounds.Width - StatusIconWidth), bounds.Y + StatusIconTop, StatusIconWidth, StatusIconHeight);
				return statusIconBounds;
			}
		}

		/// <summary>
		/// Area where the parent should route mouse input to this view. Active elements use their
		/// full bounds; inactive ones lose the 1-pixel outer border on the left, top and bottom,
		/// and on the right as well when the status icon column is hidden. Example: (0,0,400,130)
		/// inactive gives (1,1,398,128) with the icon hidden and (1,1,399,128) with it shown.
		/// </summary>
		private Rectangle MouseEventBounds
		{
			get
			{
				Rectangle elementBounds = Bounds;

				if ( Element.Active )
				{
					return elementBounds;
				}

				int inactiveElementOuterBorderThickness = InactiveOuterBorderThickness;
				int outerBorderThicknessAdjustment = inactiveElementOuterBorderThickness;

				if ( !Parent.ElementStatusIconVisible )
				{
					outerBorderThicknessAdjustment += inactiveElementOuterBorderThickness;
				}

				elementBounds.X += inactiveElementOuterBorderThickness;
				elementBounds.Y += inactiveElementOuterBorderThickness;
				elementBounds.Width -= outerBorderThicknessAdjustment;
				elementBounds.Height -= (2 * InactiveOuterBorderThickness);
				return elementBounds;
			}
		}

		/// <summary>
		/// Always 22 high, the minimized height, whatever the state. Minimized: the name area plus
		/// 1; otherwise everything left of the button area, e.g. 400 - (20 + 43) = 337.
		/// </summary>
		private Rectangle MouseEventTitleNameAreaBounds
		{
			get
			{
				Rectangle bounds = Bounds;
				Rectangle titleNameAreaBounds = new Rectangle(bounds.X, bounds.Y, 0, WindowStateMinimizedHeight);

				if ( Element.WindowState == FormWindowState.Minimized )
				{
					titleNameAreaBounds.Width = (Parent.ElementWindowStateMinimizedNameAreaWidth + InnerBorderThickness);
				}
				else
				{
					titleNameAreaBounds.Width = (bounds.Width - (RightMargin + TitleButtonAreaWidth));
				}

				return titleNameAreaBounds;
			}
		}

		/// <summary>
		/// The 43-pixel strip just left of the right margin, e.g. X 337 to 380 for width 400 and
		/// RightMargin 20; the minimize button starts 3 pixels inside it.
		/// </summary>
		private Rectangle MouseEventTitleButtonAreaBounds
		{
			get
			{
				Rectangle bounds = Bounds;
				Rectangle titleButtonAreaBounds = new Rectangle(bounds.X + (bounds.Width - (TitleButtonAreaWidth + RightMargin)), bounds.Y, TitleButtonAreaWidth, WindowStateMinimizedHeight);
				return titleButtonAreaBounds;
			}
		}

		/// <summary>
		/// The bottom 7 pixels of the frame, e.g. Y 123 for a height of 130; empty when minimized
		/// because that layout has no bottom strip.
		/// </summary>
		private Rectangle MouseEventBottomAreaBounds
		{
			get
			{
				if ( Element.WindowState == FormWindowState.Minimized )
				{
					return Rectangle.Empty;
				}

				Rectangle bounds = Bounds;
				Rectangle bottomAreaBounds = new Rectangle(bounds.X, bounds.Y + (bounds.Height - BottomHeight), bounds.Width, BottomHeight);
				return bottomAreaBounds;
			}
		}

		private Image StatusIconImage
		{
			set
			{
				// Reference comparison, so reassigning the same image does not repaint; only the
				// icon's rectangle is invalidated.
				if ( (object)_StatusIconImage != (object)value )
				{
					_StatusIconImage = value;
					Parent.Invalidate(StatusIconBounds);
				}
			}

			get
			{
				return _StatusIconImage;
			}
		}

		/// <summary>
		/// Hover state of the button; a change repaints just that button's rectangle.
		/// </summary>
		private bool MinimizeButtonActive
		{
			set
			{
				if ( _MinimizeButtonActive != value )
				{
					_MinimizeButtonActive = value;
					Parent.Invalidate(MinimizeButtonBounds);
				}
			}

			get
			{
				return _MinimizeButtonActive;
			}
		}

		private bool MaximizeButtonActive
		{
			set
			{
				if ( _MaximizeButtonActive != value )
				{
					_MaximizeButtonActive = value;
					Parent.Invalidate(MaximizeButtonBounds);
				}
			}

			get
			{
				return _MaximizeButtonActive;
			}
		}

		private bool CloseButtonActive
		{
			set
			{
				if ( _CloseButtonActive != value )
				{
					_CloseButtonActive = value;
					Parent.Invalidate(CloseButtonBounds);
				}
			}

			get
			{
				return _CloseButtonActive;
			}
		}

		/// <summary>
		/// Requires the parent setting and is always false while maximized; it reads Element, so an
		/// element must be attached.
		/// </summary>
		private bool CloseButtonVisible
		{
			get
			{
				return (Parent.ElementCloseButtonVisible && Element.WindowState != FormWindowState.Maximized);
			}
		}

		/// <summary>
		/// 2 pixels without the status icon, 20 (4 gap + 16 icon) with it. Toggling the icon
		/// therefore shifts the buttons, the name label and the chrome width by 18 pixels.
		/// </summary>
		private int RightMargin
		{
			get
			{
				int rightMargin = MaxOuterBorderThickness;

				if ( Parent.ElementStatusIconVisible )
				{
					rightMargin = StatusIconLeftMargin + StatusIconWidth;
				}

				return rightMargin;
			}
		}

		/// <summary>
		/// 43 with the buttons shown, 3 + 2 = 5 when the parent hides them. Only the minimized
		/// editor width uses it, so hiding the buttons widens that editor by 38 pixels.
		/// </summary>
		private int ControlButtonAreaWidth
		{
			get
			{
				int controlButtonAreaWidth = TitleButtonAreaWidth;

				if ( !Parent.ElementControlButtonAreaVisible )
				{
					controlButtonAreaWidth = (TitleButtonOuterMargin + MaxOuterBorderThickness);
				}

				return controlButtonAreaWidth;
			}
		}

		/// <summary>
		/// Sender is this view. Minimize and maximize are raised after the view has already changed
		/// the window state; close and status icon are only raised.
		/// </summary>
		internal event MouseEventHandler MinimizeButtonClick;
		internal event MouseEventHandler MaximizeButtonClick;
		internal event MouseEventHandler CloseButtonClick;
		internal event MouseEventHandler StatusIconClick;

		/// <summary>
		/// Painting order: early exits, colour and image choice, chrome rectangles per window
		/// state, fills, corner images, name label, buttons, status icon, then disposal of the
		/// brushes and pens.
		/// </summary>
		internal void Paint(PaintEventArgs e)
		{
			if ( Element == null )
			{
				return;
			}

			Rectangle editorBounds = Element.CurrentEditor.Bounds;
			Int32 editorX = editorBounds.X;
			Int32 editorY = editorBounds.Y;
			Int32 editorWidth = editorBounds.Width;
			Int32 editorHeight = editorBounds.Height;

			// An editor placed at Int32.MaxValue on either axis suppresses all painting for this
			// element.
			if ( (editorX == Int32.MaxValue) || (editorY == Int32.MaxValue) )
			{
				return;
			}

			Graphics graphics = e.Graphics;

			Color textColor         = Parent.ElementInactiveTextColor;
			Color titleTextColor    = Parent.ElementInactiveForeColor;
			Color backColor         = Parent.ElementInactiveBackColor;
			Color outerBorderColor  = Parent.ElementInactiveForeColor;
			// The active look needs the element to be active and the parent either focused or not
			// hiding its selection. An active element in an unfocused parent that hides selection
			// gets the inactive colours but the "ActiveUnfocused" images.
			bool topmostElementFocused = (Parent.HasFocus || !Parent.HideSelection);

			if ( Element.Active )
			{
				if ( topmostElementFocused )
				{
					textColor        = Parent.ElementActiveTextColor;
					titleTextColor   = Parent.ElementActiveForeColor;
					backColor        = Parent.ElementActiveBackColor;
					// Border and fill share one colour in the active, focused look, so the outer
					// border blends into the title.
					outerBorderColor = Parent.ElementActiveBackColor;
				}
			}

			SolidBrush titleTextBrush    = new SolidBrush(titleTextColor);
			SolidBrush backBrush         = new SolidBrush(backColor);
			SolidBrush outerBorderBrush  = new SolidBrush(outerBorderColor);
			Pen titleTextPen             = new Pen(titleTextBrush, InnerBorderThickness);
			Pen backPen                  = new Pen(backBrush, InnerBorderThickness);
			Pen outerBorderPen           = new Pen(outerBorderBrush, InactiveOuterBorderThickness);

			Rectangle bounds = Bounds;
			Int32 boundsX = bounds.X;
			Int32 boundsY = bounds.Y;
			Int32 boundsWidth = bounds.Width;
			Int32 boundsHeight = bounds.Height;

			Image leftImage,   rightImage,
			      leftEditorImage, rightEditorImage;

			Rectangle leftRect,   rightRect,
			          leftRect2,  rightRect2,
			          titleRect2, bottomRect2, titleRect, bottomRect,
			          bottomFillRect, bottomBorderRect;

			Int32 rightMargin = RightMargin;
			// Right end of the chrome relative to boundsX; the status icon column, when shown,
			// lies beyond it.
			Int32 rightX = boundsWidth - rightMargin;

			Rectangle outerBorderRect, mainRect;
			Int32 imageWidth, imageHeight, imageWidth2, titleX;

			if ( Element.WindowState == FormWindowState.Minimized )
			{
				// One pixel wider on the left than the editor, so the frame drawn below surrounds
				// the editor.
				mainRect = new Rectangle(editorX - 1, editorY, editorWidth + 1, editorHeight);

				if ( Element.Active )
				{
					if ( topmostElementFocused )
					{
						leftImage  = Parent.ElementMinimizedActiveFocusedLeftImage;
						rightImage = Parent.ElementMinimizedActiveFocusedRightImage;
					}
					else
					{
						leftImage  = Parent.ElementMinimizedActiveUnfocusedLeftImage;
						rightImage = Parent.ElementMinimizedActiveUnfocusedRightImage;
					}

					// Both corner images are placed with the left image's size. Example, active
					// with width 5 and rightX 380: the right image starts at 376, and the middle
					// strips run from 5 for 380 - 9 = 371 pixels, ending exactly at 376. The
					// inactive branch below is one pixel narrower and inset by the 1-pixel border.
					imageWidth = leftImage.Width;
					imageHeight = leftImage.Height;
					imageWidth2 = 2 * imageWidth;
					leftRect = new Rectangle(boundsX, boundsY, imageWidth, imageHeight);
					rightRect = new Rectangle(boundsX + (rightX - (imageWidth - 1)), boundsY, imageWidth, imageHeight);
					leftRect2 = new Rectangle(boundsX + imageWidth, boundsY + 2, rightX - (imageWidth2 - 1), imageHeight - 4);
					rightRect2 = new Rectangle(boundsX + imageWidth, boundsY, rightX - (imageWidth2 - 1), imageHeight);
				}
				else
				{
					leftImage  = Parent.ElementMinimizedInactiveLeftImage;
					rightImage = Parent.ElementMinimizedInactiveRightImage;
					imageWidth = leftImage.Width;
					imageHeight = leftImage.Height;
					imageWidth2 = 2 * imageWidth;
					leftRect = new Rectangle(boundsX + InactiveOuterBorderThickness, boundsY + InactiveOuterBorderThickness, imageWidth, imageHeight);
					rightRect = new Rectangle(boundsX + (rightX - imageWidth), boundsY + InactiveOuterBorderThickness, imageWidth, imageHeight);
					leftRect2 = new Rectangle(boundsX + imageWidth, boundsY + 2, rightX - imageWidth2, imageHeight - 2);
					rightRect2 = new Rectangle(boundsX + imageWidth, boundsY + InactiveOuterBorderThickness, rightX - imageWidth2, imageHeight);
				}

				// The border band is filled first and the background band, inset vertically, over
				// it, so border lines remain above and below.
				graphics.FillRectangle(outerBorderBrush, rightRect2);
				graphics.FillRectangle(backBrush, leftRect2);

				// The editor width can shrink to 0 or less when the name area takes the row, so
				// the frame is drawn only when the editor is wider than 1 pixel.
				if ( editorWidth > 1 )
				{
					graphics.DrawRectangle(outerBorderPen, mainRect);
				}
			}
			else
			{
				if ( Element.Active )
				{
					if ( topmostElementFocused )
					{
						leftImage        = Parent.ElementNormalActiveFocusedLeftTitleImage;
						rightImage       = Parent.ElementNormalActiveFocusedRightTitleImage;
						leftEditorImage  = Parent.ElementNormalActiveFocusedLeftBottomImage;
						rightEditorImage = Parent.ElementNormalActiveFocusedRightBottomImage;
					}
					else
					{
						leftImage        = Parent.ElementNormalActiveUnfocusedLeftTitleImage;
						rightImage       = Parent.ElementNormalActiveUnfocusedRightTitleImage;
						leftEditorImage  = Parent.ElementNormalActiveUnfocusedLeftBottomImage;
						rightEditorImage = Parent.ElementNormalActiveUnfocusedRightBottomImage;
					}

					imageWidth = leftImage.Width;
					imageHeight = leftImage.Height;
					imageWidth2 = 2 * imageWidth;
					titleX = (boundsX + imageWidth);
					leftRect = new Rectangle(boundsX, boundsY, imageWidth, imageHeight);
					rightRect = new Rectangle(boundsX + (rightX - (imageWidth - 1)), boundsY, imageWidth, imageHeight);
					titleRect2 = new Rectangle(titleX, boundsY + 2, rightX - (imageWidth2 - 1), TitleHeight);
					bottomRect2 = new Rectangle(boundsX + 2, boundsY + imageHeight, rightX - 3, TitleHeight);
					titleRect = new Rectangle(titleX, boundsY, rightX - (imageWidth2 - 1), TitleHeight - 1);
					bottomRect = new Rectangle(boundsX, boundsY + imageHeight, rightX + 1, TitleHeight);
					// The border around the editor extends 2 pixels left and right, 1 above and 2
					// below when active, and 1 pixel on every side when inactive.
					outerBorderRect = new Rectangle(editorX - 2, editorY - 1, editorWidth + 4, editorHeight + 3);
					leftRect2 = new Rectangle(boundsX, editorY + editorHeight + 1, imageWidth, imageHeight);
					rightRect2 = new Rectangle(boundsX + (rightX - (imageWidth - 1)), editorY + editorHeight + 1, imageWidth, imageHeight);
					bottomFillRect = new Rectangle(titleX, editorY + editorHeight + 1, rightX - (imageWidth2 - 1), imageHeight - 2);
					bottomBorderRect = new Rectangle(titleX, editorY + editorHeight, rightX - (imageWidth2 - 1), imageHeight + 1);
				}
				else
				{
					leftImage        = Parent.ElementNormalInactiveLeftTitleImage;
					rightImage       = Parent.ElementNormalInactiveRightTitleImage;
					leftEditorImage  = Parent.ElementNormalInactiveLeftBottomImage;
					rightEditorImage = Parent.ElementNormalInactiveRightBottomImage;
					imageWidth = leftImage.Width;
					imageHeight = leftImage.Height;
					imageWidth2 = 2 * imageWidth;
					titleX = (boundsX + imageWidth);
					leftRect = new Rectangle(boundsX + InactiveOuterBorderThickness, boundsY + InactiveOuterBorderThickness, imageWidth, imageHeight);
					rightRect = new Rectangle(boundsX + (rightX - imageWidth), boundsY + InactiveOuterBorderThickness, imageWidth, imageHeight);
					titleRect2 = new Rectangle(titleX, boundsY + 2, rightX - imageWidth2, TitleHeight);
					bottomRect2 = new Rectangle(boundsX + 2, boundsY + imageHeight, rightX - 3, TitleHeight);
					titleRect = new Rectangle(titleX, boundsY + InactiveOuterBorderThickness, rightX - imageWidth2, TitleHeight - 1);
					bottomRect = new Rectangle(boundsX + InactiveOuterBorderThickness, boundsY + imageHeight, rightX - 1, TitleHeight);
					outerBorderRect = new Rectangle(editorX - 1, editorY - 1, editorWidth + 2, editorHeight + 2);
					leftRect2 = new Rectangle(boundsX + InactiveOuterBorderThickness, editorY + editorHeight + 1, imageWidth, imageHeight);
					rightRect2 = new Rectangle(boundsX + (rightX - imageWidth), editorY + editorHeight + 1, imageWidth, imageHeight);
					bottomFillRect = new Rectangle(titleX, editorY + editorHeight + 1, rightX - imageWidth2, imageHeight - 1);
					bottomBorderRect = new Rectangle(titleX, editorY + editorHeight, rightX - imageWidth2, imageHeight + 1);
				}

				// Order matters: each fill paints over the previous ones, so the background strips
				// leave only thin edges of the border fills, and the images drawn afterwards cover
				// the corners.
				graphics.FillRectangle(outerBorderBrush, titleRect);
				graphics.FillRectangle(outerBorderBrush, bottomRect);
				graphics.FillRectangle(backBrush, titleRect2);
				graphics.FillRectangle(backBrush, bottomRect2);
				graphics.FillRectangle(outerBorderBrush, outerBorderRect);
				graphics.FillRectangle(outerBorderBrush, bottomBorderRect);
				graphics.FillRectangle(backBrush, bottomFillRect);

				// Draw the bottom images...

				graphics.DrawImage(leftEditorImage, leftRect2);
				// Bottom corner images sit one pixel below the editor's bottom edge.
				graphics.DrawImage(rightEditorImage, rightRect2);
			}

			// Draw the title images...

			graphics.DrawImage(leftImage, leftRect);
			// The title corner images are drawn last in both layouts, over the fills.
			graphics.DrawImage(rightImage, rightRect);

			// Title controls...

			Rectangle minimizeButtonBounds    = MinimizeButtonBounds;
			Rectangle nameLabelBounds         = NameLabelBounds;

			// Only when the editor has exactly zero width is the label cut to end at the minimize
			// button. Example: minimize at 340 and label at 8 give 332; a negative gap clamps to
			// 0, which suppresses the label.
			if ( editorWidth == 0 )
			{
				int labelWidthCutoff = minimizeButtonBounds.X - nameLabelBounds.X;

				if ( labelWidthCutoff > 0 )
				{
					nameLabelBounds.Width = labelWidthCutoff;
				}
				else
				{
					nameLabelBounds.Width = 0;
				}
			}

			if ( nameLabelBounds.Width > 0 )
			{
				// Bold only for the active, focused look; the font is created per paint and
				// disposed after use.
				Font titleFont = new Font(Parent.Font, FontStyle.Regular);

				if ( Element.Active && topmostElementFocused )
				{
					titleFont = new Font(Parent.Font, FontStyle.Bold);
				}

				LabelControl.PaintLabel(graphics, HorizontalAlignment.Left, VerticalAlignment.Center, nameLabelBounds, Element.Name, Padding.Empty,
				                TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine, titleFont, textColor,
				                backColor, Color.Empty, Element.Icon, NameLabelImageMargin, true, Element.Active, false);
				titleFont.Dispose();
			}

			// A button is drawn only if its X lies strictly right of the frame's left edge plus 5,
			// so narrowing a frame drops buttons from the left. Example: X 0, width 60,
			// RightMargin 20 gives minimize at 0 (skipped), maximize at 12 and close at 24
			// (drawn).
			int controlXMin = bounds.X + MaxOuterBorderThickness + TitleButtonOuterMargin;
			Image minimizeImage = null;

			// The minimize slot shows the restore image while minimized (if restore is enabled)
			// and the minimize image otherwise (if minimize is enabled). Each has four variants:
			// hovered or not, times the active-focused look or not. A null image leaves the slot
			// blank.
			if ( Element.WindowState == FormWindowState.Minimized )
			{
				if ( _RestoreButtonEnabled )
				{
					if ( MinimizeButtonActive )
					{
						if ( Element.Active && topmostElementFocused )
						{
							minimizeImage = Parent.ButtonRestoreActiveElementActiveImage;
						}
						else
						{
							minimizeImage = Parent.ButtonRestoreActiveElementInactiveImage;
						}
					}
					else
					{
						if ( Element.Active && topmostElementFocused )
						{
							minimizeImage = Parent.ButtonRestoreInactiveElementActiveImage;
						}
						else
						{
							minimizeImage = Parent.ButtonRestoreInactiveElementInactiveImage;
						}
					}
				}
			}
			else
			{
				if ( _MinimizeButtonEnabled )
				{
					if ( MinimizeButtonActive )
					{
						if ( Element.Active && topmostElementFocused )
						{
							minimizeImage = Parent.ButtonMinimizeActiveElementActiveImage;
						}
						else
						{
							minimizeImage = Parent.ButtonMinimizeActiveElementInactiveImage;
						}
					}
					else
					{
						if ( Element.Active && topmostElementFocused )
						{
							minimizeImage = Parent.ButtonMinimizeInactiveElementActiveImage;
						}
						else
						{
							minimizeImage = Parent.ButtonMinimizeInactiveElementInactiveImage;
						}
					}
				}
			}

			if ( minimizeImage != null && minimizeButtonBounds.X > controlXMin )
			{
				graphics.DrawImage(minimizeImage, minimizeButtonBounds);
			}

			Image maximizeImage = null;

			// Mirror of the minimize slot: restore image while maximized, maximize image
			// otherwise, with the same four variants.
			if ( Element.WindowState == FormWindowState.Maximized )
			{
				if ( _RestoreButtonEnabled )
				{
					if ( MaximizeButtonActive )
					{
						if ( Element.Active && topmostElementFocused )
						{
							maximizeImage = Parent.ButtonRestoreActiveElementActiveImage;
						}
						else
						{
							maximizeImage = Parent.ButtonRestoreActiveElementInactiveImage;
						}
					}
					else
					{
						if ( Element.Active && topmostElementFocused )
						{
							maximizeImage = Parent.ButtonRestoreInactiveElementActiveImage;
						}
						else
						{
							maximizeImage = Parent.ButtonRestoreInactiveElementInactiveImage;
						}
					}
				}
			}
			else
			{
				if ( _MaximizeButtonEnabled )
				{
					if ( MaximizeButtonActive )
					{
						if ( Element.Active && topmostElementFocused )
						{
							maximizeImage = Parent.ButtonMaximizeActiveElementActiveImage;
						}
						else
						{
							maximizeImage = Parent.ButtonMaximizeActiveElementInactiveImage;
						}
					}
					else
					{
						if ( Element.Active && topmostElementFocused )
						{
							maximizeImage = Parent.ButtonMaximizeInactiveElementActiveImage;
						}
						else
						{
							maximizeImage = Parent.ButtonMaximizeInactiveElementInactiveImage;
						}
					}
				}
			}

			Rectangle maximizeButtonBounds = MaximizeButtonBounds;

			if ( maximizeImage != null && maximizeButtonBounds.X > controlXMin )
			{
				graphics.DrawImage(maximizeImage, maximizeButtonBounds);
			}

			// An image is always chosen; CloseButtonVisible decides below whether it is drawn.
			Image closeImage;

			if ( CloseButtonActive )
			{
				if ( Element.Active && topmostElementFocused )
				{
					closeImage = Parent.ButtonCloseActiveElementActiveImage;
				}
				else
				{
					closeImage = Parent.ButtonCloseActiveElementInactiveImage;
				}
			}
			else
			{
				if ( Element.Active && topmostElementFocused )
				{
					closeImage = Parent.ButtonCloseInactiveElementActiveImage;
				}
				else
				{
					closeImage = Parent.ButtonCloseInactiveElementInactiveImage;
				}
			}

			Rectangle closeButtonBounds = CloseButtonBounds;

			if ( CloseButtonVisible && closeButtonBounds.X > controlXMin )
			{
				graphics.DrawImage(closeImage, closeButtonBounds);
			}

			// Status icon...

			if ( StatusIconImage != null && Parent.ElementStatusIconVisible )
			{
				// Drawn only when the parent shows the status column and a status applies; a null
				// image means no status.
				graphics.DrawImage(StatusIconImage, StatusIconBounds);
			}

			// Cleanup

			titleTextPen.Dispose();
			// The Graphics belongs to the caller and is not disposed here.
			backPen.Dispose();
			outerBorderPen.Dispose();
			titleTextBrush.Dispose();
			backBrush.Dispose();
			outerBorderBrush.Dispose();
		}

		/// <summary>
		/// Tests the point against MouseEventBounds, so an inactive element ignores its outer
		/// border pixel.
		/// </summary>
		internal Boolean AcceptMouseEvent(MouseEventArgs e)
		{
			Int32 x = e.X;
			Int32 y = e.Y;
			return MouseEventBounds.Contains(x, y);
		}

		/// <summary>
		/// Grip for resizing the shared name area, offered only in minimized rows: x must lie
		/// strictly between nameAreaX - 5 and nameAreaX + 3. Example: X 0 and a name width of 100
		/// accept x from 96 to 102.
		/// </summary>
		internal Boolean AcceptNameResizeMouseEvent(MouseEventArgs e)
		{
			if ( AcceptMouseEvent(e)
			     && (Element.WindowState == FormWindowState.Minimized) )
			{
				int nameAreaWidthX = Bounds.X + Parent.ElementWindowStateMinimizedNameAreaWidth;
				return (e.X > (nameAreaWidthX - 5)) && (e.X < (nameAreaWidthX + 3));
			}

			return false;
		}

		internal Boolean HandleMouseEnter(MouseEventArgs e)
		{
			// Returning false leaves the event unconsumed for the parent.
			return false;
		}

		internal Boolean HandleMouseLeave(MouseEventArgs e)
		{
			// Clears all hover highlights; each setter repaints only a button that was lit.
			MinimizeButtonActive = false;
			MaximizeButtonActive = false;
			CloseButtonActive = false;
			return false;
		}

		internal Boolean HandleMouseMove(MouseEventArgs e)
		{
			Int32 x = e.X;
			Int32 y = e.Y;

			// Title controls...

			MinimizeButtonActive = MinimizeButtonBounds.Contains(x, y);
			MaximizeButtonActive = MaximizeButtonBounds.Contains(x, y);
			CloseButtonActive = (CloseButtonBounds.Contains(x, y) && CloseButtonVisible);
			return false;
		}

		/// <summary>
		/// Activates the element and consumes the press when it lands on the title name area, the
		/// bottom strip (not minimized), the button area, or a shown status icon that has an image.
		/// Within the button area, a press on the minimize button while Normal or on a visible
		/// close button is left unconsumed; a press on the editor area also returns false.
		/// </summary>
		internal Boolean HandleMouseDown(MouseEventArgs e)
		{
			Int32 x = e.X;
			Int32 y = e.Y;

			// Title and side...

			if ( MouseEventTitleNameAreaBounds.Contains(x, y)
			     || ((Element.WindowState != FormWindowState.Minimized) && MouseEventBottomAreaBounds.Contains(x, y))
			     || (MouseEventTitleButtonAreaBounds.Contains(x, y)
			         && ((!MinimizeButtonBounds.Contains(x, y) || (Element.WindowState != FormWindowState.Normal))
			             && (!CloseButtonBounds.Contains(x, y) || !CloseButtonVisible)))
			     || (StatusIconBounds.Contains(x, y) && Parent.ElementStatusIconVisible && (StatusIconImage != null)) )
			{
				Element.Active = true;
				return true;
			}

			return false;
		}

		internal Boolean HandleMouseUp(MouseEventArgs e)
		{
			return false;
		}

		/// <summary>
		/// Button rectangles are tested before the general areas, so a click on a button runs its
		/// action whatever the enabled flags are. The status icon check ignores its visibility and
		/// image. Remaining clicks on the title or bottom strip are consumed with no action.
		/// </summary>
		internal Boolean HandleClick(MouseEventArgs e)
		{
			Int32 x = e.X;
			Int32 y = e.Y;

			// Title controls...

			if ( MinimizeButtonBounds.Contains(x, y) )
			{
				OnMinimizeButtonClick(e);
				return true;
			}

			if ( MaximizeButtonBounds.Contains(x, y) )
			{
				OnMaximizeButtonClick(e);
				return true;
			}

			if ( CloseButtonBounds.Contains(x, y)
			     && CloseButtonVisible )
			{
				OnCloseButtonClick(e);
				return true;
			}

			// Status icon...

			if ( StatusIconBounds.Contains(x, y) )
			{
				OnStatusIconClick(e);
				return true;
			}

			if ( (MouseEventTitleNameAreaBounds.Contains(x, y))
			     || (MouseEventTitleButtonAreaBounds.Contains(x, y))
			     || ((Element.WindowState != FormWindowState.Minimized) && (MouseEventBottomAreaBounds.Contains(x, y))))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Button and status icon hits act as in HandleClick, so a double click on a button toggles
		/// twice.
		/// </summary>
		internal Boolean HandleDoubleClick(MouseEventArgs e)
		{
			Int32 x = e.X;
			Int32 y = e.Y;

			// Title controls...

			if ( MinimizeButtonBounds.Contains(x, y) )
			{
				OnMinimizeButtonClick(e);
				return true;
			}

			if ( MaximizeButtonBounds.Contains(x, y) )
			{
				OnMaximizeButtonClick(e);
				return true;
			}

			if ( CloseButtonBounds.Contains(x, y)
			     && CloseButtonVisible )
			{
				OnCloseButtonClick(e);
				return true;
			}

			// Status icon...

			if ( StatusIconBounds.Contains(x, y) )
			{
				OnStatusIconClick(e);
				return true;
			}

			// Title...

			if ( MouseEventTitleNameAreaBounds.Contains(x, y)
			     || MouseEventTitleButtonAreaBounds.Contains(x, y) )
			{
				// A double click on the title cycles the window state when the element supports
				// any state other than its current one; otherwise it is passed to the element.
				if ( CanRestoreWindowState() )
				{
					RestoreWindowState();
				}
				else
				{
					Element.HandleDoubleClick(e);
				}

				return true;
			}

			// Title and side...

			if ( (MouseEventTitleNameAreaBounds.Contains(x, y))
			     || (MouseEventTitleButtonAreaBounds.Contains(x, y))
			     || (StatusIconBounds.Contains(x, y)) )
			{
				return true;
			}

			// Title and side...

			if ( (Element.WindowState != FormWindowState.Minimized) && (MouseEventBottomAreaBounds.Contains(x, y)) )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// True when the element supports at least one state other than its current one. Example:
		/// Normal with Minimized supported is true; Normal with only Normal supported is false.
		/// </summary>
		internal bool CanRestoreWindowState()
		{
			FormWindowState windowState = Element.WindowState;

			if ( ((windowState != FormWindowState.Maximized) && Element.WindowStateSupported(FormWindowState.Maximized))
			     || ((windowState != FormWindowState.Minimized) && Element.WindowStateSupported(FormWindowState.Minimized))
			     || ((windowState != FormWindowState.Normal) && Element.WindowStateSupported(FormWindowState.Normal)) )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Cycles Minimized to Normal, Normal to Maximized and Maximized to Normal without checking
		/// WindowStateSupported; the setter on the element decides what follows.
		/// </summary>
		internal void RestoreWindowState()
		{
			FormWindowState windowState = Element.WindowState;

			switch ( windowState )
			{
				case FormWindowState.Minimized:
					Element.WindowState = FormWindowState.Normal;
					break;

				case FormWindowState.Normal:
					Element.WindowState = FormWindowState.Maximized;
					break;

				case FormWindowState.Maximized:
					Element.WindowState = FormWindowState.Normal;
					break;
			}
		}

		/// <summary>
		/// Minimized goes to Normal through RestoreWindowState; any other state becomes Minimized.
		/// </summary>
		internal void ToggleMinimized()
		{
			FormWindowState windowState = Element.WindowState;

			switch ( windowState )
			{
				case FormWindowState.Minimized:
					RestoreWindowState();
					break;

				default:
					Element.WindowState = FormWindowState.Minimized;
					break;
			}
		}

		/// <summary>
		/// Maximized goes back to Normal through RestoreWindowState; any other state becomes
		/// Maximized.
		/// </summary>
		internal void ToggleMaximized()
		{
			FormWindowState windowState = Element.WindowState;

			switch ( windowState )
			{
				case FormWindowState.Maximized:
					RestoreWindowState();
					break;

				default:
					Element.WindowState = FormWindowState.Maximized;
					break;
			}
		}

		/// <summary>
		/// Only Maximized goes to Minimized; Minimized and Normal both become Maximized.
		/// </summary>
		internal void ToggleBetweenMinimizedAndMaximized()
		{
			FormWindowState windowState = Element.WindowState;

			switch ( windowState )
			{
				case FormWindowState.Maximized:
					Element.WindowState = FormWindowState.Minimized;
					break;

				default:
					Element.WindowState = FormWindowState.Maximized;
					break;
			}
		}

		/// <summary>
		/// Checks, in order, the status icon, minimize, maximize, the visible close button and the
		/// name label, and returns null outside them. The status icon may also return null when it
		/// has no image. A disabled button yields a tooltip with no text. The minimize and maximize
		/// texts both show the ToggleMaximizeKeys shortcut.
		/// </summary>
		internal ToolTipData GetToolTipData(MouseEventArgs e)
		{
			int x = e.X;
			int y = e.Y;
			ToolTipData toolTipData = null;

			if ( StatusIconBounds.Contains(x, y) )
			{
				toolTipData = GetStatusIconToolTipData();
			}
			else if ( MinimizeButtonBounds.Contains(x, y) )
			{
				toolTipData = new ToolTipData();

				if ( Element.WindowState == FormWindowState.Minimized )
				{
					if ( _RestoreButtonEnabled )
					{
						toolTipData.Text = "Restore";
					}
				}
				else
				{
					if ( _MinimizeButtonEnabled )
					{
						toolTipData.Text = "Minimize (" + GetToggleMaximizeKeysFriendly() + ")";
					}
				}
			}
			else if ( MaximizeButtonBounds.Contains(x, y) )
			{
				toolTipData = new ToolTipData();

				if ( Element.WindowState == FormWindowState.Maximized )
				{
					if ( _RestoreButtonEnabled )
					{
						toolTipData.Text = "Restore";
					}
				}
				else
				{
					if ( _MaximizeButtonEnabled )
					{
						toolTipData.Text = "Maximize (" + GetToggleMaximizeKeysFriendly() + ")";
					}
				}
			}
			else if ( CloseButtonBounds.Contains(x, y) && CloseButtonVisible )
			{
				toolTipData = new ToolTipData("Hide");
			}
			else if ( NameLabelBounds.Contains(x, y) )
			{
				toolTipData = new ToolTipData(Element.Description, Element.Name);
			}

			return toolTipData;
		}

		/// <summary>
		/// Two pixels either side of the element icon in the name label.
		/// </summary>
		private readonly static Padding NameLabelImageMargin = new Padding(2, 0, 2, 0);

		/// <summary>
		/// Text follows the same order as UpdateStatusIconImage. Read-only wins; otherwise a
		/// missing required value sets text that a validation result then overwrites. The modified
		/// note applies only when no other text was set. The title is the element name unless the
		/// validation result gives one. Example: a required value missing plus a Warning gives
		/// "Warning: " and the message.
		/// </summary>
		private ToolTipData GetStatusIconToolTipData()
		{
			if ( StatusIconImage == null )
			{
				return null;
			}

			ToolTipData toolTipData = new ToolTipData();
			// Shorter delay than the default so status details appear quickly.
			toolTipData.Delay = 100;

			if ( Element != null )
			{
				toolTipData.Title = Element.Name;

				if ( Element.ReadOnly )
				{
					toolTipData.Text = "Value is read only";
					toolTipData.Icon = ToolTipIcon.Info;
				}
				else
				{
					if ( Element.ValueRequired && !Element.EditorValueExists )
					{
						toolTipData.Text = "Value is required";
						toolTipData.Icon = ToolTipIcon.Info;
					}

					ValidationResult validationResult = Element.ValidateEditorValue();

					if ( validationResult != null )
					{
						if ( validationResult.Title != null )
						{
							toolTipData.Title = validationResult.Title;
						}

						switch ( validationResult.Type )
						{
							case ValidationResultType.Error:
								toolTipData.Text = "Value is invalid: " + validationResult.Message;
								toolTipData.Icon = ToolTipIcon.Error;
								break;

							case ValidationResultType.Warning:
								toolTipData.Text = "Warning: " + validationResult.Message;
								toolTipData.Icon = ToolTipIcon.Warning;
								break;

							case ValidationResultType.Information:
								toolTipData.Text = validationResult.Message;
								toolTipData.Icon = ToolTipIcon.Info;
								break;
						}
					}
				}

				if ( toolTipData.Text == null )
				{
					if ( Parent.ElementModifiedStatusIconVisible && Element.Modified )
					{
						toolTipData.Text = "Value has been edited since the last save";
						toolTipData.Icon = ToolTipIcon.Info;
					}
				}
			}

			return toolTipData;
		}

		private void OnMinimizeButtonClick(MouseEventArgs e)
		{
			// The state changes before subscribers are notified, so handlers see the new window
			// state.
			ToggleMinimized();

			if ( MinimizeButtonClick != null )
			{
				MinimizeButtonClick(this, e);
			}
		}

		private void OnMaximizeButtonClick(MouseEventArgs e)
		{
			ToggleMaximized();

			if ( MaximizeButtonClick != null )
			{
				MaximizeButtonClick(this, e);
			}
		}

		private void OnCloseButtonClick(MouseEventArgs e)
		{
			if ( CloseButtonClick != null )
			{
				CloseButtonClick(this, e);
			}
		}

		private void OnStatusIconClick(MouseEventArgs e)
		{
			if ( StatusIconClick != null )
			{
				StatusIconClick(this, e);
			}
		}

		/// <summary>
		/// Picks one status image: read-only, else required-but-empty, then overwritten by any
		/// error, warning or information result. The modified image applies only when nothing else
		/// applies and the parent shows it. Example: an empty required value with an Error result
		/// shows the invalid image.
		/// </summary>
		private void UpdateStatusIconImage()
		{
			// A nested call made while this one runs, for example from an element event raised
			// during it, returns at once.
			if ( _UpdatingStatusIconImage )
			{
				return;
			}

			_UpdatingStatusIconImage = true;

			Image image = null;

			if ( Element != null )
			{
				if ( Element.ReadOnly )
				{
					image = FormViewElementsControl.ReadOnlyStatusImage;
				}
				else
				{
					if ( Element.ValueRequired && !Element.EditorValueExists )
					{
						image = FormViewElementsControl.RequiredValueStatusImage;
					}

					ValidationResult validationResult = Element.ValidateEditorValue();

					if ( validationResult != null )
					{
						switch ( validationResult.Type )
						{
							case ValidationResultType.Error:
								image = FormViewElementsControl.InvalidStatusImage;
								break;

							case ValidationResultType.Warning:
								image = FormViewElementsControl.WarningStatusImage;
								break;

							case ValidationResultType.Information:
								image = FormViewElementsControl.InformationStatusImage;
								break;
						}
					}
				}

				if ( image == null )
				{
					if ( Parent.ElementModifiedStatusIconVisible && Element.Modified )
					{
						image = FormViewElementsControl.ModifiedStatusImage;
					}
				}
			}

			// The setter repaints the icon only if the image reference changed.
			StatusIconImage = image;
			_UpdatingStatusIconImage = false;
		}

		private void Element_ActiveChanged(Object sender, EventArgs e)
		{
			// Repaints the whole frame, since colours, images and the label font all depend on
			// Active.
			Parent.Invalidate(Bounds);

			// Moves focus into the editor when activation came from the frame; Element_EditorEnter
			// covers the reverse path. Focus is requested only if the editor lacks it, so the two
			// handlers don't loop.
			if ( Element.Active )
			{
				var editor = Element.CurrentEditor;
				var containsFocus = editor.ContainsFocus;

				if ( !containsFocus )
				{
					editor.Focus();
				}
			}
		}

		private void Element_WindowStateChanged(Object sender, WindowStateChangedEventArgs e)
		{
			// The Normal height is cached before the swap so PreferredHeight keeps the restored
			// size while minimized or maximized.
			if ( e.OldWindowState == FormWindowState.Normal )
			{
				WindowStateNormalEditorHeight = Element.GetWindowStateEditor(FormWindowState.Normal).Height;
			}

			Control oldEditor = Element.GetWindowStateEditor(e.OldWindowState);
			Control newEditor = Element.GetWindowStateEditor(e.NewWindowState);
			Parent.SuspendLayout();

			// The new editor takes the old one's location and z-order slot: Add appends it,
			// SetChildIndex moves it to the old index and pushes the old editor to index + 1,
			// which RemoveAt then drops. Focus moves across before the old editor is hidden so it
			// stays in the element. Nothing is swapped if the old editor is not a child of the
			// parent.
			if ( (object)oldEditor != (object)newEditor )
			{
				if ( oldEditor != null && Parent.Controls.Contains(oldEditor) )
				{
					var containsFocus = oldEditor.ContainsFocus;
					int controlChildIndex = Parent.Controls.GetChildIndex(oldEditor);
					newEditor.Location = oldEditor.Location;
					Parent.Controls.Add(newEditor);
					Parent.Controls.SetChildIndex(newEditor, controlChildIndex);
					newEditor.Visible = true;

					if ( containsFocus )
					{
						newEditor.Focus();
					}

					oldEditor.Visible = false;
					Parent.Controls.RemoveAt(controlChildIndex + 1);
				}
			}

			// Layout is suspended for the swap and then forced, with an immediate repaint, so the
			// frame matches the new state at once.
			Parent.ResumeLayout(true);
			Parent.PerformLayout();
			Parent.Refresh();
		}

		private void Element_ModifiedChanged(Object sender, EventArgs e)
		{
			UpdateStatusIconImage();
		}

		private void Element_EditorValueChanged(Object sender, EventArgs e)
		{
			UpdateStatusIconImage();
		}

		private void Element_EditorValueProgrammaticallyChanged(Object sender, EventArgs e)
		{
			UpdateStatusIconImage();
		}

		private void Element_EditorValidationResultChanged(Object sender, EventArgs e)
		{
			UpdateStatusIconImage();
		}

		private void Element_EditorEnter(Object sender, EventArgs e)
		{
			Element.Active = true;
		}

		/// <summary>
		/// Leaving the editor does not deactivate the element.
		/// </summary>
		private void Element_EditorLeave(Object sender, EventArgs e)
		{
		}

		private void Element_ValueLoaded(Object sender, EventArgs e)
		{
			UpdateStatusIconImage();
		}

		private void Element_ValueStored(Object sender, EventArgs e)
		{
			UpdateStatusIconImage();
		}

		private void Element_NameChanged(Object sender, EventArgs e)
		{
			// Only the label rectangle is repainted for name and icon changes.
			Parent.Invalidate(NameLabelBounds);
		}

		private void Element_IconChanged(Object sender, EventArgs e)
		{
			Parent.Invalidate(NameLabelBounds);
		}

		private void Element_ValueRequiredChanged(Object sender, EventArgs e)
		{
			UpdateStatusIconImage();
		}

		private void Element_ReadOnlyChanged(Object sender, EventArgs e)
		{
			UpdateStatusIconImage();
		}

		private void Element_Disposed(Object sender, EventArgs e)
		{
			// Goes through the Element setter, which unsubscribes from the disposed element and
			// clears the status icon.
			Element = null;
		}

		private String GetToggleMaximizeKeysFriendly()
		{
			// Uses the standard Keys converter to produce the display text of the key combination.
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(Keys));
			return converter.ConvertToString(FormViewElementsControl.ToggleMaximizeKeys);
		}

		private FormViewElementsControl _Parent;
		private IFormViewElement _Element;
		private Image _StatusIconImage;
		private Rectangle _Bounds;
		private int _WindowStateNormalEditorHeight;
		/// <summary>
		/// Set to true whenever an element is attached; the Visible setter changes it.
		/// </summary>
		private bool _Visible;
		private bool _MinimizeButtonActive;
		private bool _MaximizeButtonActive;
		private bool _CloseButtonActive;
		private bool _MinimizeButtonEnabled;
		private bool _RestoreButtonEnabled;
		private bool _MaximizeButtonEnabled;
		/// <summary>
		/// Reentrancy guard for UpdateStatusIconImage.
		/// </summary>
		private bool _UpdatingStatusIconImage;

		private const int InactiveOuterBorderThickness = 1;
		private const int ActiveOuterBorderThickness = 2;
		private const int MaxOuterBorderThickness = 2;
		private const int InnerBorderThickness = 1;

		private const int TitleHeight = 18;

		private const int NameLabelLeft = 8;
		private const int NameLabelHeight = 16;
		private const int NameLabelTop = 3;

		private const int TitleButtonWidth = 11;
		private const int TitleButtonHeight = 11;
		private const int TitleButtonInnerMargin = 1;
		private const int TitleButtonOuterMargin = 3;
		private const int TitleButtonTop = 6;
		/// <summary>
		/// Room for three 11-pixel buttons on a 12-pixel pitch, starting 3 pixels
		/// (TitleButtonOuterMargin) inside the area.
		/// </summary>
		private const int TitleButtonAreaWidth = 43;

		private const int WindowStateMinimizedEditorHeight = 18;
		private const int WindowStateMinimizedEditorTop = 2;
		/// <summary>
		/// The editor begins 21 pixels down. With PreferredHeight's 23, this leaves a 2-pixel gap
		/// between the editor's bottom and the 7-pixel bottom strip.
		/// </summary>
		private const int WindowStateNormalEditorTop = 21;
		private const int BottomHeight = 7;

		private const int StatusIconWidth = 16;
		private const int StatusIconHeight = 16;
		private const int StatusIconLeftMargin = 4;
		private const int StatusIconTop = 3;

		/// <summary>
		/// Also the height of the title hit areas in every window state.
		/// </summary>
		private const int WindowStateMinimizedHeight = 22;
	}
}
