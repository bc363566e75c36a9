/*
 * Stand-in for Windows' user32.dll, gdi32.dll and shlwapi.dll under Mono, where none exists.
 * It exports only the entry points that Cytera.Mesa imports. Where Mono's WinForms driver
 * (its internal class System.Windows.Forms.XplatUI) or the control behind a handle holds the
 * real answer, the call is handed to it through Mono's embedding API; the symbols resolve inside
 * the running mono process. ShowWindow also sets the control's Visible, as WM_SHOWWINDOW does;
 * SendMessage answers LVM_GETHEADER from Mono's ListView. The clipboard viewer is told of changes
 * by a thread that watches the CLIPBOARD selection through XFixes. CreateCompatibleBitmap makes a
 * blank libgdiplus bitmap, which Mono's Image.FromHbitmap takes. The rest return the value that
 * means "nothing happened".
 * Built by the test project and the example into their output folder as libuser32.dll.so;
 * Cytera.Mesa.dll.config beside it maps gdi32.dll, shlwapi.dll and user32 to this library.
 * The shlwapi colour conversions are computed here (hue, luminance and saturation on 0..240).
 */
#include <stdint.h>
#include <string.h>
#include <pthread.h>
#include <unistd.h>
#include <X11/Xlib.h>
#include <X11/extensions/Xfixes.h>
#include <mono/jit/jit.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/class.h>
#include <mono/metadata/object.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/image.h>
#include <mono/metadata/threads.h>

static MonoImage *winforms_image(void)
{
    static MonoImage *image;
    if (!image) image = mono_image_loaded("System.Windows.Forms");
    return image;
}

static MonoClass *winforms_class(const char *name)
{
    MonoImage *image = winforms_image();
    return image ? mono_class_from_name(image, "System.Windows.Forms", name) : NULL;
}

/* Calls a static method of a System.Windows.Forms class and returns its (boxed) result, or NULL. */
static MonoObject *call_static(const char *class_name, const char *name, int argc, void **args)
{
    MonoClass *klass = winforms_class(class_name);
    MonoMethod *method = klass ? mono_class_get_method_from_name(klass, name, argc) : NULL;
    MonoObject *exception = NULL;
    MonoObject *result;
    if (!method) return NULL;
    result = mono_runtime_invoke(method, NULL, args, &exception);
    return exception ? NULL : result;
}

static MonoObject *xplatui(const char *name, int argc, void **args)
{
    return call_static("XplatUI", name, argc, args);
}

static intptr_t unbox_intptr(MonoObject *boxed)
{
    return boxed ? *(intptr_t *)mono_object_unbox(boxed) : 0;
}

intptr_t GetFocus(void)
{
    return unbox_intptr(xplatui("GetFocus", 0, NULL));
}

intptr_t GetParent(intptr_t hwnd)
{
    int32_t with_owner = 0;
    void *args[] = { &hwnd, &with_owner };
    return unbox_intptr(xplatui("GetParent", 2, args));
}

/* Reparents the window's X window to the root window at its place, as a desktop child on
 * Windows; Mono's driver alone keeps it inside its hidden foster parent. */
static void reparent_to_root(intptr_t hwnd)
{
    MonoClass *hwnd_class = winforms_class("Hwnd");
    MonoClass *x11_class = winforms_class("XplatUIX11");
    MonoClassField *whole_field, *display_field;
    void *args[] = { &hwnd };
    MonoObject *hwnd_object = call_static("Hwnd", "ObjectFromHandle", 1, args);
    Display *display = NULL;
    Window whole = 0;
    XWindowAttributes attributes;
    XSetWindowAttributes popup;

    if (!hwnd_object || !x11_class) return;
    whole_field = mono_class_get_field_from_name(hwnd_class, "whole_window");
    display_field = mono_class_get_field_from_name(x11_class, "DisplayHandle");
    if (!whole_field || !display_field) return;
    mono_field_get_value(hwnd_object, whole_field, &whole);
    mono_field_static_get_value(mono_class_vtable(mono_domain_get(), x11_class), display_field, &display);
    if (!display || !whole || !XGetWindowAttributes(display, whole, &attributes)) return;

    popup.override_redirect = True;
    XChangeWindowAttributes(display, whole, CWOverrideRedirect, &popup);
    XReparentWindow(display, whole, DefaultRootWindow(display), attributes.x, attributes.y);
    XFlush(display);
}

intptr_t SetParent(intptr_t child, intptr_t parent)
{
    void *args[] = { &child, &parent };
    intptr_t previous = unbox_intptr(xplatui("SetParent", 2, args));
    if (parent == 0) reparent_to_root(child);
    return previous;
}

/* The managed object of a window handle (Control.FromHandle), or NULL. */
static MonoObject *control_from_handle(intptr_t hwnd)
{
    void *args[] = { &hwnd };
    return call_static("Control", "FromHandle", 1, args);
}

/* Maps or unmaps the window, then sets the control's Visible to the shown state, as the
 * WM_SHOWWINDOW that Windows sends does (VisibleChanged is raised). */
