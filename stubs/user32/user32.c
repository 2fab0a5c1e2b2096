/*
 * Stand-in for the two functions of Windows' user32.dll that the program calls, which Mono lacks.
 * Built as libuser32.so beside UsbTranslator.exe, where Mono finds it for "user32.dll". A message
 * is posted as the X11 ClientMessage "_SWF_PostMessageAtom" that Mono's message loop hands to the
 * WndProc of the window named in it.
 */
#include <X11/Xlib.h>
#include <string.h>

#define HWND_BROADCAST ((long)-1)

/* The same name gives the same number in every process, in 0xC000 to 0xFFFF as on Windows. */
unsigned int RegisterWindowMessage(const char *name)
{
    unsigned int hash = 5381;
    while (*name)
        hash = hash * 33 + (unsigned char)*name++;
    return 0xC000 + hash % 0x4000;
}

static void Post(Display *display, Atom atom, Window window, unsigned int msg, int wParam, int lParam)
{
    XEvent event;
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.window = window;
    event.xclient.message_type = atom;
    event.xclient.format = 32;
    event.xclient.data.l[0] = window;
    event.xclient.data.l[1] = msg;
    event.xclient.data.l[2] = wParam;
    event.xclient.data.l[3] = lParam;
    XSendEvent(display, window, False, NoEventMask, &event);
}

/* Posts to each window under the root, children included. */
static void Broadcast(Display *display, Atom atom, Window parent, unsigned int msg, int wParam, int lParam)
{
    Window root, parentOfParent, *children;
    unsigned int count, i;
    if (!XQueryTree(display, parent, &root, &parentOfParent, &children, &count))
        return;
    for (i = 0; i < count; i++)
    {
        Post(display, atom, children[i], msg, wParam, lParam);
        Broadcast(display, atom, children[i], msg, wParam, lParam);
    }
    if (children)
        XFree(children);
}

/* Posts the message to every window (HWND_BROADCAST, the one form the program uses) without
 * waiting for it to be handled; non-zero when sent. */
int SendNotifyMessage(long hWnd, unsigned int msg, int wParam, int lParam)
{
    Display *display;
    if (HWND_BROADCAST != hWnd || !(display = XOpenDisplay(NULL)))
        return 0;
    Broadcast(display, XInternAtom(display, "_SWF_PostMessageAtom", False), DefaultRootWindow(display), msg, wParam, lParam);
    XCloseDisplay(display);
    return 1;
}
