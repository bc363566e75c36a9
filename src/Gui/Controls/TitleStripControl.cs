/*
 * Draws a window-style caption strip: a title label that takes up the spare width, followed by a
 * down-arrow button, a maximize/restore button and a close button, all added to the strip's
 * VirtualControls. The Active flag chooses between two appearance sets (back color, fore color,
 * border, font and per-button images). UpdateActiveState and UpdateTitleFont apply the chosen set
 * to the strip and its buttons whenever one of their inputs changes. State tracks Normal or
 * Maximized and swaps the maximize button's tooltip and images. Every mouse-down, click or
 * double-click on the strip or a button first sets Active true, then toggles State or raises an
 * event for subscribers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls
{
	public class TitleStripControl : StripControl
	{
		private LabelControl _TitleLabel;
		private ButtonControl _DownArrowButton;
		private ButtonControl _MaximizeButton;
		private ButtonControl _CloseButton;
		/// <summary>
		/// All four tooltip texts are kept even when not shown, because the maximize and restore
		/// texts share one button and State swaps between them.
		/// </summary>
		private string _DownArrowButtonToolTipText;
		private string _MaximizeButtonToolTipText;
		private string _RestoreButtonToolTipText;
		private string _CloseButtonToolTipText;
		/// <summary>
		/// Starts false, so a new strip uses the inactive font until something activates it.
		/// </summary>
		private bool _Active;
		private Color _InactiveBackColor;
		private Color _InactiveForeColor;
		private Border _InactiveBorder;
		private Color _ActiveBackColor;
		private Color _ActiveForeColor;
		private Border _ActiveBorder;
		/// <summary>
		/// Sixteen optional images, one for each combination of title active or inactive, button
		/// active or inactive, and button kind; the restore pair replaces the maximize pair while
		/// State is Maximized.
		/// </summary>
		private Image _CustomInactiveTitleInactiveDownArrowButtonImage;
		private Image _CustomInactiveTitleInactiveMaximizeButtonImage;
		private Image _CustomInactiveTitleInactiveRestoreButtonImage;
		private Image _CustomInactiveTitleInactiveCloseButtonImage;
		private Image _CustomInactiveTitleActiveDownArrowButtonImage;
		private Image _CustomInactiveTitleActiveMaximizeButtonImage;
		private Image _CustomInactiveTitleActiveRestoreButtonImage;
		private Image _CustomInactiveTitleActiveCloseButtonImage;
		private Image _CustomActiveTitleInactiveDownArrowButtonImage;
		private Image _CustomActiveTitleInactiveMaximizeButtonImage;
		private Image _CustomActiveTitleInactiveRestoreButtonImage;
		private Image _CustomActiveTitleInactiveCloseButtonImage;
		private Image _CustomActiveTitleActiveDownArrowButtonImage;
		private Image _CustomActiveTitleActiveMaximizeButtonImage;
		private Image _CustomActiveTitleActiveRestoreButtonImage;
		private Image _CustomActiveTitleActiveCloseButtonImage;
		/// <summary>
		/// Only Normal and Maximized get special handling; Minimized is stored but otherwise
		/// treated like Normal when images are picked.
		/// </summary>
		private FormWindowState _State;
		/// <summary>
		/// _ActiveFont is what the title uses while active; _DefaultActiveFont is the bold copy of
		/// Font that this control created and must dispose, and OnFontChanged compares the two by
		/// reference.
		/// </summary>
		private Font _ActiveFont;
		private Font _DefaultActiveFont;
	
		public TitleStripControl()
		{
			// Layout is suspended while children, sizes and padding are set, and
			// ResumeLayout(false) ends the batch without forcing an immediate layout pass.
			SuspendLayout();
			
			_TitleLabel			= new LabelControl();
			_DownArrowButton	= new ButtonControl();
			_MaximizeButton		= new ButtonControl();
			_CloseButton		= new ButtonControl();
			
			// The two color sets begin as system colors that match the DefaultValue attributes on
			// the matching properties, so the designer does not serialize unchanged values.
			_InactiveBackColor	= SystemColors.Control;
			_InactiveForeColor	= SystemColors.ControlText;
			_InactiveBorder		= new Border(1, SystemColors.ControlDark);
			_ActiveBackColor	= SystemColors.InactiveCaptionText;
			_ActiveForeColor	= SystemColors.ControlText;
			_ActiveBorder		= new Border(1, SystemColors.ActiveCaption);

			VirtualControls.Add(_TitleLabel);
			VirtualControls.Add(_DownArrowButton);
			VirtualControls.Add(_MaximizeButton);
			VirtualControls.Add(_CloseButton);
			
			// Runs only after the buttons exist; a subclass override of InitializeButton runs
			// here, before that subclass's own constructor body.
			InitializeButton(_DownArrowButton);
			InitializeButton(_MaximizeButton);
			InitializeButton(_CloseButton);
			
			Size = new Size(100, 20);
			Border = new Border(1, SystemColors.ControlDark);
			Padding = new Padding(1, 1, 4, 1);
			Orientation = Orientation.Horizontal;
			
			// _ActiveFont is still null here, so the ActiveFont setter's inequality check passes,
			// the title font is updated and ActiveFontChanged is raised once.
			_DefaultActiveFont = new Font(Font, FontStyle.Bold);
			ActiveFont = _DefaultActiveFont;

			// Must be set before the tooltip setters below, because the maximize and restore
			// setters test State to decide which text goes on the button.
			_State = FormWindowState.Normal;
			
			// The label is told to accept no clicks or mouse buttons; activation and maximize
			// toggling are wired on the strip itself further down.
			_TitleLabel.AcceptClick = false;
			_TitleLabel.AcceptDoubleClick = false;
			_TitleLabel.AcceptMouseDown = false;
			_TitleLabel.AcceptMouseUp = false;
			
			_TitleLabel.MouseEnter += new EventHandler(TitleLabel_MouseEnter);
			
			// The title label is the one child given width and height spring.
			SetWidthSpring(_TitleLabel, true);
			SetHeightSpring(_TitleLabel, true);
		
			_TitleLabel.ImageMargin = new Padding(2, 0, 2, 0);
		
			// With State Normal, only the Maximize text is applied to the maximize button;
			// "Restore" is stored until State becomes Maximized.
			MaximizeButtonToolTipText = "Maximize";
			RestoreButtonToolTipText = "Restore";
			CloseButtonToolTipText = "Close";
			DownArrowButtonToolTipText = "Menu";
			
			// Click and DoubleClick share one handler, so a double-click on a button is handled
			// the same way as a click.
			_DownArrowButton.Click += new EventHandler(DownArrowButton_Click);
			_DownArrowButton.DoubleClick += new EventHandler(DownArrowButton_Click);
			
			_MaximizeButton.Click += new EventHandler(MaximizeButton_Click);
			_MaximizeButton.DoubleClick += new EventHandler(MaximizeButton_Click);
			
			_CloseButton.Click += new EventHandler(CloseButton_Click);
			_CloseButton.DoubleClick += new EventHandler(CloseButton_Click);
			
			// Hidden by default, matching the property's DefaultValue of false.
			DownArrowButtonVisible = false;
			
			// Pressing or clicking anywhere on the strip activates it, and a double-click also
			// toggles the maximized state.
			MouseDown += new MouseEventHandler(TitleStripControl_MouseDown);
			Click += new EventHandler(TitleStripControl_Click);
			DoubleClick += new EventHandler(TitleStripControl_DoubleClick);
			
			ResumeLayout(false);
		}
		
		[Category("Appearance")]
		public virtual Image Image
		{
			get { return _TitleLabel.Image; }
			set { _TitleLabel.Image = value; }
		}
		
		[Description("Image Margin.")]
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(typeof(Padding), "0, 0, 0, 0")]
		public virtual Padding ImageMargin {
			get { return _TitleLabel.ImageMargin; }
			set { _TitleLabel.ImageMargin = value; }
		}
		
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public override string Text
		{
			// Like any control's Text it is never null; the window is created with it as caption.
			get { return _TitleLabel.Text ?? string.Empty; }
			set { _TitleLabel.Text = value; }
		}
		
		[Category("Appearance")]
		[DefaultValueAttribute(false)]
		public bool Active
		{
			get { return _Active; }
			set {
				// Reacts only to a real change: the font is switched first, then OnActiveChanged
				// recolors the strip and raises ActiveChanged.
				if (_Active != value)
				{
					_Active = value;
					UpdateTitleFont();
					OnActiveChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Each color or border setter reapplies the whole appearance at once, even if the value
		/// changed belongs to the set not currently shown.
		/// </summary>
		[Category("Appearance")]
		[DefaultValueAttribute(typeof(Color), "Control")]
		public Color InactiveBackColor
		{
			get { return _InactiveBackColor; }
			set {
				_InactiveBackColor = value;
				UpdateActiveState();
			}
		}
		
		[Category("Appearance")]
		[DefaultValueAttribute(typeof(Color), "ControlText")]
		public Color InactiveForeColor
		{
			get { return _InactiveForeColor; }
			set {
				_InactiveForeColor = value;
				UpdateActiveState();
			}
		}
		
		[Category("Appearance")]
		[DefaultValueAttribute(typeof(Color), "InactiveCaptionText")]
		public Color ActiveBackColor
		{
			get { return _ActiveBackColor; }
			set {
				_ActiveBackColor = value;
				UpdateActiveState();
			}
		}
		
		[Category("Appearance")]
		[DefaultValueAttribute(typeof(Color), "ControlText")]
		public Color ActiveForeColor
		{
			get { return _ActiveForeColor; }
			set {
				_ActiveForeColor = value;
				UpdateActiveState();
			}
		}
		
		[Description("Inactive Border.")]
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(typeof(Border), "ControlDark; 1, 1, 1, 1")]
		public Border InactiveBorder
		{
			get { return _InactiveBorder; }
			set {
				_InactiveBorder = value;
				UpdateActiveState();
			}
		}
		
		[Description("Active Border.")]
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(typeof(Border), "ActiveCaption; 1, 1, 1, 1")]
		public Border ActiveBorder
		{
			get { return _ActiveBorder; }
			set {
				_ActiveBorder = value;
				UpdateActiveState();
			}
		}
		
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(typeof(Font), "Tahoma, 8.25pt, style=Bold")]
		public virtual Font ActiveFont
		{
			get { return _ActiveFont; }
			set {
				// Compares by reference; assigning a new Font with equal settings still counts as
				// a change, triggers a repaint and raises ActiveFontChanged.
				if (_ActiveFont != value)
				{
					_ActiveFont = value;
					UpdateTitleFont();
					Refresh();
					OnActiveFontChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// UpdateActiveState picks the Active or Inactive title half by Active, then gives each
		/// button its ActiveImage from the "TitleActive…Button" entry and its InactiveImage from
		/// the "TitleInactive…Button" entry; for example, Active true and State Maximized give the
		/// maximize button CustomActiveTitleActiveRestoreButtonImage and
		/// CustomActiveTitleInactiveRestoreButtonImage.
		/// </summary>
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomInactiveTitleInactiveDownArrowButtonImage
		{
			get { return _CustomInactiveTitleInactiveDownArrowButtonImage; }
			set { _CustomInactiveTitleInactiveDownArrowButtonImage = value; UpdateActiveState(); }
		}
	
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomInactiveTitleInactiveMaximizeButtonImage
		{
			get { return _CustomInactiveTitleInactiveMaximizeButtonImage; }
			set { _CustomInactiveTitleInactiveMaximizeButtonImage = value; UpdateActiveState(); }
		}
	
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomInactiveTitleInactiveRestoreButtonImage
		{
			get { return _CustomInactiveTitleInactiveRestoreButtonImage; }
			set { _CustomInactiveTitleInactiveRestoreButtonImage = value; UpdateActiveState(); }
		}

		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomInactiveTitleInactiveCloseButtonImage
		{
			get { return _CustomInactiveTitleInactiveCloseButtonImage; }
			set { _CustomInactiveTitleInactiveCloseButtonImage = value; UpdateActiveState(); }
		}
	
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomInactiveTitleActiveDownArrowButtonImage
		{
			get { return _CustomInactiveTitleActiveDownArrowButtonImage; }
			set { _CustomInactiveTitleActiveDownArrowButtonImage = value; UpdateActiveState(); }
		}

		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomInactiveTitleActiveMaximizeButtonImage
		{
			get { return _CustomInactiveTitleActiveMaximizeButtonImage; }
			set { _CustomInactiveTitleActiveMaximizeButtonImage = value; UpdateActiveState(); }
		}
	
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomInactiveTitleActiveRestoreButtonImage
		{
			get { return _CustomInactiveTitleActiveRestoreButtonImage; }
			set { _CustomInactiveTitleActiveRestoreButtonImage = value; UpdateActiveState(); }
		}

		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomInactiveTitleActiveCloseButtonImage
		{
			get { return _CustomInactiveTitleActiveCloseButtonImage; }
			set { _CustomInactiveTitleActiveCloseButtonImage = value; UpdateActiveState(); }
		}
	
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomActiveTitleInactiveDownArrowButtonImage
		{
			get { return _CustomActiveTitleInactiveDownArrowButtonImage; }
			set { _CustomActiveTitleInactiveDownArrowButtonImage = value; UpdateActiveState(); }
		}
	
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomActiveTitleInactiveMaximizeButtonImage
		{
			get { return _CustomActiveTitleInactiveMaximizeButtonImage; }
			set { _CustomActiveTitleInactiveMaximizeButtonImage = value; UpdateActiveState(); }
		}
	
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomActiveTitleInactiveRestoreButtonImage
		{
			get { return _CustomActiveTitleInactiveRestoreButtonImage; }
			set { _CustomActiveTitleInactiveRestoreButtonImage = value; UpdateActiveState(); }
		}

		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomActiveTitleInactiveCloseButtonImage
		{
			get { return _CustomActiveTitleInactiveCloseButtonImage; }
			set { _CustomActiveTitleInactiveCloseButtonImage = value; UpdateActiveState(); }
		}
	
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomActiveTitleActiveDownArrowButtonImage
		{
			get { return _CustomActiveTitleActiveDownArrowButtonImage; }
			set { _CustomActiveTitleActiveDownArrowButtonImage = value; UpdateActiveState(); }
		}

		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomActiveTitleActiveMaximizeButtonImage
		{
			get { return _CustomActiveTitleActiveMaximizeButtonImage; }
			set { _CustomActiveTitleActiveMaximizeButtonImage = value; UpdateActiveState(); }
		}
	
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomActiveTitleActiveRestoreButtonImage
		{
			get { return _CustomActiveTitleActiveRestoreButtonImage; }
			set { _CustomActiveTitleActiveRestoreButtonImage = value; UpdateActiveState(); }
		}

		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute(null)]
		public Image CustomActiveTitleActiveCloseButtonImage
		{
			get { return _CustomActiveTitleActiveCloseButtonImage; }
			set { _CustomActiveTitleActiveCloseButtonImage = value; UpdateActiveState(); }
		}
	
		[Description("ToolTip text.")]
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute("Menu")]
		public string DownArrowButtonToolTipText
		{
			get { return _DownArrowButtonToolTipText; }
			set { _DownArrowButtonToolTipText = value; SetToolTip(_DownArrowButton, value); }
		}

		[Description("ToolTip text.")]
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute("Maximize")]
		public string MaximizeButtonToolTipText
		{
			get { return _MaximizeButtonToolTipText; }
			// The text is always stored, but it reaches the button only when the button is showing
			// "maximize", that is, in any state other than Maximized.
			set { _MaximizeButtonToolTipText = value; if (State != FormWindowState.Maximized) SetToolTip(_MaximizeButton, value); }
		}

		[Description("ToolTip text.")]
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute("Restore")]
		public string RestoreButtonToolTipText
		{
			get { return _RestoreButtonToolTipText; }
			// Mirror of the maximize setter: the restore text goes on the button only while State
			// is Maximized.
			set { _RestoreButtonToolTipText = value; if (State == FormWindowState.Maximized) SetToolTip(_MaximizeButton, value); }
		}

		[Description("ToolTip text.")]
		[Browsable(true)]
		[Category("Appearance")]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValueAttribute("Close")]
		public string CloseButtonToolTipText
		{
			get { return _CloseButtonToolTipText; }
			set { _CloseButtonToolTipText = value; SetToolTip(_CloseButton, value); }
		}

		/// <summary>
		/// BackColor, ForeColor and Border are overwritten by UpdateActiveState from the Active and
		/// Inactive properties, and Orientation is fixed to Horizontal in the constructor, so these
		/// four are hidden from the designer and not serialized.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Color BackColor {
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Color ForeColor {
			get { return base.ForeColor; }
			set { base.ForeColor = value; }
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Border Border {
			get { return base.Border; }
			set { base.Border = value; }
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Orientation Orientation {
			get { return base.Orientation; }
			set { base.Orientation = value; }
		}
		
		[Description("State.")]
		[DefaultValueAttribute(FormWindowState.Normal)]
		[Category("Appearance")]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public FormWindowState State
		{
			get { return _State; }
			set {
				// Reacts only to a real change; the tooltip is switched and Maximized or Restored
				// is raised, then the images are refreshed for the new state.
				if (_State != value)
				{
					_State = value;
					
					// Minimized matches neither case, so it changes no tooltip and raises no
					// event; only the images are refreshed.
					switch (value)
					{
						case FormWindowState.Normal :
							SetToolTip(_MaximizeButton, MaximizeButtonToolTipText);
							OnRestored(EventArgs.Empty);
							break;
							
						case FormWindowState.Maximized :
							SetToolTip(_MaximizeButton, RestoreButtonToolTipText);
							OnMaximized(EventArgs.Empty);
							break;
					}
					
					UpdateActiveState();
				}
			}
		}
		
		[DefaultValueAttribute(false)]
		[Category("Appearance")]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public bool DownArrowButtonVisible
		{
			get { return _DownArrowButton.Visible; }
			set { _DownArrowButton.Visible = value; }
		}
		
		[DefaultValueAttribute(true)]
		[Category("Appearance")]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public bool MaximizeButtonVisible
		{
			// Hiding this button also turns off toggling by strip double-click, because
			// ToggleMaximizedState checks it.
			get { return _MaximizeButton.Visible; }
			set { _MaximizeButton.Visible = value; }
		}
		
		[DefaultValueAttribute(true)]
		[Category("Appearance")]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public bool CloseButtonVisible
		{
			get { return _CloseButton.Visible; }
			set { _CloseButton.Visible = value; }
		}
	
		internal ButtonControl DownArrowButton
		{ get { return _DownArrowButton; } }
	
		[Category("Property Changed")]
		public event EventHandler ActiveChanged;
		
		[Category("Property Changed")]
		public event EventHandler ActiveFontChanged;
	
		[Category("Behavior")]
		public event EventHandler DownArrowButtonClick;
	
		/// <summary>
		/// The down-arrow and close buttons only raise these events after activating the strip; any
		/// menu or closing is left to subscribers.
		/// </summary>
		[Category("Behavior")]
		public event EventHandler CloseButtonClick;

		[Category("Window State Changed")]
		public event EventHandler Maximized;

		[Category("Window State Changed")]
		public event EventHandler Restored;

		/// <summary>
		/// Windows Forms designers call a Reset&lt;Property&gt; method to restore a property's
		/// default; here it clears the title image.
		/// </summary>
		public void ResetImage()
		{ Image = null; }
		
		/// <summary>
		/// Each button is 13 by 13 with 2 pixels of margin at the sides and 3 above and below, so
		/// it takes 17 by 19 including margins, and has no border in either button state.
		/// </summary>
		protected virtual void InitializeButton(ButtonControl button)
		{
			button.Size = new Size(13, 13);
			button.Margin = new Padding(2, 3, 2, 3);
			button.InactiveBorder = Border.Empty;
			button.ActiveBorder = Border.Empty;
			button.DrawImageShadowWhenActive = false;
		}
		
		/// <summary>
		/// UpdateActiveState runs before the event, so handlers already see the new colors and
		/// images; an override that skips base loses both.
		/// </summary>
		protected virtual void OnActiveChanged(EventArgs e)
		{
			UpdateActiveState();
			
			if (ActiveChanged != null) ActiveChanged(this, e);
		}
		
		protected virtual void OnActiveFontChanged(EventArgs e)
		{
			if (ActiveFontChanged != null) ActiveFontChanged(this, e);
		}
		
		protected virtual void OnDownArrowButtonClick(EventArgs e)
		{
			if (DownArrowButtonClick != null) DownArrowButtonClick(this, e);
		}
		
		protected virtual void OnCloseButtonClick(EventArgs e)
		{
			if (CloseButtonClick != null) CloseButtonClick(this, e);
		}

		protected virtual void OnMaximized(EventArgs e)
		{
			if (Maximized != null) Maximized(this, e);
		}

		protected virtual void OnRestored(EventArgs e)
		{
			if (Restored != null) Restored(this, e);
		}
	
		protected override void OnFontChanged(EventArgs e)
		{
			// The old default is captured before it is disposed so the check below can tell whether
			// ActiveFont still points at it.
			Font defaultActiveFont = _DefaultActiveFont;
			
			if (_DefaultActiveFont != null) _DefaultActiveFont.Dispose();
			// The replacement is derived from the new Font, so a change from a regular 8.25pt face
			// to 10pt yields a bold 10pt default.
			_DefaultActiveFont = new Font(Font, FontStyle.Bold);
			
			// Only an ActiveFont still using the old default follows the new Font; an ActiveFont
			// assigned by the user is left as it is.
			if (ActiveFont == defaultActiveFont) ActiveFont = _DefaultActiveFont;
		
			// Needed even when ActiveFont did not change, because the inactive title uses Font
			// directly.
			UpdateTitleFont();
			
			base.OnFontChanged(e);
		}
	
		protected virtual void UpdateToolTip()
		{
			// A label whose preferred width exceeds its actual width shows clipped text, so the
			// full Text is offered as a tooltip; for example, a preferred width of 140 in a
			// 90-pixel label sets the tooltip, and an empty string clears it once the text fits.
			if (_TitleLabel.PreferredSize.Width > _TitleLabel.Width) {
				SetToolTip(_TitleLabel, Text);
			} else {
				SetToolTip(_TitleLabel, "");
			}
		}

		protected virtual void ToggleMaximizedState()
		{
			// Does nothing while the maximize button is hidden, so a strip without that button can
			// never be toggled.
			if (MaximizeButtonVisible)
				switch (State)
				{
					case FormWindowState.Normal :
						State = FormWindowState.Maximized;
						break;
						
					case FormWindowState.Maximized :
						State = FormWindowState.Normal;
						break;

					// A minimized strip is brought back to Normal, the same as a maximized one.
					case FormWindowState.Minimized :
						State = FormWindowState.Normal;
						break;
				}
		}
	
		protected override void Dispose(bool disposing)
		{
			// The IsDisposed guard stops the default font from being disposed a second time.
			if (!IsDisposed) {
				if (disposing) {
					// Only the font this control created is disposed; an ActiveFont assigned from
					// outside stays owned by whoever created it.
					if (_DefaultActiveFont != null) {
						_DefaultActiveFont.Dispose();
						_DefaultActiveFont = null;
					}
				}
			}
			base.Dispose(disposing);
		}
	
		/// <summary>
		/// Inactive titles use the strip's Font and active titles use ActiveFont, so this runs
		/// whenever Active, ActiveFont or Font changes.
		/// </summary>
		private void UpdateTitleFont()
		{
			if (Active) {
				_TitleLabel.Font = ActiveFont;
			} else {
				_TitleLabel.Font = Font;
			}
		}
		
		private void UpdateActiveState()
		{
			// Both back colors of each button are set to the title's current back color, so the
			// buttons take on the strip's background in either button state.
			if (Active)
			{
				BackColor = ActiveBackColor; ForeColor = ActiveForeColor; Border = ActiveBorder;
				_DownArrowButton.ActiveBackColor = ActiveBackColor;
				_MaximizeButton.ActiveBackColor = ActiveBackColor;
				_CloseButton.ActiveBackColor = ActiveBackColor;
				_DownArrowButton.InactiveBackColor = ActiveBackColor;
				_MaximizeButton.InactiveBackColor = ActiveBackColor;
				_CloseButton.InactiveBackColor = ActiveBackColor;
			}
			else
			{
				BackColor = InactiveBackColor; ForeColor = InactiveForeColor; Border = InactiveBorder;
				_DownArrowButton.ActiveBackColor = InactiveBackColor;
				_MaximizeButton.ActiveBackColor = InactiveBackColor;
				_CloseButton.ActiveBackColor = InactiveBackColor;
				_DownArrowButton.InactiveBackColor = InactiveBackColor;
				_MaximizeButton.InactiveBackColor = InactiveBackColor;
				_CloseButton.InactiveBackColor = InactiveBackColor;
			}

			if (Active)
			{
				_DownArrowButton.ActiveImage = CustomActiveTitleActiveDownArrowButtonImage; _DownArrowButton.InactiveImage = CustomActiveTitleInactiveDownArrowButtonImage;

				// Any state other than Maximized, including Minimized, shows the maximize images.
				switch (State)
				{
					case FormWindowState.Maximized :
						_MaximizeButton.ActiveImage = CustomActiveTitleActiveRestoreButtonImage; _MaximizeButton.InactiveImage = CustomActiveTitleInactiveRestoreButtonImage;
						break;
						
					default :
						_MaximizeButton.ActiveImage = CustomActiveTitleActiveMaximizeButtonImage; _MaximizeButton.InactiveImage = CustomActiveTitleInactiveMaximizeButtonImage;
						break;
				}

				_CloseButton.ActiveImage = CustomActiveTitleActiveCloseButtonImage; _CloseButton.InactiveImage = CustomActiveTitleInactiveCloseButtonImage;
			}
			else
			{
				_DownArrowButton.ActiveImage = CustomInactiveTitleActiveDownArrowButtonImage; _DownArrowButton.InactiveImage = CustomInactiveTitleInactiveDownArrowButtonImage;

				switch (State)
				{
					case FormWindowState.Maximized :
						_MaximizeButton.ActiveImage = CustomInactiveTitleActiveRestoreButtonImage; _MaximizeButton.InactiveImage = CustomInactiveTitleInactiveRestoreButtonImage;
						break;
						
					default :
						_MaximizeButton.ActiveImage = CustomInactiveTitleActiveMaximizeButtonImage; _MaximizeButton.InactiveImage = CustomInactiveTitleInactiveMaximizeButtonImage;
						break;
				}

				_CloseButton.ActiveImage = CustomInactiveTitleActiveCloseButtonImage; _CloseButton.InactiveImage = CustomInactiveTitleInactiveCloseButtonImage;
			}
		}
		
		/// <summary>
		/// Every handler sets Active before acting, so the active appearance is in place before
		/// toggling or raising an event.
		/// </summary>
		private void TitleStripControl_MouseDown(object sender, MouseEventArgs e)
		{ Active = true; }

		private void TitleStripControl_Click(object sender, EventArgs e)
		{ Active = true; }
		
		/// <summary>
		/// Activation comes first, then the maximize toggle, which is skipped if the maximize
		/// button is hidden.
		/// </summary>
		private void TitleStripControl_DoubleClick(object sender, EventArgs e)
		{
		 	Active = true; ToggleMaximizedState();
		}

		/// <summary>
		/// Checked again on each hover because the title text or the label width may have changed
		/// since the last check.
		/// </summary>
		private void TitleLabel_MouseEnter(object sender, System.EventArgs e)
		{ UpdateToolTip(); }
		
		private void DownArrowButton_Click(object sender, EventArgs e)
		{ Active = true; OnDownArrowButtonClick(e); }
		
		/// <summary>
		/// Toggles State the same way as a strip double-click, which raises Maximized or Restored
		/// through the State setter.
		/// </summary>
		private void MaximizeButton_Click(object sender, EventArgs e)
		{ Active = true; ToggleMaximizedState(); }
		
		private void CloseButton_Click(object sender, EventArgs e)
		{ Active = true; OnCloseButtonClick(e); }
	}
}
