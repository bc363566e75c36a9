/*
 * Category header strip for a form view, made of an expand/collapse image on the left and a bold
 * title label. Clicking or double-clicking the image, or double-clicking the title, toggles
 * Expanded. The Expanded setter raises a cancelable Before event, changes state and raises the
 * After event only if no handler cancels, then refreshes the image. Text, Category and Image all
 * pass through to the title label.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.FormView
{
	public class FormViewCategoryControl : StripControl
	{
		private const int InternalPadding = 2;

		private LabelControl _ExpandImageControl;
		private LabelControl _TextLabelControl;
		private bool _Expanded;
		private Image _ExpandImage;
		private Image _CollapseImage;

		public FormViewCategoryControl(string category, Image expandImage, Image collapseImage)
		{
			_ExpandImageControl = new LabelControl();
			_TextLabelControl = new LabelControl();

			SuspendLayout();

			// this control
			TabStop = false;
			// Both parts go into VirtualControls, not into Controls.
			VirtualControls.Add(_ExpandImageControl);
			VirtualControls.Add(_TextLabelControl);
			// Bold the title to make it stand out some.
			_TextLabelControl.Font = new Font(_TextLabelControl.Font, FontStyle.Bold);

			Size = new Size(100, 20);
			Location = new Point(-1000, -1000);

			// expand control
			_ExpandImageControl.Size = new Size(10, 20);
			_ExpandImageControl.HorizontalAlignment = HorizontalAlignment.Center;
			_ExpandImageControl.VerticalAlignment = VerticalAlignment.Center;
			_ExpandImageControl.Click += new EventHandler(ExpandImageControl_Click);
			_ExpandImageControl.DoubleClick += new EventHandler(ExpandImageControl_DoubleClick);

			// title label
			_TextLabelControl.Margin = new Padding(InternalPadding, 0, 0, 0);
			_TextLabelControl.ImageMargin = new Padding(InternalPadding);
			SetWidthSpring(_TextLabelControl, true);
			SetHeightSpring(_TextLabelControl, true);
			_TextLabelControl.Click += new EventHandler(TextLabelControl_Click);
			_TextLabelControl.DoubleClick += new EventHandler(TextLabelControl_DoubleClick);

			ResumeLayout(false);

			_ExpandImage = expandImage;
			_CollapseImage = collapseImage;
			// This has to come after the labels are built, because Category writes through Text
			// into _TextLabelControl.
			Category = category;
			// _Expanded is still false here, so this takes the expand path; no handlers can be
			// attached yet, so nothing can cancel it.
			Expanded = true;

			// Repeats the refresh that the Expanded setter has just done.
			UpdateExpandImage();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public virtual string Category
		{
			get
			{
				return Text;
			}

			set
			{
				Text = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string Text
		{
			get
			{
				return _TextLabelControl.Text;
			}

			set
			{
				_TextLabelControl.Text = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public virtual Image Image
		{
			get
			{
				return _TextLabelControl.Image;
			}

			set
			{
				_TextLabelControl.Image = value;
			}
		}

		public virtual bool Expanded
		{
			get
			{
				return _Expanded;
			}

			set
			{
				// Assigning the current value returns at once, with no events and no image
				// refresh.
				if (_Expanded == value)
				{
					return;
				}

				if (_Expanded)
				{
					CancelEventArgs cea = new CancelEventArgs();
					OnBeforeCollapse(cea);
					// If a handler sets Cancel, the control stays expanded, but the image is still
					// refreshed below to show the unchanged state.
					if (!cea.Cancel)
					{
						_Expanded = false;
						OnAfterCollapse(EventArgs.Empty);
					}
				}
				else // !Expanded
				{
					CancelEventArgs cea = new CancelEventArgs();
					OnBeforeExpand(cea);
					if (!cea.Cancel)
					{
						_Expanded = true;
						OnAfterExpand(EventArgs.Empty);
					}
				}

				UpdateExpandImage();
			}
		}

		public Size PreferredSize
		{
			get
			{
				// The height is fixed at 20, matching the size set in the constructor.
				return new Size(PreferredWidth, 20);
			}
		}

		public virtual int PreferredWidth
		{
			get
			{
				Size preferredTextLabelSize = _TextLabelControl.PreferredSize;
				// Adds the title's and the expand image's preferred widths; for example, 80 and 10
				// give 90.
				return preferredTextLabelSize.Width + _ExpandImageControl.PreferredSize.Width;
			}
		}

		public event CancelEventHandler BeforeExpand;

		public event EventHandler AfterExpand;

		public event CancelEventHandler BeforeCollapse;

		public event EventHandler AfterCollapse;

		protected virtual void UpdateExpandImage()
		{
			// While the image control is hidden, its image is not updated, so it keeps its old
			// image until a later refresh.
			if (!_ExpandImageControl.Visible)
			{
				return;
			}

			Image image = null;

			// An expanded strip shows the collapse image, because a click on it will collapse, and
			// a collapsed strip shows the expand image.
			if (Expanded)
			{
				image = _CollapseImage;
			}
			else // !Expanded
			{
				image = _ExpandImage;
			}

			_ExpandImageControl.Image = image;
		}

		protected void OnBeforeExpand(CancelEventArgs e)
		{
			if (BeforeExpand != null)
			{
				BeforeExpand(this, e);
			}
		}

		protected void OnAfterExpand(EventArgs e)
		{
			if (AfterExpand != null)
			{
				AfterExpand(this, e);
			}
		}

		protected void OnBeforeCollapse(CancelEventArgs e)
		{
			if (BeforeCollapse != null)
			{
				BeforeCollapse(this, e);
			}
		}

		protected void OnAfterCollapse(EventArgs e)
		{
			if (AfterCollapse != null)
			{
				AfterCollapse(this, e);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Applies to all text painted by the base.
			e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			base.OnPaint (e);
		}

		private void ExpandImageControl_Click(object sender, EventArgs e)
		{
			Expanded = !Expanded;
		}

		private void ExpandImageControl_DoubleClick(object sender, EventArgs e)
		{
			Expanded = !Expanded;
		}

		/// <summary>
		/// A single click on the title does nothing; only a double click toggles.
		/// </summary>
		private void TextLabelControl_Click(object sender, EventArgs e)
		{
		}

		private void TextLabelControl_DoubleClick(object sender, EventArgs e)
		{
			Expanded = !Expanded;
		}
	}
}
