/*
 * A dialog form that places a content control above an OK and Cancel button row. Neither button
 * sets DialogResult itself; each click raises a cancelable Accept or Cancel event, and only when
 * no handler cancels is DialogResult set, which closes a form shown with ShowDialog. Enter and
 * Escape press the same buttons through the form's AcceptButton and CancelButton.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls {
  public class DialogForm : BaseForm {
    private TableLayoutPanel _TableLayoutPanel;
    private Panel _ButtonPanel;
    private Button _CancelButton;
    private Button _AcceptButton;

    public DialogForm(Control contentControl) : base(contentControl) {
      _TableLayoutPanel = new TableLayoutPanel();
      _ButtonPanel = new Panel();
      _CancelButton = new Button();
      _AcceptButton = new Button();

      // Layout is suspended so the many property changes below cause a single layout pass when
      // resumed.
      _TableLayoutPanel.SuspendLayout();
      _ButtonPanel.SuspendLayout();
      SuspendLayout();
      // 
      // _TableLayoutPanel
      // 
      _TableLayoutPanel.ColumnCount = 1;
      // One full-width column; row 0 takes all leftover height for the content, while row 1 uses
      // the default auto-size style so the button panel keeps its own height.
      _TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      _TableLayoutPanel.Controls.Add(_ButtonPanel, 0, 1);
      _TableLayoutPanel.Dock = DockStyle.Fill;
      _TableLayoutPanel.Location = new Point(0, 0);
      _TableLayoutPanel.Name = "_TableLayoutPanel";
      _TableLayoutPanel.RowCount = 2;
      _TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      _TableLayoutPanel.RowStyles.Add(new RowStyle());
      _TableLayoutPanel.Size = new Size(447, 405);
      _TableLayoutPanel.TabIndex = 2;
      // 
      // _User Control
      // 
      contentControl.Dock = DockStyle.Fill;
      _TableLayoutPanel.Controls.Add(contentControl, 0, 0);
      contentControl.TabIndex = 0;
      // 
      // _ButtonPanel
      // 
      _ButtonPanel.Controls.Add(_CancelButton);
      _ButtonPanel.Controls.Add(_AcceptButton);
      _ButtonPanel.Dock = DockStyle.Fill;
      _ButtonPanel.Location = new Point(3, 364);
      _ButtonPanel.Name = "_ButtonPanel";
      _ButtonPanel.Size = new Size(441, 38);
      _ButtonPanel.TabIndex = 3;
      // 
      // _CancelButton
      // 
      _CancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      _CancelButton.FlatStyle = FlatStyle.System;
      _CancelButton.Location = new Point(359, 8);
      _CancelButton.Name = "_CancelButton";
      _CancelButton.Size = new Size(75, 23);
      _CancelButton.TabIndex = 1;
      _CancelButton.Text = "Cancel";
      _CancelButton.UseVisualStyleBackColor = true;
      _CancelButton.Click += CancelButton_Click;
      // 
      // _AcceptButton
      // 
      _AcceptButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      _AcceptButton.FlatStyle = FlatStyle.System;
      _AcceptButton.Location = new Point(279, 8);
      _AcceptButton.Name = "_AcceptButton";
      _AcceptButton.Size = new Size(75, 23);
      // OK precedes Cancel in tab order.
      _AcceptButton.TabIndex = 0;
      _AcceptButton.Text = "OK";
      _AcceptButton.UseVisualStyleBackColor = true;
      _AcceptButton.Click += AcceptButton_Click;
      // 
      // DialogForm
      // 
      AcceptButton = _AcceptButton;
      CancelButton = _CancelButton;
      // Setting CancelButton gives the button DialogResult.Cancel, which would close the form
      // before the cancelable Cancel event; OnCancel sets the result instead.
      _CancelButton.DialogResult = DialogResult.None;
      ClientSize = new Size(447, 405);
      Controls.Add(_TableLayoutPanel);
      FormBorderStyle = FormBorderStyle.Sizable;
      // The form can be resized but not minimized or maximized, and it opens centred over its
      // parent without a taskbar entry.
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "DialogForm";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      // ResumeLayout(false) re-enables layout without forcing an immediate pass.
      _TableLayoutPanel.ResumeLayout(false);
      _ButtonPanel.ResumeLayout(false);
      ResumeLayout(false);
    }

    public Button AcceptButtonControl {
      get { return _AcceptButton; }
    }

    public Button CancelButtonControl {
      get { return _CancelButton; }
    }

    public event CancelEventHandler Accept;
    /// <summary>
    /// Handlers run first and may set e.Cancel; DialogResult then stays unchanged and the dialog
    /// remains open.
    /// </summary>
    protected virtual void OnAccept(CancelEventArgs e) {
      if (Accept != null) {
        Accept(this, e);
      }

      if (!e.Cancel) {
        DialogResult = DialogResult.OK;
      }
    }

    public event CancelEventHandler Cancel;
    /// <summary>
    /// Same pattern as OnAccept: a cancelled event leaves the dialog open.
    /// </summary>
    protected virtual void OnCancel(CancelEventArgs e) {
      if (Cancel != null) {
        Cancel(this, e);
      }

      if (!e.Cancel) {
        DialogResult = DialogResult.Cancel;
      }
    }

    /// <summary>
    /// The IsDisposed check keeps a second call from disposing the child controls again, while
    /// base.Dispose still runs every time.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (!IsDisposed) {
        if (disposing) {
          _CancelButton.Dispose();
          _AcceptButton.Dispose();
          _ButtonPanel.Dispose();
          _TableLayoutPanel.Dispose();
        }
      }

      base.Dispose(disposing);
    }

    private void AcceptButton_Click(object sender, EventArgs e) {
      // A fresh CancelEventArgs starts with Cancel false, so the dialog closes unless a handler
      // objects.
      OnAccept(new CancelEventArgs());
    }

    private void CancelButton_Click(object sender, EventArgs e) {
      OnCancel(new CancelEventArgs());
    }
  }
} 
