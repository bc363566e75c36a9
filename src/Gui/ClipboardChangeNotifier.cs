using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Cytera.Mesa.Gui.Util;

namespace Cytera.Mesa.Gui
{
    #region ClipboardChangeNotifier

    /// <summary>
    /// Class that provides clipboard change notification events, by using
    /// the native window API.
    /// </summary>
    public sealed class ClipboardChangeNotifier : NativeWindow
    {
        #region Members

        /// <summary>
        /// Our singleton instance.
        /// </summary>
        private static ClipboardChangeNotifier _Instance;

        /// <summary>
        /// The window handle of the window that the next clipboard
        /// viewer is registered.  This changes each time we get
        /// assigned to the chain.
        /// </summary>
        private IntPtr _NextViewerHandle;

        /// <summary>
        /// The window handle of the window that this instance is
        /// registered on as a clipboard viewer.  This changes each time
        /// we get assigned to the chain.  All WM_DRAWCLIPBOARD, etc
        /// messages get sent to this window.
        /// </summary>
        private IntPtr _InstalledHandle;

        #region Native methods
        [DllImport("user32", CharSet=CharSet.Auto)]
        private static extern IntPtr SetClipboardViewer(IntPtr hWnd);

        [DllImport("user32", CharSet=CharSet.Auto)]
        private static extern int ChangeClipboardChain(IntPtr hWnd, IntPtr hWndNext);
        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// Lazy creation without locking; meant for the UI thread only.
        /// </summary>
        public static ClipboardChangeNotifier Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ClipboardChangeNotifier();
                    // The notifier gets its window and joins the clipboard viewer chain when first
                    // used.
                    CreateParams createParams = new CreateParams();
                    createParams.Caption = "";
                    _Instance.CreateHandle(createParams);
                    _Instance.Install();
                }

                return _Instance;
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of <see cref="ClipboardChangeNotifier"/>.
        /// </summary>
        private ClipboardChangeNotifier()
        {
            _NextViewerHandle = IntPtr.Zero;
            _InstalledHandle = IntPtr.Zero;
        }
        #endregion

        #region Public events

        /// <summary>
        /// Fires when the contents of the clipboard have changed.
        /// </summary>
        public event EventHandler ClipboardChanged;
        
        #endregion
        
        #region Public methods

        /// <summary>
        /// Install the clipboard change notifier, if there is a valid
        /// window handle.
        /// </summary>
        public void Install()
        {
            // Uninstall first.
            this.Uninstall();

            // Install only if we have a valid window handle.
            if(! Handle.Equals(IntPtr.Zero))
            {
                // SetClipboardViewer returns the previous head of the chain, which becomes the
                // next viewer that messages must be forwarded to.
                _NextViewerHandle = SetClipboardViewer(Handle);
                _InstalledHandle = Handle;
            }
        }

        /// <summary>
        /// Uninstall the clipboard change notifier.  Called automatically
        /// if our window loses its handle.
        /// </summary>
        public void Uninstall()
        {
            // Only uninstall if we are installed.
            if(! _InstalledHandle.Equals(IntPtr.Zero))
            {
                // Unlinks this window by handing the chain its saved successor; both handles are
                // then cleared so a second call does nothing.
                ChangeClipboardChain(_InstalledHandle, _NextViewerHandle);
                _NextViewerHandle = IntPtr.Zero;
                _InstalledHandle = IntPtr.Zero;
            }
        }

        #endregion
        
        #region Protected methods
               
        /// <summary>
        /// Handler for NativeWindow notification that there
        /// was a message for our window.  Handle various
        /// clipboard related WM_ messages.
        /// </summary>
        /// <param name="m">The message.</param>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // Exceptions from subscribers are caught, so they cannot stop the message from
                // being forwarded down the chain.
                case Win32.WM_DRAWCLIPBOARD :
                {
                    // Tell our subscribers that we got a clipboard change.
                    // Catch any exceptions that would bubble back up to the
                    // native window publisher.
                    try
                    {
                        OnClipboardChanged(EventArgs.Empty);
                    }
                    catch(Exception e)
                    {
                        Console.WriteLine(e.StackTrace);
                    }
                    
                    // Pass it on to the viewer (since we are now part
                    // of the chain).  Must pass on unchanged.
                    if(!_NextViewerHandle.Equals(IntPtr.Zero))
                    {
                        Win32.SendMessage(_NextViewerHandle, m.Msg, m.WParam, m.LParam);
                    }
                    
                    // Handled - do no default handler processing.
                    m.Result = IntPtr.Zero;
                    break;
                }
                
                // The window leaves the chain before its handle goes away, so the chain does not
                // keep a dead link.
                case Win32.WM_DESTROY :
                {
                    Uninstall();
                    base.WndProc(ref m);
                    break;
                }
                
                // WParam is the window leaving the chain and LParam is its successor. When the
                // leaving window is the next one here, this window links to the successor itself
                // and does not forward. Otherwise the message is passed on.
                case Win32.WM_CHANGECBCHAIN :
                {
                    // If the viewer that is being removed is my next
                    // viewer, then update my tracking info.
                    if(m.WParam == _NextViewerHandle)
                    {
                        _NextViewerHandle = m.LParam;
                    }
                    // If there is a next viewer registered with us,
                    // then forward on the message unchanged.
                    else if(! _NextViewerHandle.Equals(IntPtr.Zero))
                    {
                        Win32.SendMessage(_NextViewerHandle, m.Msg, m.WParam, m.LParam);
                    }

                    // Handled - no notification, no default handling.
                    m.Result = IntPtr.Zero;
                    break;
                }
                 
                default:
                {
                    base.WndProc(ref m);
                    break;
                }
            }
        }

        /// <summary>
        /// If our HWND handle is changed, update the clipboard chain.
        /// </summary>
        protected override void OnHandleChange()
        {
            // A new handle is not in the chain; Install must be called again after the handle
            // changes.
            Uninstall();
            base.OnHandleChange();
        }

        private void OnClipboardChanged(EventArgs e)
        {
            if (ClipboardChanged != null)
            {
                ClipboardChanged(this, e);
            }
        }

        /// <summary>
        /// Dump the current state of the clipboard, for debugging.
        /// </summary>
        private void DumpClipboard()
        {
            System.Console.WriteLine("================DUMPING CLIPBOARD==============");
            
            // Get the clipboard object.
            IDataObject clipboardObject = Clipboard.GetDataObject();
            
            // Get all formats.
            String[] formats = clipboardObject.GetFormats();
            
            foreach(String format in formats)
            {
                System.Console.WriteLine("==> Format: " + format);
                
                // See if form format has data
                Object dataForFormat = clipboardObject.GetData(format);
                
                // If there is no data, then dump.
                if(dataForFormat == null)
                {
                    System.Console.WriteLine("====> Data: NULL");
                }
                // Else dump the string rep of the data and its type.
                else
                {
                    System.Console.WriteLine("====> Data: " + dataForFormat);
                    System.Console.WriteLine("======> Type: " + dataForFormat.GetType());   
                }
            }
        }
        #endregion
    }

    #endregion
}
