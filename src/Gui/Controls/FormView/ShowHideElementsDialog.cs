/*
 * Dialog that lists each form-view element with a checkbox whose starting state comes from the
 * element: unchecked when hidden, checked when visible, and indeterminate when visible and
 * modified. The ItemCheck handler locks indeterminate entries, so the user can only toggle the
 * plain ones. After the dialog closes with OK, callers read the result through CheckedItems or
 * CheckedIndices. In a CheckedListBox, both of these include indeterminate items as well as
 * checked ones.
 */
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.FormView {
	public class ShowHideElementsDialog : System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button _OKButton;
		private System.Windows.Forms.Button _CancelButton;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Marked internal, so other code in the assembly can reach the list directly instead of
		/// going through the two properties.
		/// </summary>
		internal System.Windows.Forms.CheckedListBox _ElementsCheckedListBox;

		public ShowHideElementsDialog(FormViewModel formViewModel) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			CheckState checkState;
			// Items are added in Elements order, so each position in CheckedIndices is also the
			// element's position in that sequence.
			foreach(IFormViewElement element in formViewModel.Elements) {
				checkState = CheckState.Unchecked;
				if(element.Visible) {
					if(element.Modified) {
						checkState = CheckState.Indeterminate;
					} else {
						checkState = CheckState.Checked;
					}
				}

				_ElementsCheckedListBox.Items.Add(element, checkState);
			}
		}

		public CheckedListBox.CheckedItemCollection CheckedItems {
			get {
				return this._ElementsCheckedListBox.CheckedItems;
			}
		}

		public CheckedListBox.CheckedIndexCollection CheckedIndices {
			get {
				return this._ElementsCheckedListBox.CheckedIndices;
			}
		}

		#region Private Event Handlers

		private void _ElementsCheckedListBox_ItemCheck(
			object sender, 
			System.Windows.Forms.ItemCheckEventArgs e)
		{
			// CheckOnClick is on, so a click would otherwise change a visible, modified element's
			// state; forcing NewValue back keeps it indeterminate.
			if(e.CurrentValue == CheckState.Indeterminate) {
				e.NewValue = CheckState.Indeterminate;
			}
		}

		#endregion

		#region Base Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing )	{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._ElementsCheckedListBox = new System.Windows.Forms.CheckedListBox();
			this.label1 = new System.Windows.Forms.Label();
			this._OKButton = new System.Windows.Forms.Button();
			this._CancelButton = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// _ElementsCheckedListBox
			// 
			this._ElementsCheckedListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._ElementsCheckedListBox.CheckOnClick = true;
			this._ElementsCheckedListBox.FormattingEnabled = true;
			this._ElementsCheckedListBox.Location = new System.Drawing.Point(12, 57);
			this._ElementsCheckedListBox.Name = "_ElementsCheckedListBox";
			this._ElementsCheckedListBox.Size = new System.Drawing.Size(294, 199);
			this._ElementsCheckedListBox.TabIndex = 0;
			this._ElementsCheckedListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this._ElementsCheckedListBox_ItemCheck);
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(253, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Select the elements you want to display on this form.";
			// 
			// _OKButton
			// 
			this._OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._OKButton.Location = new System.Drawing.Point(150, 267);
			this._OKButton.Name = "_OKButton";
			this._OKButton.Size = new System.Drawing.Size(75, 23);
			this._OKButton.TabIndex = 2;
			this._OKButton.Text = "OK";
			this._OKButton.UseVisualStyleBackColor = true;
			// 
			// _CancelButton
			// 
			this._CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._CancelButton.Location = new System.Drawing.Point(231, 267);
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.Size = new System.Drawing.Size(75, 23);
			this._CancelButton.TabIndex = 3;
			this._CancelButton.Text = "Cancel";
			this._CancelButton.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 41);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(53, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Elements:";
			// 
			// ShowHideElementsDialog
			// 
			this.AcceptButton = this._OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._CancelButton;
			this.ClientSize = new System.Drawing.Size(318, 302);
			this.Controls.Add(this._ElementsCheckedListBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this._CancelButton);
			this.Controls.Add(this._OKButton);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ShowHideElementsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Form Elements";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