int32_t ShowWindow(intptr_t hwnd, int32_t command)
{
    int32_t visible = command != 0, activate = 1;
    void *args[] = { &hwnd, &visible, &activate };
    MonoObject *result = xplatui("SetVisible", 3, args);
    MonoObject *control = control_from_handle(hwnd), *exception = NULL;
    MonoProperty *property = control ? mono_class_get_property_from_name(winforms_class("Control"), "Visible") : NULL;
    void *value[] = { &visible };
    if (property) mono_property_set_value(property, control, value, &exception);
    return result ? *(int32_t *)mono_object_unbox(result) : 0;
}

/* LVM_GETHEADER: the handle of the header control that Mono's ListView holds in header_control. */
static intptr_t list_view_header(intptr_t hwnd)
{
    MonoClass *list_view = winforms_class("ListView");
    MonoClassField *field = list_view ? mono_class_get_field_from_name(list_view, "header_control") : NULL;
    MonoObject *control = control_from_handle(hwnd), *header = NULL, *exception = NULL, *handle;
    MonoProperty *property;
    if (!field || !control || !mono_object_isinst(control, list_view)) return 0;
    mono_field_get_value(control, field, &header);
    property = header ? mono_class_get_property_from_name(winforms_class("Control"), "Handle") : NULL;
    if (!property) return 0;
    handle = mono_property_get_value(property, header, NULL, &exception);
    return exception ? 0 : unbox_intptr(handle);
}

#define LVM_GETHEADER 0x101F

intptr_t SendMessage(intptr_t hwnd, int32_t message, intptr_t wparam, intptr_t lparam)
{
    void *args[] = { &hwnd, &message, &wparam, &lparam };
    MonoClass *klass = winforms_class("XplatUI");
    MonoMethod *method = NULL;
    MonoObject *exception = NULL, *result;
    void *iter = NULL;
    if (message == LVM_GETHEADER) return list_view_header(hwnd);
    /* XplatUI.SendMessage has two overloads of which the one taking (IntPtr, Msg, IntPtr, IntPtr) is wanted. */
    while (klass && (method = mono_class_get_methods(klass, &iter)))
        if (!strcmp(mono_method_get_name(method), "SendMessage") &&
            mono_signature_get_param_count(mono_method_signature(method)) == 4) break;
    if (!method) return 0;
    result = mono_runtime_invoke(method, NULL, args, &exception);
    return exception ? 0 : unbox_intptr(result);
}

int32_t FlashWindowEx(void *info) { return 0; }

/* The clipboard viewer: a thread watches the CLIPBOARD selection's owner through XFixes and posts
 * WM_DRAWCLIPBOARD to the current viewer. Mono sets the owner once per data format, so the
 * notifications that arrive within a tenth of a second are one change, as on Windows. The watcher
 * never joins the Mono runtime, so the runtime's shutdown never waits for it. */
#define WM_DRAWCLIPBOARD 0x0308
static volatile intptr_t clipboard_viewer;

/* Reads the notifications waiting; nonzero when there were any. */
static int drain_events(Display *display)
{
    XEvent event;
    int any = 0;
    for (; XPending(display); any = 1) XNextEvent(display, &event);
    return any;
}

/* Posts from a thread of its own: a thread that has joined the runtime stays in the collector's
 * list until it ends, and the collector could not stop the watcher while it waits on X. */
static void *post_clipboard_change(void *args)
{
    MonoThread *thread = mono_thread_attach(mono_get_root_domain());
    xplatui("PostMessage", 4, (void **)args);
    mono_thread_detach(thread);
    return NULL;
}

static void *watch_clipboard(void *unused)
{
    Display *display = XOpenDisplay(NULL);
    int event_base, error_base;
    int32_t message = WM_DRAWCLIPBOARD;
    intptr_t viewer, zero = 0;
    void *args[] = { &viewer, &message, &zero, &zero };
    pthread_t poster;
    XEvent event;
    if (!display || !XFixesQueryExtension(display, &event_base, &error_base)) return NULL;
    XFixesSelectSelectionInput(display, DefaultRootWindow(display), XInternAtom(display, "CLIPBOARD", False),
                               XFixesSetSelectionOwnerNotifyMask);
    for (;;) {
        XNextEvent(display, &event);
        if (event.type != event_base + XFixesSelectionNotify) continue;
        do usleep(100000); while (drain_events(display));
        viewer = clipboard_viewer;
        if (viewer && pthread_create(&poster, NULL, post_clipboard_change, args) == 0) pthread_join(poster, NULL);
    }
    return NULL;
}

static void start_clipboard_watch(void)
{
    pthread_t watcher;
    pthread_create(&watcher, NULL, watch_clipboard, NULL);
}

intptr_t SetClipboardViewer(intptr_t hwnd)
{
    static pthread_once_t once = PTHREAD_ONCE_INIT;
    intptr_t previous = clipboard_viewer;
    pthread_once(&once, start_clipboard_watch);
    clipboard_viewer = hwnd;
    return previous;
}

