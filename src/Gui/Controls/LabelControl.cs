namespace Cytera.Mesa.Gui.Controls {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Cytera.Mesa.Gui.Util;

	/// <summary>
	/// The LabelControl class extends Control and implements alignment properties for
	/// for image and text.  Also provides properties to set the margins for the image
	/// and text.
	/// </summary>
	public class LabelControl : VirtualControl {
		public const TextFormatFlags DefaultTextFormat = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;

		private HorizontalAlignment _HorizontalAlignment;
		private VerticalAlignment _VerticalAlignment;
		private Padding _TextMargin;
		private Color _TextBackColor;
		private Image _Image;
		private Padding _ImageMargin;
		private Boolean _DrawImageShadow;
		private Boolean _DrawImageFaded;
		private Boolean _AutoSize;

		/// <summary>
		/// Lays out an optional image followed by text inside bounds. When the image is taller than
		/// the measured text, vertical placement follows the image and the text is centred on it;
		/// otherwise it follows the text and the image is centred on it.
		/// </summary>
		public static void PaintLabel( Graphics g, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, Rectangle bounds, String text, Padding textMargin, TextFormatFlags textFormat, Font font, Color foreColor, Color backColor, Color textBackColor, Image image, Padding imageMargin, Boolean enabled, Boolean drawImageShadow, Boolean drawImageFaded ) {
			Boolean hasImage = image != null;
			// Whitespace-only text counts as no text, so it takes no space and is not drawn.
			Boolean hasText = ( text != null && text.Trim().Length > 0 );

			if ( !hasImage ) {
				// Without an image its margins are ignored, so the text starts at the text margin
				// alone.
				imageMargin = Padding.Empty;
			}

			Int32 boundsX = bounds.X;
			Int32 boundsY = bounds.Y;
			Int32 boundsWidth = bounds.Width;
			Int32 boundsHeight = bounds.Height;

			Rectangle imageRect = new Rectangle( boundsX, boundsY, 0, 0 );
			Rectangle textRect = new Rectangle( boundsX, boundsY, 0, 0 );

			if ( hasImage ) {
				imageRect.Width = image.Width;
				imageRect.Height = image.Height;

				// Text gets the width left over beside the image:
				if ( hasText ) {
					// Example: bounds width 100, image 16 with margins 2 and 2, text margins 4 and
					// 4 leave 72 for text. Clamped at zero so a narrow label gets no negative
					// width.
					textRect.Width = Math.Max( 0, boundsWidth - ( imageMargin.Left + imageRect.Width + imageMargin.Right + textMargin.Left + textMargin.Right ) );
				}
			}
			// Else if there is Text
			else if ( hasText ) {
				textRect.Width = Math.Max( 0, boundsWidth - ( textMargin.Left + textMargin.Right ) );
			}

			if ( hasText ) {
				// Determine text height limit:
				textRect.Height = Math.Max( 0, boundsHeight - ( textMargin.Top + textMargin.Bottom ) );
			}

			Size textSize = new Size( 0, 0 );
			if ( hasText ) {
				textSize = TextRenderer.MeasureText( text, font, new Size( textRect.Width, textRect.Height ), textFormat );
			}

			switch ( horizontalAlignment ) {
				case HorizontalAlignment.Left:
					imageRect.X = boundsX + imageMargin.Left;
					break;
				case HorizontalAlignment.Center:
					// Centres image plus text as one block; the Max keeps the image from starting
					// left of its left margin when the block is wider than the bounds.
					imageRect.X = Math.Max( boundsX + imageMargin.Left, boundsX + ( boundsWidth - ( imageRect.Width + imageMargin.Right + textMargin.Left + textSize.Width ) ) / 2 );
					break;
				case HorizontalAlignment.Right:
					// Right alignment pushes the whole block against the right edge, still never
					// past the left image margin.
					imageRect.X = Math.Max( boundsX + imageMargin.Left, boundsX + ( boundsWidth - ( imageRect.Width + imageMargin.Right + textMargin.Left + textSize.Width + textMargin.Right ) ) );
					break;
			}
			// Text always follows the image, whatever the alignment; with no image its width and
			// margins are zero and text starts at the alignment point.
			textRect.X = imageRect.X + imageRect.Width + imageMargin.Right + textMargin.Left;

			// Compares against the measured height, not the available height, so a short single
			// line beside a tall icon follows the icon.
			if ( imageRect.Height > textSize.Height ) {
				// Align From Image Level...
				switch ( verticalAlignment ) {
					case VerticalAlignment.Top:
						imageRect.Y = boundsY + imageMargin.Top;
						break;
					case VerticalAlignment.Center:
						imageRect.Y = Math.Max( boundsY + imageMargin.Top, boundsY + ( boundsHeight - imageRect.Height ) / 2 );
						break;
					case VerticalAlignment.Bottom:
						imageRect.Y = Math.Max( boundsY + imageMargin.Top, boundsY + ( boundsHeight - ( imageRect.Height + imageMargin.Bottom ) ) );
						break;
				}
				// Align baseline with Image by offseting by half of text height
				textRect.Y = imageRect.Y + ( imageRect.Height - textSize.Height ) / 2;
			} else {
				// Align From Text Level...
				switch ( verticalAlignment ) {
					case VerticalAlignment.Top:
						textRect.Y = boundsY + textMargin.Top;
						break;
					case VerticalAlignment.Center:
						textRect.Y = Math.Max( boundsY + textMargin.Top, boundsY + ( boundsHeight - textSize.Height ) / 2 );
						break;
					case VerticalAlignment.Bottom:
						textRect.Y = Math.Max( boundsY + textMargin.Top, boundsY + ( boundsHeight - ( textSize.Height + textMargin.Bottom ) ) );
						break;
				}

				// Center image on the text
				imageRect.Y = textRect.Y + ( textSize.Height - imageRect.Height ) / 2;
			}

			if ( hasImage ) {
				ImageUtils.DrawImage( g, image, imageRect.X, imageRect.Y, imageRect.Width, imageRect.Height, drawImageShadow, enabled, drawImageFaded, backColor );
			}
			// Text squeezed to zero width is skipped rather than drawn into an empty rectangle.
			if ( hasText && textRect.Width > 0 ) {
				if ( enabled ) {
					TextRenderer.DrawText( g, text, font, textRect, foreColor, textFormat );
				} else {
					ControlPaint.DrawStringDisabled( g, text, font, backColor, textRect, textFormat );
				}
			}
		}

		/// <summary>
		/// Width is image plus text side by side; height is the taller of the two, each with its
		/// own vertical margins. The graphics argument is not used for measuring.
		/// </summary>
		public static SizeF GetPreferredLabelSize( Graphics g, String text, Padding textMargin, Font font, Image image, Padding imageMargin ) {
			Boolean hasImage = image != null;
			Boolean hasText = ( text != null && text.Trim().Length > 0 );

			SizeF imageSize = new SizeF( 0, 0 );
			SizeF textSize = new SizeF( 0, 0 );

			if ( hasImage ) {
				imageSize.Width = image.Width + imageMargin.Left + imageMargin.Right;
				imageSize.Height = image.Height;
			}
			if ( hasText ) {
				textSize = TextRenderer.MeasureText( text, font );
				textSize.Width += textMargin.Left + textMargin.Right;
			}

			SizeF size = new SizeF( imageSize.Width + textSize.Width, Math.Max( imageSize.Height + imageMargin.Top + imageMargin.Bottom, textSize.Height + textMargin.Top + textMargin.Bottom ) );
			return size;
		}

		public LabelControl() : this( null, null ) {
		}

		public LabelControl( String text ) : this( text, null ) {
		}

		public LabelControl( Image image ) : this( null, image ) {
		}

		public LabelControl( String text, Image image ) {
			Text = text;
			_Image = image;
			_DrawImageShadow = false;
			_DrawImageFaded = false;
			_HorizontalAlignment = HorizontalAlignment.Left;
			_VerticalAlignment = VerticalAlignment.Center;
		}

		public LabelControl( String text, Image image, String toolTipText ) : this( text, image ) {
			ToolTipText = toolTipText;
		}

		/// <summary>
		/// The Image property gets and sets the image to be displayed on the label.
		/// </summary>
		/// <remarks>
		/// When an image is set and there is a text lable specified, the text will
		/// inherit a left-oriented justified layout.
		/// 
		/// The default value is null or no image.
		/// </remarks>
		[Category( "Appearance" )]
		public virtual Image Image {
			get { return _Image; }
			set {
				if ( _Image != value ) {
					_Image = value;
					Invalidate();
					OnImageChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// The ImageMargin property gets and sets the margin around the image on the label.
		/// </summary>
		[Category( "Appearance" )]
		[DefaultValue( typeof( Padding ), "0, 0, 0, 0" )]
		[Description( "Image Margin." )]
		[EditorBrowsable( EditorBrowsableState.Always )]
		[Browsable( true )]
		public virtual Padding ImageMargin {
			get { return _ImageMargin; }
			set {
				_ImageMargin = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The DrawImageShadow property gets or sets whether a shadow is drawn behind the image.
		/// </summary>
		[Category( "Appearance" )]
		public virtual bool DrawImageShadow {
			get { return _DrawImageShadow; }
			set {
				if ( _DrawImageShadow != value ) {
					_DrawImageShadow = value;
					Invalidate();
					OnDrawImageShadowChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// The DrawImageFaded property gets or sets whether the image is drawn faded.
		/// </summary>
		[Category( "Appearance" )]
		public virtual bool DrawImageFaded {
			get { return _DrawImageFaded; }
			set {
				if ( _DrawImageFaded != value ) {
					_DrawImageFaded = value;
					Invalidate();
					OnDrawImageFadedChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// The HorizontalAlignment property gets or sets the horizontal alignment of the text
		/// or image displayed on this label.
		/// </summary>
		/// <remarks>
		/// Uses three modes of horizontal alignment including Left, Center, and Right.
		/// The default mode is Left.
		/// 
		/// The actual alignment displayed will depending on interactions with the
		/// padding or margins.
		/// </remarks>
		[Category( "Appearance" )]
		[DefaultValue( HorizontalAlignment.Left )]
		[EditorBrowsable( EditorBrowsableState.Always )]
		[Browsable( true )]
		public virtual HorizontalAlignment HorizontalAlignment {
			get { return _HorizontalAlignment; }
			set {
				_HorizontalAlignment = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The VerticalAlignment property gets or sets the vertical alignment of the text
		/// or image displayed on this label.
		/// </summary>
		/// <remarks>
		/// Uses three modes of vertical alignment including Top, Center, and Bottom.
		/// The default mode is Center.
		/// 
		/// The actual alignment displayed will depending on the size of the label and its text
		/// interactions with the padding or margins.
		/// </remarks>
		[Category( "Appearance" )]
		[DefaultValue( VerticalAlignment.Center )]
		[EditorBrowsable( EditorBrowsableState.Always )]
		[Browsable( true )]
		public virtual VerticalAlignment VerticalAlignment {
			get { return _VerticalAlignment; }
			set {
				_VerticalAlignment = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the text associated with this control.
		/// </summary>
		///
		/// <value>
		/// A String that contains the text associated with this control.  The
		/// defauf is null.
		/// </value>
		public override String Text {
			get { return base.Text; }
			set {
				base.Text = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The TextMargin property gets or sets the padding of the text on the label.
		/// </summary>
		[DefaultValue( typeof( Padding ), "0, 0, 0, 0" )]
		[Category( "Appearance" )]
		[Description( "Text Margin." )]
		[EditorBrowsable( EditorBrowsableState.Always )]
		[Browsable( true )]
		public virtual Padding TextMargin {
			get { return _TextMargin; }
			set {
				_TextMargin = value;
				Invalidate();
			}
		}

		public virtual Color TextBackColor {
			get {
				// Falls back through own colour, control back colour, parent back colour, then the
				// system control colour.
				if ( _TextBackColor != Color.Empty ) {
					return _TextBackColor;
				}
				if ( BackColor != Color.Empty ) {
					return BackColor;
				}
				if ( Parent != null ) {
					return Parent.BackColor;
				}
				return SystemColors.Control;
			}
			set {
				if ( _TextBackColor != value ) {
					_TextBackColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Only measured once the parent has a window handle; before that the current size is
		/// returned unchanged. The extra 1 pixel on each axis covers truncating the fractional size
		/// to whole pixels.
		/// </summary>
		public virtual Size PreferredSize {
			get {
				if ( Parent != null && Parent.IsHandleCreated ) {
					Graphics g = Parent.CreateGraphics();
					SizeF labelSize = (SizeF)Size;
					try {
						labelSize = GetPreferredLabelSize( g, Text, TextMargin, Font, Image, ImageMargin );
					} catch ( Exception ex ) {
						Console.WriteLine( ex );
					}
					g.Dispose();

					Border border = Border;
					return new Size( (Int32)labelSize.Width + border.Left + border.Right + 1, (Int32)labelSize.Height + border.Top + border.Bottom + 1 );
				} else {
					return Size;
				}
			}
		}

		public virtual Boolean AutoSize {
			get { return _AutoSize; }
			set {
				if ( _AutoSize != value ) {
					_AutoSize = value;
					DoAutoSize();
				}
			}
		}

		public override Control Parent {
			get { return base.Parent; }
			set {
				// Moves the handle-created subscription to the new parent so auto-size reruns once
				// that parent can measure text.
				if ( Parent != null ) {
					Parent.HandleCreated -= new EventHandler( Parent_HandleCreated );
				}
				base.Parent = value;
				if ( value != null ) {
					value.HandleCreated += new EventHandler( Parent_HandleCreated );
				}
				DoAutoSize();
			}
		}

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

		protected virtual Boolean PaintedEnabledState {
			get { return Enabled; }
		}

		public event EventHandler ImageChanged;
		public event EventHandler DrawImageShadowChanged;
		public event EventHandler DrawImageFadedChanged;

		public void ResetImage() {
			Image = null;
		}

		/// <summary>
		/// Every repaint request also re-applies auto-size, so any property change that invalidates
		/// can resize the label.
		/// </summary>
		public override void Invalidate() {
			DoAutoSize();
			base.Invalidate();
		}

		protected virtual void OnImageChanged( EventArgs e ) {
			if ( ImageChanged != null ) {
				ImageChanged( this, e );
			}
		}

		protected virtual void OnDrawImageShadowChanged( EventArgs e ) {
			if ( DrawImageShadowChanged != null ) {
				DrawImageShadowChanged( this, e );
			}
		}

		protected virtual void OnDrawImageFadedChanged( EventArgs e ) {
			if ( DrawImageFadedChanged != null ) {
				DrawImageFadedChanged( this, e );
			}
		}

		protected override void OnEnabledChanged( EventArgs e ) {
			base.OnEnabledChanged( e );
			Invalidate();
		}

		protected override void OnPaint( PaintEventArgs e ) {
			// Painting waits for a parent with a handle and a font; otherwise only the base
			// painting runs.
			if ( Parent == null || !Parent.IsHandleCreated || ( Text != null && Font == null ) ) {
				base.OnPaint( e );
				return;
			}
			try {
				// Lays out within the clip rectangle, so the layout depends on the area being
				// repainted.
				PaintLabel( e.Graphics, HorizontalAlignment, VerticalAlignment, e.ClipRectangle, Text, TextMargin, DefaultTextFormat, Font, ForeColor, BackColor, TextBackColor, Image, ImageMargin, PaintedEnabledState, DrawImageShadow, DrawImageFaded );
			} catch ( Exception ex ) {
				Console.WriteLine( ex );
			}
			base.OnPaint( e );
		}

		protected virtual void DoAutoSize() {
			if ( AutoSize && Parent != null ) {
				Size = PreferredSize;
			}
		}

		private void Parent_HandleCreated( Object sender, EventArgs e ) {
			DoAutoSize();
		}
	}
}
