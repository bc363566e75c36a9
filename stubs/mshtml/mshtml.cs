// Stand-in for the MSHTML interop assembly (Microsoft.mshtml), which no package serves: just the
// COM interfaces that BetterWebBrowser implements or calls, with the interface GUIDs and DISPIDs
// of the published MSHTML type library. They are dispatch interfaces, so calls and events bind by
// DISPID and the members left out do not matter. Under Mono the WebBrowser has no HTML engine, so
// no document ever raises these events here.
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>The event object passed to each document event.</summary>
    [ComImport, Guid("3050F32D-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLEventObj
    {
    }

    /// <summary>A document: only its selection.</summary>
    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
        IHTMLSelectionObject selection { [DispId(1017)] get; }
    }

    /// <summary>The document's selection: only the range it covers.</summary>
    [ComImport, Guid("3050F25A-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLSelectionObject
    {
        [DispId(1001)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object createRange();
    }

    /// <summary>A text range: only its text.</summary>
    [ComImport, Guid("3050F220-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLTxtRange
    {
        string text { [DispId(1004)] get; }
    }

    /// <summary>The document's event sink interface.</summary>
    [ComImport, Guid("3050F613-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocumentEvents2
    {
        [DispId(-2147418102)] bool onhelp(IHTMLEventObj pEvtObj);
        [DispId(-600)] bool onclick(IHTMLEventObj pEvtObj);
        [DispId(-601)] bool ondblclick(IHTMLEventObj pEvtObj);
        [DispId(-602)] void onkeydown(IHTMLEventObj pEvtObj);
        [DispId(-604)] void onkeyup(IHTMLEventObj pEvtObj);
        [DispId(-603)] bool onkeypress(IHTMLEventObj pEvtObj);
        [DispId(-605)] void onmousedown(IHTMLEventObj pEvtObj);
        [DispId(-606)] void onmousemove(IHTMLEventObj pEvtObj);
        [DispId(-607)] void onmouseup(IHTMLEventObj pEvtObj);
        [DispId(-2147418103)] void onmouseout(IHTMLEventObj pEvtObj);
        [DispId(-2147418104)] void onmouseover(IHTMLEventObj pEvtObj);
        [DispId(-609)] void onreadystatechange(IHTMLEventObj pEvtObj);
        [DispId(-2147418108)] bool onbeforeupdate(IHTMLEventObj pEvtObj);
        [DispId(-2147418107)] void onafterupdate(IHTMLEventObj pEvtObj);
        [DispId(-2147418106)] bool onrowexit(IHTMLEventObj pEvtObj);
        [DispId(-2147418105)] void onrowenter(IHTMLEventObj pEvtObj);
        [DispId(-2147418101)] bool ondragstart(IHTMLEventObj pEvtObj);
        [DispId(-2147418100)] bool onselectstart(IHTMLEventObj pEvtObj);
        [DispId(-2147418099)] bool onerrorupdate(IHTMLEventObj pEvtObj);
        [DispId(1023)] bool oncontextmenu(IHTMLEventObj pEvtObj);
        [DispId(1026)] bool onstop(IHTMLEventObj pEvtObj);
        [DispId(-2147418080)] void onrowsdelete(IHTMLEventObj pEvtObj);
        [DispId(-2147418079)] void onrowsinserted(IHTMLEventObj pEvtObj);
        [DispId(-2147418078)] void oncellchange(IHTMLEventObj pEvtObj);
        [DispId(-2147418093)] void onpropertychange(IHTMLEventObj pEvtObj);
        [DispId(-2147418098)] void ondatasetchanged(IHTMLEventObj pEvtObj);
        [DispId(-2147418097)] void ondataavailable(IHTMLEventObj pEvtObj);
        [DispId(-2147418096)] void ondatasetcomplete(IHTMLEventObj pEvtObj);
        [DispId(1027)] void onbeforeeditfocus(IHTMLEventObj pEvtObj);
        [DispId(1037)] void onselectionchange(IHTMLEventObj pEvtObj);
        [DispId(1036)] bool oncontrolselect(IHTMLEventObj pEvtObj);
        [DispId(1033)] bool onmousewheel(IHTMLEventObj pEvtObj);
        [DispId(1048)] void onfocusin(IHTMLEventObj pEvtObj);
        [DispId(1049)] void onfocusout(IHTMLEventObj pEvtObj);
        [DispId(1044)] void onactivate(IHTMLEventObj pEvtObj);
        [DispId(1045)] void ondeactivate(IHTMLEventObj pEvtObj);
        [DispId(1047)] bool onbeforeactivate(IHTMLEventObj pEvtObj);
        [DispId(1034)] bool onbeforedeactivate(IHTMLEventObj pEvtObj);
    }
}
