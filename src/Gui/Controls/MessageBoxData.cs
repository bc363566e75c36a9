/*
 * Holds the settings for a standard Windows Forms message box and shows it on demand. The
 * constructors chain down to the full one, filling in defaults, and every Show overload ends in
 * one method that formats Text and Caption with optional arguments and passes everything to
 * MessageBox.Show, with or without an owner window.
 */
using System.Windows.Forms;

using System.Drawing;

namespace Cytera.Mesa.Gui.Controls {
  public class MessageBoxData {
    //--=== Fields ===--
    private string _Text;
    private string _Caption;
    private MessageBoxButtons _Buttons;
    private MessageBoxIcon _Icon;
    private MessageBoxDefaultButton _DefaultButton;

    //--=== Constructors ===--
    public MessageBoxData()
      : this(null) {
    }
    /// <summary>
    /// Defaults along the chain: no text or caption, an OK button, the Error icon and the first
    /// button as default.
    /// </summary>
    public MessageBoxData(string text)
      : this(text, null) {
    }
    public MessageBoxData(string text, string caption)
      : this(text, caption, MessageBoxButtons.OK) {
    }
    public MessageBoxData(string text, string caption, MessageBoxButtons buttons)
      : this(text, caption, buttons, MessageBoxIcon.Error) {
    }
    public MessageBoxData(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
      : this(text, caption, buttons, icon, MessageBoxDefaultButton.Button1) {
    }
    public MessageBoxData(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) {
      Text = text;
      Caption = caption;
      Buttons = buttons;
      Icon = icon;
      DefaultButton = defaultButton;
    }

    //--=== Properties ===--

    public string Text {
      get {
        return _Text;
      }
      set {
        _Text = value;
      }
    }

    public string Caption {
      get {
        return _Caption;
      }
      set {
        _Caption = value;
      }
    }

    public MessageBoxButtons Buttons {
      get {
        return _Buttons;
      }
      set {
        _Buttons = value;
      }
    }

    public MessageBoxIcon Icon {
      get {
        return _Icon;
      }
      set {
        _Icon = value;
      }
    }

    public MessageBoxDefaultButton DefaultButton {
      get {
        return _DefaultButton;
      }
      set {
        _DefaultButton = value;
      }
    }

    //--=== Methods ===--
    public DialogResult Show(params object[] textParams) {
      return Show(null, textParams, null);
    }
    public DialogResult Show(IWin32Window owner, params object[] textParams) {
      return Show(owner, textParams, null);
    }

    public DialogResult Show(object[] textParams, object[] captionParams) {
      return Show(null, textParams, captionParams);
    }
    /// <summary>
    /// The other Show overloads call this one, passing a null owner or null caption arguments.
    /// </summary>
    public DialogResult Show(IWin32Window owner, object[] textParams, object[] captionParams) {
      string text = "";
      // Formatting happens only when both a template and arguments exist: Text "Cannot open {0}"
      // with {"a.txt"} shows "Cannot open a.txt", while with no arguments any braces appear as
      // written. A null or empty Text becomes "". A placeholder index beyond the arguments makes
      // string.Format throw FormatException.
      if (!string.IsNullOrEmpty(Text)) {
        if (textParams != null && textParams.Length > 0) {
          text = string.Format(Text, textParams);
        } else {
          text = Text;
        }
      }
      string caption = "";
      if (!string.IsNullOrEmpty(Caption)) {
        if (captionParams != null && captionParams.Length > 0) {
          caption = string.Format(Caption, captionParams);
        } else {
          caption = Caption;
        }
      }

      // A null owner selects the MessageBox.Show overload without a parent window.
      if (owner != null) {
        return MessageBox.Show(owner, text, caption, Buttons, Icon, DefaultButton);
      } else {
        return MessageBox.Show(text, caption, Buttons, Icon, DefaultButton);
      }
    }
  }
}
