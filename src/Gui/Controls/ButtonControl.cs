/*
 * Switches the colors, border and image the base label paints between a checked, an active (hover)
 * and an inactive set, chosen in one place, UpdateDisplay. Most setters that change a look, and
 * the Active, Checkable and Checked flags, call UpdateDisplay after storing their value. The mouse
 * overrides drive IsMouseActive and IsMouseDown, and a click toggles Checked when Checkable is
 * set. A default active image is built from the inactive image through ImageUtils; the control
 * owns it and disposes it when it is replaced or when the control is disposed.
 */
namespace Cytera.Mesa.Gui.Controls {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Cytera.Mesa.Gui.Util;

	/// <summary>
	/// The ButtonControl class extends LabelControl with hover, pressed and checked
	/// display states, each with its own colors, border and image.
	/// </summary>
	public class ButtonControl : LabelControl {
		private Boolean _Active;
		private Boolean _Checkable;
		private Boolean _Checked;
		private Boolean _DifferentiateDoubleClick;

		/// <summary>
		/// Mouse-driven state, kept apart from the Active property set in code; UpdateDisplay
		/// treats Active or IsMouseActive alike when choosing the hover look.
		/// </summary>
		private Boolean _IsMouseDown;
		private Boolean _IsMouseActive;

		private Color _InactiveBackColor;
		private Color _InactiveForeColor;
		private Border _InactiveBorder;
		private Image _InactiveImage;

		private Color _ActiveBackColor;
		private Color _ActiveForeColor;
		private Border _ActiveBorder;
		private Image _ActiveImage;
		/// <summary>
		/// The only image this class creates, and the only one it disposes; _ActiveImage is
		/// compared to it by reference to tell whether the active image is still the generated one.
		/// </summary>
		private Image _DefaultActiveImage;

		private Color _CheckedBackColor;
		private Color _CheckedForeColor;
		private Border _CheckedBorder;
		private Image _CheckedImage;

		private Boolean _DrawImageShadowWhenActive;

		public ButtonControl() : this( null, null ) {
		}

		public ButtonControl( String text ) : this( text, null ) {
		}

		public ButtonControl( Image image ) : this( null, image ) {
		}

		public ButtonControl( String text, Image image ) : base( text, image ) {
			HorizontalAlignment = HorizontalAlignment.Center;
			// A null or empty text gives 24x22 and any other text gives 100x22, so a text of a
			// single space still gets the wide size.
			if ( text == null || text.Length == 0 ) {
				Size = new Size( 24, 22 );
			} else {
				Size = new Size( 100, 22 );
			}
			// The inactive border is built with Color.Empty, while the active and checked states
			// share one Border instance.
			_InactiveBorder = new Border( 1, Color.Empty );
			Border defaultBorder = new Border( 1, SystemColors.ControlDark );
			_ActiveBorder = defaultBorder;
			_CheckedBorder = defaultBorder;

			_ActiveBackColor = SystemColors.ControlLight;
			_CheckedBackColor = SystemColors.ControlLightLight;

			if ( image != null ) {
				// With no image, _DefaultActiveImage stays null, so _ActiveImage is null and the
				// ActiveImage getter falls back to Image.
				_DefaultActiveImage = ImageUtils.CreateActiveImage( image );
			}
			_InactiveImage = image;
			_ActiveImage = _DefaultActiveImage;
			_CheckedImage = image;

			// Set before the first UpdateDisplay so that the first state computation already sees
			// the shadow flag as true.
			DrawImageShadowWhenActive = true;

			UpdateDisplay();
		}