int32_t ChangeClipboardChain(intptr_t hwnd, intptr_t next)
{
    if (clipboard_viewer == hwnd) clipboard_viewer = next;
    return 0;
}

intptr_t CreateCompatibleDC(intptr_t hdc) { return 0; }
/* Under Mono, Image.FromHbitmap takes a libgdiplus bitmap as the HBITMAP, so a blank one of the
 * asked size is made (0 on failure); DeleteObject frees it. */
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipDisposeImage(void *image);
#define PixelFormat32bppARGB 0x26200A

intptr_t CreateCompatibleBitmap(intptr_t hdc, int32_t width, int32_t height)
{
    void *bitmap = NULL;
    return GdipCreateBitmapFromScan0(width, height, 0, PixelFormat32bppARGB, NULL, &bitmap) == 0 ? (intptr_t)bitmap : 0;
}

intptr_t SelectObject(intptr_t hdc, intptr_t object) { return 0; }
int32_t BitBlt(intptr_t dest, int32_t x, int32_t y, int32_t width, int32_t height, intptr_t source, int32_t sx, int32_t sy, int32_t rop) { return 0; }
int32_t DeleteDC(intptr_t hdc) { return 0; }
int32_t DeleteObject(intptr_t object) { return object && GdipDisposeImage((void *)object) == 0; }

/* shlwapi: RGB <-> HLS on the 0..240 scale that Windows uses; a grey has the undefined hue 160. */
#define HLSMAX 240
#define RGBMAX 255
#define UNDEFINED_HUE (HLSMAX * 2 / 3)

int32_t ColorRGBToHLS(int32_t rgb, int16_t *hue, int16_t *luminance, int16_t *saturation)
{
    int r = rgb & 0xFF, g = (rgb >> 8) & 0xFF, b = (rgb >> 16) & 0xFF;
    int max = r > g ? (r > b ? r : b) : (g > b ? g : b);
    int min = r < g ? (r < b ? r : b) : (g < b ? g : b);
    int h, l = ((max + min) * HLSMAX + RGBMAX) / (2 * RGBMAX), s;
    if (max == min) {
        s = 0;
        h = UNDEFINED_HUE;
    } else {
        int range = max - min;
        int rdelta = ((max - r) * (HLSMAX / 6) + range / 2) / range;
        int gdelta = ((max - g) * (HLSMAX / 6) + range / 2) / range;
        int bdelta = ((max - b) * (HLSMAX / 6) + range / 2) / range;
        if (l <= HLSMAX / 2)
            s = (range * HLSMAX + (max + min) / 2) / (max + min);
        else
            s = (range * HLSMAX + (2 * RGBMAX - max - min) / 2) / (2 * RGBMAX - max - min);
        if (r == max) h = bdelta - gdelta;
        else if (g == max) h = HLSMAX / 3 + rdelta - bdelta;
        else h = 2 * HLSMAX / 3 + gdelta - rdelta;
        if (h < 0) h += HLSMAX;
        if (h > HLSMAX) h -= HLSMAX;
    }
    *hue = (int16_t)h;
    *luminance = (int16_t)l;
    *saturation = (int16_t)s;
    return 0;
}

static int hue_to_rgb(int n1, int n2, int hue)
{
    if (hue < 0) hue += HLSMAX;
    if (hue > HLSMAX) hue -= HLSMAX;
    if (hue < HLSMAX / 6) return n1 + ((n2 - n1) * hue + HLSMAX / 12) / (HLSMAX / 6);
    if (hue < HLSMAX / 2) return n2;
    if (hue < HLSMAX * 2 / 3) return n1 + ((n2 - n1) * (HLSMAX * 2 / 3 - hue) + HLSMAX / 12) / (HLSMAX / 6);
    return n1;
}

int32_t ColorHLSToRGB(int16_t hue, int16_t luminance, int16_t saturation)
{
    int r, g, b;
    if (saturation == 0) {
        r = g = b = luminance * RGBMAX / HLSMAX;
    } else {
        int magic2 = luminance <= HLSMAX / 2
            ? (luminance * (HLSMAX + saturation) + HLSMAX / 2) / HLSMAX
            : luminance + saturation - (luminance * saturation + HLSMAX / 2) / HLSMAX;
        int magic1 = 2 * luminance - magic2;
        r = (hue_to_rgb(magic1, magic2, hue + HLSMAX / 3) * RGBMAX + HLSMAX / 2) / HLSMAX;
        g = (hue_to_rgb(magic1, magic2, hue) * RGBMAX + HLSMAX / 2) / HLSMAX;
        b = (hue_to_rgb(magic1, magic2, hue - HLSMAX / 3) * RGBMAX + HLSMAX / 2) / HLSMAX;
    }
    if (r > 255) r = 255; if (g > 255) g = 255; if (b > 255) b = 255;
    if (r < 0) r = 0; if (g < 0) g = 0; if (b < 0) b = 0;
    return r | (g << 8) | (b << 16);
}
