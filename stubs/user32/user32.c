/*
 * Stand-in for the Windows calls that find a window by its class (user32.dll), which Linux lacks.
 * PlatformCommon's ProcessMemory calls them as on Windows; Mono maps "user32" to this library off
 * Windows (PlatformCommon.dll.config). The windows are the X11 top-level windows of $DISPLAY: the
 * class is WM_CLASS, the title WM_NAME and the owning process _NET_WM_PID. Xlib is loaded at run
 * time, so no X11 headers are needed to build it.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <string.h>

typedef unsigned long Window, Atom;
typedef struct { char *res_name, *res_class; } XClassHint;

static void *display;
static void *(*pXOpenDisplay)(const char *);
static Window (*pXDefaultRootWindow)(void *);
static int (*pXQueryTree)(void *, Window, Window *, Window *, Window **, unsigned int *);
static int (*pXGetClassHint)(void *, Window, XClassHint *);
static int (*pXFetchName)(void *, Window, char **);
static Atom (*pXInternAtom)(void *, const char *, int);
static int (*pXGetWindowProperty)(void *, Window, Atom, long, long, int, Atom, Atom *, int *, unsigned long *, unsigned long *, unsigned char **);
static int (*pXFree)(void *);

static int Open(void)
{
    void *x11 = display ? NULL : dlopen("libX11.so.6", RTLD_NOW);
    if (x11)
    {
        pXOpenDisplay = dlsym(x11, "XOpenDisplay");
        pXDefaultRootWindow = dlsym(x11, "XDefaultRootWindow");
        pXQueryTree = dlsym(x11, "XQueryTree");
        pXGetClassHint = dlsym(x11, "XGetClassHint");
        pXFetchName = dlsym(x11, "XFetchName");
        pXInternAtom = dlsym(x11, "XInternAtom");
        pXGetWindowProperty = dlsym(x11, "XGetWindowProperty");
        pXFree = dlsym(x11, "XFree");
        display = pXOpenDisplay(NULL);
    }
    return display != NULL;
}

/* UTF-16 (as Mono passes a CharSet.Unicode string) equals the 8-bit text */
static int Equal(const uint16_t *wide, const char *text)
{
    if (!text)
        return 0;
    while (*wide && *wide == (unsigned char)*text)
        wide++, text++;
    return *wide == 0 && *text == 0;
}

void *FindWindowW(const uint16_t *className, const uint16_t *windowName)
{
    Window root, parent, *children, found = 0;
    unsigned int count;
    if (!Open() || !pXQueryTree(display, pXDefaultRootWindow(display), &root, &parent, &children, &count))
        return NULL;
    for (unsigned int i = 0; i < count && !found; i++)
    {
        XClassHint hint = { NULL, NULL };
        char *name = NULL;
        int match = !className || (pXGetClassHint(display, children[i], &hint) && Equal(className, hint.res_class));
        if (match && windowName)
            match = pXFetchName(display, children[i], &name) && Equal(windowName, name);
        if (match)
            found = children[i];
        if (hint.res_name)
            pXFree(hint.res_name);
        if (hint.res_class)
            pXFree(hint.res_class);
        if (name)
            pXFree(name);
    }
    if (children)
        pXFree(children);
    return (void *)found;
}

uint32_t GetWindowThreadProcessId(void *window, uint32_t *processId)
{
    Atom type;
    int format;
    unsigned long items, after;
    unsigned char *data = NULL;
    *processId = 0;
    if (Open() && pXGetWindowProperty(display, (Window)window, pXInternAtom(display, "_NET_WM_PID", 0), 0, 1, 0, 6 /* XA_CARDINAL */,
                                      &type, &format, &items, &after, &data) == 0 && data && items == 1)
        *processId = (uint32_t)*(unsigned long *)data;
    if (data)
        pXFree(data);
    return *processId ? 1 : 0;
}