		/// <summary>
		/// Whether the mouse is in some activate state, normally hovering over the button.
		/// </summary>
		/// <example>
		/// Does not need to have mouse down.
		/// </example>
		public virtual Boolean Active {
			get { return _Active; }
			set {
				if ( _Active != value ) {
					_Active = value;
					UpdateDisplay();
					OnActiveChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Whether the button holds a check, similar to a checkbox.
		/// </summary>
		/// <example>
		/// Does not need to have mouse down or the cursor over the button.
		/// </example>
		public virtual Boolean Checkable {
			get { return _Checkable; }
			set {
				if ( _Checkable != value ) {
					_Checkable = value;
					UpdateDisplay();
					OnCheckableChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Whether the button is currently holding its' checked status.
		/// </summary>
		/// <example>
		/// Though normally determined by mouse click via OnClick method.
		/// Does not need to have mouse down or the cursor over the button.
		/// </example>
		public virtual Boolean Checked {
			get { return _Checked; }
			set {
				if ( _Checked != value ) {
					_Checked = value;
					UpdateDisplay();
					OnCheckedChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Whether to trigger on double-click or false (default) to trigger
		/// with both single clicks or double clicks.
		/// </summary>
		/// <example>
		/// Does not need to have mouse down or the cursor over the button.
		/// </example>
		public virtual Boolean DifferentiateDoubleClick {
			get { return _DifferentiateDoubleClick; }
			set { _DifferentiateDoubleClick = value; }
		}

		public virtual Color InactiveBackColor {
			get {
				// Color.Empty means unset: the value falls back to the parent's color, then to a
				// system color; because the result depends on Parent, OnParentChanged reruns
				// UpdateDisplay.
				if ( _InactiveBackColor != Color.Empty ) {
					return _InactiveBackColor;
				}
				if ( Parent != null ) {
					return Parent.BackColor;
				}
				return SystemColors.Control;
			}
			set {
				if ( _InactiveBackColor != value ) {
					_InactiveBackColor = value;
					UpdateDisplay();
				}
			}
		}

		public virtual Color InactiveForeColor {
			get {
				if ( _InactiveForeColor != Color.Empty ) {
					return _InactiveForeColor;
				}
				if ( Parent != null ) {
					return Parent.ForeColor;
				}
				return SystemColors.ControlText;
			}
			set {
				if ( _InactiveForeColor != value ) {
					_InactiveForeColor = value;
					UpdateDisplay();
				}
			}
		}

		public virtual Image InactiveImage {
			get { 
				if ( _InactiveImage != null ) {
					return _InactiveImage;
				}
				// The fallback is the label's current Image, which UpdateDisplay itself reassigns
				// on each state change.
				return Image;
			}
			set {
				if ( _InactiveImage != value ) {
					_InactiveImage = value;
					// Writes Image directly as well, so the label changes at once; UpdateDisplay
					// below may then replace it with the image for the current state.
					Image = value;
					if ( _InactiveImage != null ) {
						// Regenerates only when there is no active image or it is still the
						// generated one, so an image a caller gave to ActiveImage is kept; the old
						// generated image is disposed before the new one is made.
						if ( _ActiveImage == null || _ActiveImage == _DefaultActiveImage ) {
							// Generate new default graphic
							if ( _DefaultActiveImage != null ) {
								_DefaultActiveImage.Dispose();
								_DefaultActiveImage = null;
							}
							_DefaultActiveImage = ImageUtils.CreateActiveImage( _InactiveImage );
							_ActiveImage = _DefaultActiveImage;
						}
					}
					UpdateDisplay();
				}
			}
		}

		public virtual Border InactiveBorder {
			get { return _InactiveBorder; }
			set {
				// Border setters do not compare against the old value, so each assignment redraws.
				_InactiveBorder = value;
				UpdateDisplay();
			}
		}

		public virtual Color ActiveBackColor {
			get {
				if ( _ActiveBackColor != Color.Empty ) {
					return _ActiveBackColor;
				}
				if ( Parent != null ) {
					return Parent.BackColor;
				}
				// The constructor sets ActiveBackColor to ControlLight, so this parent or system
				// fallback applies only after the property is set to Color.Empty.
				return SystemColors.InactiveCaptionText;
			}
			set {
				if ( _ActiveBackColor != value ) {
					_ActiveBackColor = value;
					UpdateDisplay();
				}
			}
		}

		public virtual Color ActiveForeColor {
			get {
				if ( _ActiveForeColor != Color.Empty ) {
					return _ActiveForeColor;
				}
				if ( Parent != null ) {
					return Parent.ForeColor;
				}
				return SystemColors.ControlText;
			}
			set {
				if ( _ActiveForeColor != value ) {
					_ActiveForeColor = value;
					UpdateDisplay();
				}
			}
		}
		public virtual Image ActiveImage {
			get { 
				if ( _ActiveImage != null ) {
					return _ActiveImage;
				}
				return Image;
			}
			set {
				if ( _ActiveImage != value ) {
					// Any new active image, null included, disposes the generated default; after
					// setting null, the getter falls back to Image.
					if ( _DefaultActiveImage != null ) {
						_DefaultActiveImage.Dispose();
						_DefaultActiveImage = null;
					}
					_ActiveImage = value;
					UpdateDisplay();
				}
			}
		}

		public virtual Border ActiveBorder {
			get { return _ActiveBorder; }
			set {
				_ActiveBorder = value;
				UpdateDisplay();
			}
		}

		public virtual Color CheckedBackColor {
			get {
				if ( _CheckedBackColor != Color.Empty ) {
					return _CheckedBackColor;
				}
				if ( Parent != null ) {
					return Parent.BackColor;
				}
				return SystemColors.InactiveCaptionText;
			}
			set {
				if ( _CheckedBackColor != value ) {
					_CheckedBackColor = value;
					UpdateDisplay();
				}
			}
		}

		public virtual Color CheckedForeColor {
			get {
				if ( _CheckedForeColor != Color.Empty ) {
					return _CheckedForeColor;
				}
				if ( Parent != null ) {
					return Parent.ForeColor;
				}
				return SystemColors.ControlText;
			}
			set {
				if ( _CheckedForeColor != value ) {
					_CheckedForeColor = value;
					UpdateDisplay();
				}
			}
		}

		public virtual Image CheckedImage {
			get { 
				if ( _CheckedImage != null ) {
					return _CheckedImage;
				}
				// Falls back to InactiveImage rather than Image; the constructor copies the
				// constructor image here, so the fallback applies only when that image was null or
				// CheckedImage was later cleared.
				return InactiveImage;
			}
			set {
				if ( _CheckedImage != value ) {
					_CheckedImage = value;
					UpdateDisplay();
				}
			}
		}

		public virtual Border CheckedBorder {
			get { return _CheckedBorder; }
			set {
				_CheckedBorder = value;
				UpdateDisplay();
			}
		}

		/// <summary>
		/// Matches the Center that the constructor sets, in place of the Left default of the base
		/// label.
		/// </summary>
		[DefaultValue( HorizontalAlignment.Center )]
		public override HorizontalAlignment HorizontalAlignment {
			get { return base.HorizontalAlignment; }
			set { base.HorizontalAlignment = value; }
		}

		/// <summary>
		/// Hidden from the designer because UpdateDisplay overwrites BackColor, ForeColor and
		/// Border from the state properties; a value set here directly lasts only until the next
		/// UpdateDisplay.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public override Color BackColor {
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public override Color ForeColor {
			get { return base.ForeColor; }
			set { base.ForeColor = value; }
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public override Border Border {
			get { return base.Border; }
			set { base.Border = value; }
		}

		/// <summary>
		/// Determines whether the button image has a shadow while the button is active
		/// and not pressed. Shadow will only be in effect while enabled.
		/// </summary>
		public virtual Boolean DrawImageShadowWhenActive {
			get { return _DrawImageShadowWhenActive; }
			// Does not call UpdateDisplay, so a change shows only at the next state update.
			set { _DrawImageShadowWhenActive = value; }
		}

		protected Boolean IsMouseDown {
			get { return _IsMouseDown; }
			// Does not redraw by itself; OnMouseDown and OnMouseUp call UpdateDisplay right after
			// setting it.
			set { _IsMouseDown = value; }
		}

		protected Boolean IsMouseActive {
			get { return _IsMouseActive; }
			set {
				if ( _IsMouseActive != value ) {
					_IsMouseActive = value;
					UpdateDisplay();
				}
			}
		}

		public event EventHandler ActiveChanged;
		public event EventHandler CheckableChanged;
		public event EventHandler CheckedChanged;

		protected virtual void OnActiveChanged( EventArgs e ) {
			if ( ActiveChanged != null ) {
				ActiveChanged( this, e );
			}
		}

		protected virtual void OnCheckableChanged( EventArgs e ) {
			if ( CheckableChanged != null ) {
				CheckableChanged( this, e );
			}
		}

		protected virtual void OnCheckedChanged( EventArgs e ) {
			if ( CheckedChanged != null ) {
				CheckedChanged( this, e );
			}
		}

		protected override void OnMouseEnter( EventArgs e ) {
			IsMouseActive = true;
			base.OnMouseEnter( e );
		}

		protected override void OnMouseMove( MouseEventArgs e ) {
			// Setting it again on each move restores the hover look after OnClick or a disable has
			// cleared it while the cursor is still over the button.
			IsMouseActive = true;
			base.OnMouseMove( e );
		}

		protected override void OnMouseLeave( EventArgs e ) {
			IsMouseActive = false;
			base.OnMouseLeave( e );
		}

		protected override void OnMouseDown( MouseEventArgs e ) {
			IsMouseDown = true;
			UpdateDisplay();
			base.OnMouseDown( e );
		}

		protected override void OnMouseUp( MouseEventArgs e ) {
			IsMouseDown = false;
			UpdateDisplay();
			base.OnMouseUp( e );
		}

		protected override void OnClick( EventArgs e ) {
			if ( Checkable ) {
				// Toggled before base.OnClick, so CheckedChanged fires first and Click handlers
				// already see the new Checked value.
				Checked = !Checked;
			}
			// Clears the hover look after a click; the setter runs UpdateDisplay, and the next
			// mouse move sets it back.
			IsMouseActive = false;
			base.OnClick( e );
		}

		protected override void OnDoubleClick( EventArgs e ) {
			// Support difference or equal.
			if ( DifferentiateDoubleClick ) {
				base.OnDoubleClick( e );
				return;
			}
			OnClick( e );
		}

		protected override void OnParentChanged( EventArgs e ) {
			base.OnParentChanged( e );
			UpdateDisplay();
		}

		protected override void OnEnabledChanged( EventArgs e ) {
			base.OnEnabledChanged( e );
			// Disabling clears hover, pressed and Active, and the Active setter raises
			// ActiveChanged; enabling again restores none of them.
			if ( !Enabled ) {
				IsMouseActive = false;
				IsMouseDown = false;
				Active = false;
			}
			UpdateDisplay();
		}

		protected virtual void UpdateDisplay() {
			Boolean suspend = false;
			// The suspend flag records whether this call began the suspension, so when
			// UpdateDisplay runs under a suspension already in place, only the call that began it
			// resumes.
			if ( !InvalidateSuspended ) {
				SuspendInvalidate();
				suspend = true;
			}
			Boolean drawImageShadow = false;
			// Checked wins over active, and active over inactive. The checked branch ignores
			// Enabled, and while hovered it takes the active colors but keeps the checked border
			// and image. For example, Checkable, Checked and hovered gives ActiveBackColor,
			// ActiveForeColor, CheckedBorder, CheckedImage and no shadow.
			if ( Checkable && Checked ) {
				if ( Active || IsMouseActive ) {
					BackColor = ActiveBackColor;
					ForeColor = ActiveForeColor;
				} else {
					BackColor = CheckedBackColor;
					ForeColor = CheckedForeColor;
				}
				// CheckedColor, while Checkable and Checked
				Border = CheckedBorder;
				Image = CheckedImage;
			} else if ( ( Active || IsMouseActive ) && Enabled ) {
				// Active color
				BackColor = ActiveBackColor;
				ForeColor = ActiveForeColor;
				Border = ActiveBorder;
				// While pressed, the inactive image is shown with no shadow; the shadow applies
				// only when active, enabled, unpressed and not checked.
				if ( IsMouseDown ) {
					Image = InactiveImage;
				} else {
					Image = ActiveImage;
					drawImageShadow = DrawImageShadowWhenActive;
				}
			} else {
				// Inactive Color
				BackColor = InactiveBackColor;
				ForeColor = InactiveForeColor;
				Border = InactiveBorder;
				Image = InactiveImage;
			}
			// Assigned once after the branches, so every path other than hovered and unpressed
			// clears the shadow.
			DrawImageShadow = drawImageShadow;
			if ( suspend ) {
				ResumeInvalidate( true );
			}
		}

		protected override void DisposeManagedResources() {
			// Disposes only the generated image; images passed in by callers are not disposed
			// here.
			if ( _DefaultActiveImage != null ) {
				_DefaultActiveImage.Dispose();
				_DefaultActiveImage = null;
			}
			base.DisposeManagedResources();
		}
	}
}
