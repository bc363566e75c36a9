/*
 * Stand-in for Windows' user32.dll and gdi32.dll under Mono, where neither exists.
 * It exports only the entry points that Cytera.Mesa imports. Where Mono's WinForms driver
 * (its internal class System.Windows.Forms.XplatUI) holds the real answer, the call is handed to
 * it through Mono's embedding API; the symbols resolve inside the running mono process. The rest
 * return the value that means "nothing happened".
 * Built by the test project and the example into their output folder as libuser32.dll.so;
 * Cytera.Mesa.dll.config beside it maps gdi32.dll and user32 to this library.
 */
#include <stdint.h>
#include <string.h>
#include <X11/Xlib.h>
#include <mono/jit/jit.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/class.h>
#include <mono/metadata/object.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/image.h>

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

/* Calls a static method of XplatUI and returns its boxed result, or NULL. */
static MonoObject *xplatui(const char *name, int argc, void **args)
{
    MonoClass *klass = winforms_class("XplatUI");
    MonoMethod *method = klass ? mono_class_get_method_from_name(klass, name, argc) : NULL;
    MonoObject *exception = NULL;
    MonoObject *result;
    if (!method) return NULL;
    result = mono_runtime_invoke(method, NULL, args, &exception);
    return exception ? NULL : result;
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
    MonoMethod *from_handle = hwnd_class ? mono_class_get_method_from_name(hwnd_class, "ObjectFromHandle", 1) : NULL;
    MonoClassField *whole_field, *display_field;
    MonoObject *exception = NULL, *hwnd_object;
    void *args[] = { &hwnd };
    Display *display = NULL;
    Window whole = 0;
    XWindowAttributes attributes;
    XSetWindowAttributes popup;

    if (!from_handle || !x11_class) return;
    hwnd_object = mono_runtime_invoke(from_handle, NULL, args, &exception);
    if (exception || !hwnd_object) return;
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

int32_t ShowWindow(intptr_t hwnd, int32_t command)
{
    int32_t visible = command != 0, activate = 1;
    void *args[] = { &hwnd, &visible, &activate };
    MonoObject *result = xplatui("SetVisible", 3, args);
    return result ? *(int32_t *)mono_object_unbox(result) : 0;
}

intptr_t SendMessage(intptr_t hwnd, int32_t message, intptr_t wparam, intptr_t lparam)
{
    void *args[] = { &hwnd, &message, &wparam, &lparam };
    MonoClass *klass = winforms_class("XplatUI");
    MonoMethod *method = NULL;
    MonoObject *exception = NULL, *result;
    void *iter = NULL;
    /* XplatUI.SendMessage has two overloads of which the one taking (IntPtr, Msg, IntPtr, IntPtr) is wanted. */
    while (klass && (method = mono_class_get_methods(klass, &iter)))
        if (!strcmp(mono_method_get_name(method), "SendMessage") &&
            mono_signature_get_param_count(mono_method_signature(method)) == 4) break;
    if (!method) return 0;
    result = mono_runtime_invoke(method, NULL, args, &exception);
    return exception ? 0 : unbox_intptr(result);
}

int32_t FlashWindowEx(void *info) { return 0; }
intptr_t SetClipboardViewer(intptr_t hwnd) { return 0; }
int32_t ChangeClipboardChain(intptr_t hwnd, intptr_t next) { return 0; }

intptr_t CreateCompatibleDC(intptr_t hdc) { return 0; }
intptr_t CreateCompatibleBitmap(intptr_t hdc, int32_t width, int32_t height) { return 0; }
intptr_t SelectObject(intptr_t hdc, intptr_t object) { return 0; }
int32_t BitBlt(intptr_t dest, int32_t x, int32_t y, int32_t width, int32_t height, intptr_t source, int32_t sx, int32_t sy, int32_t rop) { return 0; }
int32_t DeleteDC(intptr_t hdc) { return 0; }
int32_t DeleteObject(intptr_t object) { return 0; }
