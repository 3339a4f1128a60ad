/* Stand-in for user32.dll: the window functions Utils.Win32.NativeMethods declares (EnumWindows,
   FindWindow, GetWindowText, GetParent, GetWindowPlacement, SetWindowPlacement), over X11 windows.
   Mono's WinForms gives each control an outer X window (the frame; it carries WM_NAME) holding one
   client window, and Control.Handle is the client one: that is the handle handed out here.
   Top-level windows are the root's children, or under a window manager the windows it marked with
   WM_STATE. Requests go through Mono's own X connection once WinForms has opened it, so a caption
   it has just set and not yet flushed is seen; before that through a connection of our own.
   Strings are UTF-16, as CharSet.Unicode passes them. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <X11/Xatom.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

typedef int (*EnumWindowsProc)(intptr_t hwnd, intptr_t *lparam);
typedef struct { int length, flags, showCmd, minX, minY, maxX, maxY, left, top, right, bottom; } WindowPlacement;

static Display *d;
static Window root;
static int failed;
static XErrorHandler saved;

static int quiet(Display *display, XErrorEvent *e) { failed = 1; return 0; }

/* XplatUIX11.DisplayHandle, read through Mono's embedding API; NULL outside Mono or before WinForms. */
static Display *mono_display(void)
{
	void *(*image_loaded)(const char *) = dlsym(RTLD_DEFAULT, "mono_image_loaded");
	void *(*class_from_name)(void *, const char *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_from_name");
	void *(*field_from_name)(void *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_get_field_from_name");
	void *(*domain_get)(void) = dlsym(RTLD_DEFAULT, "mono_domain_get");
	void *(*class_vtable)(void *, void *) = dlsym(RTLD_DEFAULT, "mono_class_vtable");
	void (*static_value)(void *, void *, void *) = dlsym(RTLD_DEFAULT, "mono_field_static_get_value");
	void *image = image_loaded ? image_loaded("System.Windows.Forms") : NULL;
	void *klass = image ? class_from_name(image, "System.Windows.Forms", "XplatUIX11") : NULL;
	void *field = klass ? field_from_name(klass, "DisplayHandle") : NULL;
	Display *display = NULL;
	if (field)
		static_value(class_vtable(domain_get(), klass), field, &display);
	return display;
}

/* Picks the connection and holds X errors (a window gone meanwhile) until end(). */
static int begin(void)
{
	static Display *mono, *own;
	if (!mono)
		mono = mono_display();
	if (!mono && !own)
		own = XOpenDisplay(NULL);
	d = mono ? mono : own;
	if (!d)
		return 0;
	root = DefaultRootWindow(d);
	failed = 0;
	saved = XSetErrorHandler(quiet);
	return 1;
}

static int end(void)
{
	XSync(d, False);
	XSetErrorHandler(saved);
	return !failed;
}

static Window *children(Window w, unsigned *n)
{
	Window r, p, *kids = NULL;
	*n = 0;
	XQueryTree(d, w, &r, &p, &kids, n);
	return kids;
}

static Window parent_of(Window w)
{
	Window r, p = 0, *kids = NULL;
	unsigned n;
	if (XQueryTree(d, w, &r, &p, &kids, &n) && kids)
		XFree(kids);
	return p;
}

static unsigned char *property(Window w, const char *name, Atom type, unsigned long *n)
{
	Atom t;
	int format;
	unsigned long after;
	unsigned char *data = NULL;
	*n = 0;
	XGetWindowProperty(d, w, XInternAtom(d, name, False), 0, 1024, False, type, &t, &format, n, &after, &data);
	return data;
}

static int has_wm_state(Window w)
{
	unsigned long n;
	unsigned char *data = property(w, "WM_STATE", AnyPropertyType, &n);
	XFree(data);
	return data != NULL;
}

static int is_top(Window w)
{
	return parent_of(w) == root || has_wm_state(w);
}

/* Mono's client window of an outer one: its only child, an InputOutput window. */
static Window client_of(Window w)
{
	unsigned n;
	Window *kids = children(w, &n), c = w;
	XWindowAttributes a;
	if (n == 1 && XGetWindowAttributes(d, kids[0], &a) && a.class == InputOutput)
		c = kids[0];
	XFree(kids);
	return c;
}

static Window outer_of(Window h)
{
	Window p = parent_of(h);
	return p && p != root && client_of(p) == h ? p : h;
}

/* The window a window manager marked with WM_STATE within its frame w (two levels deep), or 0. */
static Window managed(Window w, int depth)
{
	unsigned n, i;
	Window *kids, found = 0;
	if (has_wm_state(w))
		return w;
	kids = depth ? children(w, &n) : NULL;
	for (i = 0; kids && i < n && !found; i++)
		found = managed(kids[i], depth - 1);
	XFree(kids);
	return found;
}

/* Handles of the top-level windows, topmost first. */
static Window *top_levels(unsigned *n)
{
	Window *kids = children(root, n), *handles = malloc((*n + 1) * sizeof(Window));
	unsigned i;
	for (i = 0; i < *n; i++) {
		Window w = kids[*n - 1 - i], app = managed(w, 2);
		handles[i] = client_of(app ? app : w);
	}
	XFree(kids);
	return handles;
}

static size_t convert(const char *to, const char *from, const void *in, size_t size, void *out, size_t cap)
{
	iconv_t cd = iconv_open(to, from);
	char *i = (char *)in, *o = out;
	iconv(cd, &i, &size, &o, &cap);
	iconv_close(cd);
	return o - (char *)out;
}

/* Window text as UTF-8 (caller frees), or NULL. */
static char *name_of(Window w)
{
	unsigned long n;
	char *s = (char *)property(w, "_NET_WM_NAME", XInternAtom(d, "UTF8_STRING", False), &n), *out;
	if (s) {
		out = strndup(s, n);
		XFree(s);
		return out;
	}
	if (!(s = (char *)property(w, "WM_NAME", XA_STRING, &n)))
		return NULL;
	out = calloc(n * 2 + 1, 1);
	convert("UTF-8", "ISO-8859-1", s, n, out, n * 2);
	XFree(s);
	return out;
}

static char *utf8(const uint16_t *s)
{
	size_t n = 0;
	char *out;
	while (s[n])
		n++;
	out = calloc(n * 3 + 1, 1);
	convert("UTF-8", "UTF-16LE", s, n * 2, out, n * 3);
	return out;
}

int EnumWindows(EnumWindowsProc proc, intptr_t *lparam)
{
	unsigned n, i;
	Window *handles;
	int ok;
	if (!begin())
		return 0;
	handles = top_levels(&n);
	ok = end();
	for (i = 0; ok && i < n && proc(handles[i], lparam); i++)
		;
	free(handles);
	return ok;
}

intptr_t FindWindow(const uint16_t *cls, const uint16_t *title)
{
	unsigned n, i;
	Window *handles, found = 0;
	char *c = cls ? utf8(cls) : NULL, *t = title ? utf8(title) : NULL;
	if (begin()) {
		handles = top_levels(&n);
		for (i = 0; i < n && !found; i++) {
			Window o = outer_of(handles[i]);
			char *name = t ? name_of(o) : NULL;
			XClassHint hint = { NULL, NULL };
			int match = !t || (name && !strcmp(name, t));
			if (match && c)
				match = XGetClassHint(d, o, &hint) && (!strcmp(hint.res_class, c) || !strcmp(hint.res_name, c));
			if (match)
				found = handles[i];
			free(name);
			XFree(hint.res_name);
			XFree(hint.res_class);
		}
		free(handles);
		end();
	}
	free(c);
	free(t);
	return found;
}

int GetWindowText(intptr_t hwnd, uint16_t *text, int max)
{
	char *name;
	size_t n = 0;
	if (max <= 0 || !begin())
		return 0;
	name = name_of(outer_of(hwnd));
	end();
	if (name)
		n = convert("UTF-16LE", "UTF-8", name, strlen(name), text, (max - 1) * 2) / 2;
	text[n] = 0;
	free(name);
	return n;
}

intptr_t GetParent(intptr_t hwnd)
{
	Window o, p = 0;
	if (!begin())
		return 0;
	o = outer_of(hwnd);
	if (!is_top(o))
		p = parent_of(o);
	return end() ? p : 0;
}

int GetWindowPlacement(intptr_t hwnd, WindowPlacement *wp)
{
	Window o, f, p, r;
	int x, y, fx, fy;
	unsigned w, h, b, depth, i;
	unsigned long n;
	Atom *states, hidden, horz, vert;
	int maximized = 0;
	if (!begin())
		return 0;
	o = f = outer_of(hwnd);
	if (is_top(o))
		while ((p = parent_of(f)) && p != root)
			f = p;
	XGetGeometry(d, o, &r, &x, &y, &w, &h, &b, &depth);
	XGetGeometry(d, f, &r, &fx, &fy, &b, &b, &b, &depth);
	memset(wp, 0, sizeof *wp);
	wp->length = sizeof *wp;
	wp->showCmd = 1;
	states = (Atom *)property(o, "_NET_WM_STATE", XA_ATOM, &n);
	hidden = XInternAtom(d, "_NET_WM_STATE_HIDDEN", False);
	horz = XInternAtom(d, "_NET_WM_STATE_MAXIMIZED_HORZ", False);
	vert = XInternAtom(d, "_NET_WM_STATE_MAXIMIZED_VERT", False);
	for (i = 0; i < n; i++) {
		if (states[i] == hidden)
			wp->showCmd = 2;
		maximized += states[i] == horz || states[i] == vert;
	}
	if (maximized == 2 && wp->showCmd != 2)
		wp->showCmd = 3;
	XFree(states);
	wp->minX = wp->minY = wp->maxX = wp->maxY = -1;
	wp->left = fx;
	wp->top = fy;
	wp->right = fx + w;
	wp->bottom = fy + h;
	return end();
}

int SetWindowPlacement(intptr_t hwnd, const WindowPlacement *wp)
{
	Window o;
	if (!begin())
		return 0;
	o = outer_of(hwnd);
	XMoveResizeWindow(d, o, wp->left, wp->top, wp->right > wp->left ? wp->right - wp->left : 1,
		wp->bottom > wp->top ? wp->bottom - wp->top : 1);
	if (is_top(o)) {
		XEvent e;
		memset(&e, 0, sizeof e);
		e.xclient.type = ClientMessage;
		e.xclient.window = o;
		e.xclient.message_type = XInternAtom(d, "_NET_WM_STATE", False);
		e.xclient.format = 32;
		e.xclient.data.l[0] = wp->showCmd == 3;
		e.xclient.data.l[1] = XInternAtom(d, "_NET_WM_STATE_MAXIMIZED_HORZ", False);
		e.xclient.data.l[2] = XInternAtom(d, "_NET_WM_STATE_MAXIMIZED_VERT", False);
		e.xclient.data.l[3] = 1;
		XSendEvent(d, root, False, SubstructureRedirectMask | SubstructureNotifyMask, &e);
	}
	return end();
}
