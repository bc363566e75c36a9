namespace Cytera.Mesa.Gui.Controls {
    using System;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using System.ComponentModel.Design;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using mshtml;
    using Cytera.Mesa.Util;

    /// <summary>
    /// <see cref="WebBrowser" /> class decorator that provides
    /// strongly-typed events for the underlying DOM document elements.
    /// </summary>
    public class BetterWebBrowser : WebBrowser, HTMLDocumentEvents2 {
        /// <summary>
        /// The URI string that points to the blank navigation page about:blank.
        /// </summary>
        public static readonly string BlankPageUriString = "about:blank";
        /// <summary>
        /// The only connection point this control hooks is HTMLDocumentEvents2, the interface this
        /// class implements as the event sink. Adding a GUID here also requires implementing that
        /// interface, or the advise gives the document a sink it cannot call.
        /// </summary>
        private static readonly Guid[] DocumentGuids = new Guid[] { typeof(HTMLDocumentEvents2).GUID };

        /// <summary>
        /// This is the document whose events are currently wired to this control.
        /// SetDocumentConnectionPoint compares against it to tell a new document from the same one,
        /// and unadvises it before the replacement is advised.
        /// </summary>
        private IHTMLDocument2 _OldDocument = null;
        /// <summary>
        /// The manager is created once and gets this instance as the sink, so every advise it makes
        /// routes the document's events into the HTMLDocumentEvents2 members below.
        /// </summary>
        private ConnectionPointManager _ConnectionPointManager = null;

        /// <summary>
        /// Initializes a new BetterWebBrowser instance.
        /// </summary>
        public BetterWebBrowser() : base() {
            // This runs before any document exists, so nothing is advised until the first
            // OnDocumentCompleted.
            this._ConnectionPointManager = new ConnectionPointManager(this);
        }

        /// <summary>
        /// Gets a value indicating whether true if this browser currently has
        /// a valid document loaded; false if the document is
        /// null or the blank page.
        /// </summary>
        public bool HasDocument {
            get {
                // The blank page counts as "no document", so NavigateBlank makes this false. The
                // comparison is ordinal and case-sensitive against AbsoluteUri, and it
                // short-circuits, so a null Document or Url yields false without throwing.
                return this.Document != null && this.Document.Url != null && !this.Document.Url.AbsoluteUri.Equals(BlankPageUriString);
            }
        }

        /// <summary>
        /// Gets an unmanaged reference to the current document contained in the browser.
        /// </summary>
        public IHTMLDocument2 UnmanagedDocument {
            get {
                // Document is read once into a local so the null check and the dereference see the
                // same object.
                var doc = this.Document;
                // The "as" cast returns null rather than throwing when the DOM object does not
                // expose IHTMLDocument2. Callers must handle null both before any navigation and
                // in that case.
                return doc == null ? null : doc.DomDocument as IHTMLDocument2;
            }
        }

        /// <summary>
        /// Gets the URL associated with the current document.
        /// </summary>
        public Uri DocumentUrl {
            get {
                // Document is read once into a local for the same reason. The result is null when
                // no document is loaded.
                var doc = this.Document;
                return doc == null ? null : doc.Url;
            }
        }

        /// <summary>
        /// Gets the text that the user has selected in the browser.
        /// </summary>
        public string SelectedText {
            get {
                string result = null;
                try {
                    var doc = this.UnmanagedDocument;
                    if (doc != null) {
                        var selectionObject = doc.selection;
                        // The direct cast assumes a text selection. When the selection's range is
                        // not an IHTMLTxtRange, the cast throws, the catch below absorbs it, and
                        // the property returns null.
                        var textRange = (IHTMLTxtRange)selectionObject.createRange();

                        // This can be an empty string or null when nothing is selected. Callers
                        // should treat both as "no selection".
                        result = textRange.text;
                    }
                } catch (Exception) { }
                // This is null when there is no document or when any step above threw. The
                // property never throws.
                return result;
            }
        }

        /// <summary>
        /// Raised when the user has clicked somewhere in the document.
        /// </summary>
        public event BetterWebBrowserEventHandler DocumentClick;

        /// <summary>
        /// Raised when the document has gained focus.
        /// </summary>
        public event BetterWebBrowserEventHandler DocumentFocusGained;

        /// <summary>
        /// Raised when the document has lost focus.
        /// </summary>
        public event BetterWebBrowserEventHandler DocumentFocusLost;

        /// <summary>
        /// Raised when a key is pressed on the keyboard.
        /// </summary>
        public event BetterWebBrowserEventHandler DocumentKeyDown;

        /// <summary>
        /// Raised when the state of a key changes on the keyboard from
        /// down to up.
        /// </summary>
        public event BetterWebBrowserEventHandler DocumentKeyPress;

        /// <summary>
        /// Raised when a key is released on the keyboard.
        /// </summary>
        public event BetterWebBrowserEventHandler DocumentKeyUp;

        /// <summary>
        /// Raised when a mouse button has been pressed down in the document.
        /// </summary>
        public event BetterWebBrowserEventHandler DocumentMouseDown;

        /// <summary>
        /// Raised when a mouse button has been released in the document.
        /// </summary>
        public event BetterWebBrowserEventHandler DocumentMouseUp;

        /// <summary>
        /// Raised when the user has begun selecting something in the browser.
        /// </summary>
        public event BetterWebBrowserEventHandler DocumentSelectionStarted;

        /// <summary>
        /// Raised when the content selection in the browser has changed.
        /// </summary>
        public event BetterWebBrowserEventHandler DocumentSelectionChanged;

        /// <summary>
        /// Refreshes the current document.
        /// </summary>
        public void RefreshDocument() {
            // Completely asks for a full reload rather than one that may be served from the cache.
            this.Refresh(WebBrowserRefreshOption.Completely);
        }

        /// <summary>
        /// Navigates the web browser to the blank page.
        /// </summary>
        public void NavigateBlank() {
            // Loading the blank page replaces the document. On completion, the connection point
            // moves to the blank document, and HasDocument becomes false.
            this.Navigate(BlankPageUriString);
        }

        /// <summary>
        /// Navigates to the blank page and then the designated URL to perform a complete page refresh.
        /// </summary>
        /// <param name="url">URL to navigate to after the blank page loads.</param>
        public void NavigateRefresh(Uri url) {
            // The blank navigation is issued first so the target URL is loaded as a fresh document
            // rather than a refresh of the current one.
            NavigateBlank();
            // This call follows the blank navigation immediately and does not wait for the blank
            // page to complete.
            Navigate(url);
        }

        #region HTMLDocumentEvents2
        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “activate” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onactivate(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “afterupdate” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onafterupdate(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “beforeactivate” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool onbeforeactivate(IHTMLEventObj pEvtObj) {
            // Returning true lets the default action run. None of the bool handlers in this region
            // cancel an event.
            return true;
        }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “beforedeactivate” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool onbeforedeactivate(IHTMLEventObj pEvtObj) {
            return true;
        }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “beforeeditfocus” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onbeforeeditfocus(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “beforeupdate” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool onbeforeupdate(IHTMLEventObj pEvtObj) { return true; }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “cellchange” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void oncellchange(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “click” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool onclick(IHTMLEventObj pEvtObj) {
            // Subscribers run synchronously inside the COM callback, before the default click
            // action. Long work here delays the browser's own handling.
            OnDocumentClick(new BetterWebBrowserEventArgs(pEvtObj));
            // The value returned to the browser is fixed at true, so subscribers cannot cancel the
            // click through the event args' return path here.
            return true;
        }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “contextmenu” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool oncontextmenu(IHTMLEventObj pEvtObj) {
            return true;
        }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “controlselect” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool oncontrolselect(IHTMLEventObj pEvtObj) { return true; }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “dataavailable” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void ondataavailable(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “datasetchanged” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void ondatasetchanged(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “datasetcomplete” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void ondatasetcomplete(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “dblclick” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool ondblclick(IHTMLEventObj pEvtObj) { return true; }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “deactivate” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void ondeactivate(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “dragstart” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool ondragstart(IHTMLEventObj pEvtObj) { return true; }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “errorupdate” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool onerrorupdate(IHTMLEventObj pEvtObj) { return true; }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “focusin” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onfocusin(IHTMLEventObj pEvtObj) {
            // "focusin" bubbles, so this fires for focus moving onto any element in the document,
            // not only for the document as a whole.
            OnDocumentFocusGained(new BetterWebBrowserEventArgs(pEvtObj));
        }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “focusout” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onfocusout(IHTMLEventObj pEvtObj) {
            // "focusout" also bubbles, so moving focus between two elements in the same page
            // raises this and then DocumentFocusGained.
            OnDocumentFocusLost(new BetterWebBrowserEventArgs(pEvtObj));
        }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “help” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool onhelp(IHTMLEventObj pEvtObj) { return true; }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “keydown” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onkeydown(IHTMLEventObj pEvtObj) {
            // Key down is raised once per physical press and repeats with auto-repeat.
            // DocumentKeyPress follows only for character-producing keys.
            OnDocumentKeyDown(new BetterWebBrowserEventArgs(pEvtObj));
        }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “keypress” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool onkeypress(IHTMLEventObj pEvtObj) {
            // Key press is raised after key down and before key up, and the default handling
            // proceeds because this returns true.
            OnDocumentKeyPress(new BetterWebBrowserEventArgs(pEvtObj));
            return true;
        }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “keyup” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onkeyup(IHTMLEventObj pEvtObj) {
            OnDocumentKeyUp(new BetterWebBrowserEventArgs(pEvtObj));
        }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “mousedown” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onmousedown(IHTMLEventObj pEvtObj) {
            // Mouse down fires before mouse up and click for the same button press, so subscribers
            // to all three see them in that order.
            OnDocumentMouseDown(new BetterWebBrowserEventArgs(pEvtObj));
        }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “mousemove” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onmousemove(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “mouseout” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onmouseout(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “mouseover” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onmouseover(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “mouseup” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onmouseup(IHTMLEventObj pEvtObj) {
            OnDocumentMouseUp(new BetterWebBrowserEventArgs(pEvtObj));
        }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “mousewheel” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool onmousewheel(IHTMLEventObj pEvtObj) { return true; }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “propertychange” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onpropertychange(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “readystatechange” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onreadystatechange(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “rowenter” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onrowenter(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “rowexit” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool onrowexit(IHTMLEventObj pEvtObj) { return true; }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “rowsdelete” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onrowsdelete(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “rowsinserted” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onrowsinserted(IHTMLEventObj pEvtObj) { }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “selectionchange” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        public void onselectionchange(IHTMLEventObj pEvtObj) {
            // "selectionchange" can fire many times during a single drag selection. Reading
            // SelectedText here reflects the selection at that moment.
            OnDocumentSelectionChanged(new BetterWebBrowserEventArgs(pEvtObj));
        }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “selectstart” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool onselectstart(IHTMLEventObj pEvtObj) {
            // "selectstart" fires once when a selection begins, before the
            // DocumentSelectionChanged events. Returning true lets the selection proceed.
            OnDocumentSelectionStart(new BetterWebBrowserEventArgs(pEvtObj));
            return true;
        }

        /// <summary>
        /// Event from HTMLDocumentEvents2 covering “stop” event.
        /// </summary>
        /// <param name="pEvtObj">HTML data event object.</param>
        /// <returns>`true` to allow the default handler to process the event or `false` to cancel the event.</returns>
        public bool onstop(IHTMLEventObj pEvtObj) { return true; }
        #endregion

        /// <summary>
        /// Raises the DocumentClick event.
        /// </summary>
        /// <param name="e">BetterWebBrowserEventArgs object containing event data.</param>
        protected virtual void OnDocumentClick(BetterWebBrowserEventArgs e) {
            // The delegate is read twice, so this check and the invoke assume subscriptions are
            // not changed from another thread in between. COM document events arrive on the
            // control's UI thread.
            if (DocumentClick != null) {
                DocumentClick(this, e);
            }
        }

        /// <summary>
        /// Raises the DocumentFocusGained event.
        /// </summary>
        /// <param name="e">BetterWebBrowserEventArgs object containing event data.</param>
        protected virtual void OnDocumentFocusGained(BetterWebBrowserEventArgs e) {
            // This follows the same null-check-then-invoke pattern. With no subscribers, the event
            // object is created and discarded.
            if (DocumentFocusGained != null) {
                DocumentFocusGained(this, e);
            }
        }

        /// <summary>
        /// Raises the DocumentFocusLost event.
        /// </summary>
        /// <param name="e">BetterWebBrowserEventArgs object containing event data.</param>
        protected virtual void OnDocumentFocusLost(BetterWebBrowserEventArgs e) {
            if (DocumentFocusLost != null) {
                DocumentFocusLost(this, e);
            }
        }

        /// <summary>
        /// Raises the DocumentKeyDown event.
        /// </summary>
        /// <param name="e">BetterWebBrowserEventArgs object containing event data.</param>
        protected virtual void OnDocumentKeyDown(BetterWebBrowserEventArgs e) {
            if (DocumentKeyDown != null) {
                DocumentKeyDown(this, e);
            }
        }

        /// <summary>
        /// Raises the DocumentKeyPress event.
        /// </summary>
        /// <param name="e">BetterWebBrowserEventArgs object containing event data.</param>
        protected virtual void OnDocumentKeyPress(BetterWebBrowserEventArgs e) {
            if (DocumentKeyPress != null) {
                DocumentKeyPress(this, e);
            }
        }

        /// <summary>
        /// Raises the DocumentKeyUp event.
        /// </summary>
        /// <param name="e">BetterWebBrowserEventArgs object containing event data.</param>
        protected virtual void OnDocumentKeyUp(BetterWebBrowserEventArgs e) {
            if (DocumentKeyUp != null) {
                DocumentKeyUp(this, e);
            }
        }

        /// <summary>
        /// Raises the DocumentMouseDown event.
        /// </summary>
        /// <param name="e">BetterWebBrowserEventArgs object containing event data.</param>
        protected virtual void OnDocumentMouseDown(BetterWebBrowserEventArgs e) {
            if (DocumentMouseDown != null) {
                DocumentMouseDown(this, e);
            }
        }

        /// <summary>
        /// Raises the DocumentMouseUp event.
        /// </summary>
        /// <param name="e">BetterWebBrowserEventArgs object containing event data.</param>
        protected virtual void OnDocumentMouseUp(BetterWebBrowserEventArgs e) {
            if (DocumentMouseUp != null) {
                DocumentMouseUp(this, e);
            }
        }

        /// <summary>
        /// Raises the DocumentSelectionStarted event.
        /// </summary>
        /// <param name="e">BetterWebBrowserEventArgs object containing event data.</param>
        protected virtual void OnDocumentSelectionStart(BetterWebBrowserEventArgs e) {
            // The event name DocumentSelectionStarted differs from this method's name
            // OnDocumentSelectionStart. Overrides must use the method name as it stands.
            if (DocumentSelectionStarted != null) {
                DocumentSelectionStarted(this, e);
            }
        }

        /// <summary>
        /// Raises the DocumentSelectionChanged event.
        /// </summary>
        /// <param name="e">BetterWebBrowserEventArgs object containing event data.</param>
        protected virtual void OnDocumentSelectionChanged(BetterWebBrowserEventArgs e) {
            if (DocumentSelectionChanged != null) {
                DocumentSelectionChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the DocumentCompleted event.
        /// </summary>
        /// <param name="e">A WebBrowserDocumentCompletedEventArgs that contains the event data.</param>
        protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e) {
            base.OnDocumentCompleted(e);
            // This runs after base.OnDocumentCompleted, so DocumentCompleted subscribers run
            // before the new document's events are hooked. DocumentCompleted can fire more than
            // once per page, and the same-document check in SetDocumentConnectionPoint keeps
            // repeats from advising twice.
            this.SetDocumentConnectionPoint(DocumentGuids);
        }

        /// <summary>
        /// Sets document event handling on HTMLDocumentEvents2 or HTMLWindowEvents2 connection point.
        /// </summary>
        /// <param name="guids">An enumerator of GUID constant identifier(s) of the event handler(s) being set.</param>
        protected void SetDocumentConnectionPoint(Guid[] guids) {
            // This is null before any document loads or when the DOM object is not an
            // IHTMLDocument2. Null is still compared and recorded like any other document.
            var doc = this.UnmanagedDocument;
            // Reference equality on the document means repeated completions for the same document
            // do nothing. Without this check, the same sink would be advised again and each DOM
            // event would be delivered more than once.
            if (doc == this._OldDocument) {
                return;
            }
            var oldConnectionPointContainer = this._OldDocument as IConnectionPointContainer;
            var newConnectionPointContainer = doc as IConnectionPointContainer;
            // The new document is recorded before the loop. A second call for the same document
            // therefore returns early, even if it arrives while the advises are still in progress.
            this._OldDocument = doc;
            // For each GUID, the old document's connection is unadvised before the new one is
            // advised. This keeps at most one document feeding events to this control. Either
            // container can be null, when there was no previous document or the new one is not an
            // IHTMLDocument2.
            foreach (var guid in guids) {
                // Unadvising uses the old container, which is null on the first call because no
                // document has been wired yet.
                this._ConnectionPointManager.ConnectionPointUnadvise(oldConnectionPointContainer, guid);
                // Advising the new container makes this control's HTMLDocumentEvents2 methods
                // receive that document's events from now on.
                this._ConnectionPointManager.ConnectionPointAdvise(newConnectionPointContainer, guid);
            }
        }
    }
}
