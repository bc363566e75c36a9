/*
 * Process-wide holder for the clipboard and drag data transfer implementations, reached through
 * Instance. Each can be installed once, and the properties return null until then.
 */
using System;

namespace Cytera.Mesa.Gui.DataContainer.DataTransfer {
  public sealed class DataTransferManager {
    //--=== FIELDS ===--
    public static readonly DataTransferManager Instance = new DataTransferManager();

    private ClipboardDataTransfer _ClipboardDataTransfer;
    private DragDataTransfer _DragDataTransfer;

    public DataTransferManager() {
    }

    //--=== PROPERTIES ===--

    public ClipboardDataTransfer ClipboardDataTransfer {
      get {
        return _ClipboardDataTransfer;
      }
    }

    public DragDataTransfer DragDataTransfer {
      get {
        return _DragDataTransfer;
      }
    }

    //--=== METHODS ===--

    public void InstallClipboardDataTransfer(ClipboardDataTransfer clipboardDataTransfer) {
      // A second install throws InvalidOperationException; installing null leaves the slot empty,
      // so a later install still succeeds.
      if (_ClipboardDataTransfer != null) {
        throw new InvalidOperationException("ClipboardDataTransfer is already installed");
      }
      _ClipboardDataTransfer = clipboardDataTransfer;
    }

    public void InstallDragDataTransfer(DragDataTransfer dragDataTransfer) {
      if (_DragDataTransfer != null) {
        throw new InvalidOperationException("DragDataTransfer is already installed");
      }
      _DragDataTransfer = dragDataTransfer;
    }

  } // End class DataTransferManager
}
