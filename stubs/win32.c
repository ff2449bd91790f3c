/*
 * Stand-in for the parts of Windows' shell32 and user32 that FastOpen calls. The build makes
 * libShell32.so and libuser32.so from this file, beside FastOpen.exe, where Mono looks for
 * "Shell32.dll" and "user32.dll".
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <poll.h>
#include <pthread.h>
#include <sys/stat.h>
#include <X11/Xlib.h>
#include <X11/keysym.h>

#define CSIDL_DESKTOPDIRECTORY 0x0010

/* shell32: no shell icons here, so no file info is given. */
int SHGetFileInfo(const char *path, unsigned int attributes, void *info, unsigned int size, unsigned int flags)
{
	return 0;
}

/* shell32: the desktop folder is $HOME/Desktop where it exists; no other special folder is known. */
int SHGetSpecialFolderPath(void *owner, char *path, int folder, int create)
{
	const char *home = getenv("HOME");
	struct stat st;
	char dir[260];

	if (folder != CSIDL_DESKTOPDIRECTORY || home == NULL)
		return 0;
	snprintf(dir, sizeof dir, "%s/Desktop", home);
	if (stat(dir, &st) != 0 || !S_ISDIR(st.st_mode))
		return 0;
	strcpy(path, dir);
	return 1;
}

/*
 * user32: global hotkeys. RegisterHotKey grabs the key on the root window through a Display of
 * its own, read by a thread of its own; a press is posted to the hWnd as WM_HOTKEY, in the
 * ClientMessage that Mono's X11 driver turns into a posted message.
 */
#define MOD_ALT 1
#define MOD_CONTROL 2
#define MOD_SHIFT 4
#define MOD_WIN 8
#define VK_F1 0x70
#define VK_F24 0x87
#define WM_HOTKEY 0x0312
#define HOTKEY_MASKS (ShiftMask | ControlMask | Mod1Mask | Mod4Mask)

struct hotkey {
	long hwnd;
	int id;
	KeyCode code;
	unsigned int mods;
	struct hotkey *next;
};

/* A hotkey fires whatever the state of Caps Lock and Num Lock, so each is grabbed four times. */
static const unsigned int lock_masks[] = { 0, LockMask, Mod2Mask, LockMask | Mod2Mask };
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Display *dpy;
static Atom post_atom;
static struct hotkey *hotkeys;
static XErrorHandler mono_handler;
static int grab_failed;

static int on_error(Display *d, XErrorEvent *e)
{
	if (d == dpy) {
		grab_failed = 1;
		return 0;
	}
	return mono_handler ? mono_handler(d, e) : 0;
}

static void post_hotkey(struct hotkey *h)
{
	XEvent ev;

	memset(&ev, 0, sizeof ev);
	ev.xclient.type = ClientMessage;
	ev.xclient.window = h->hwnd;
	ev.xclient.message_type = post_atom;
	ev.xclient.format = 32;
	ev.xclient.data.l[0] = h->hwnd;
	ev.xclient.data.l[1] = WM_HOTKEY;
	ev.xclient.data.l[2] = h->id;
	ev.xclient.data.l[3] = 0;
	XSendEvent(dpy, h->hwnd, False, NoEventMask, &ev);
	XFlush(dpy);
}

static void *read_events(void *arg)
{
	struct pollfd pfd;
	XEvent ev;
	struct hotkey *h;

	pfd.fd = ConnectionNumber(dpy);
	pfd.events = POLLIN;
	for (;;) {
		pthread_mutex_lock(&lock);
		while (XPending(dpy)) {
			XNextEvent(dpy, &ev);
			if (ev.type != KeyPress)
				continue;
			for (h = hotkeys; h != NULL; h = h->next)
				if (h->code == ev.xkey.keycode && h->mods == (ev.xkey.state & HOTKEY_MASKS))
					post_hotkey(h);
		}
		pthread_mutex_unlock(&lock);
		poll(&pfd, 1, 100);
	}
	return NULL;
}

static KeySym vk_to_keysym(unsigned int vk)
{
	if (vk >= VK_F1 && vk <= VK_F24)
		return XK_F1 + (vk - VK_F1);
	if (vk >= 'A' && vk <= 'Z')
		return XK_a + (vk - 'A');
	if (vk >= '0' && vk <= '9')
		return XK_0 + (vk - '0');
	return NoSymbol;
}

static void grab(struct hotkey *h, int on)
{
	int i;

	for (i = 0; i < 4; i++) {
		if (on)
			XGrabKey(dpy, h->code, h->mods | lock_masks[i], DefaultRootWindow(dpy), False, GrabModeAsync, GrabModeAsync);
		else
			XUngrabKey(dpy, h->code, h->mods | lock_masks[i], DefaultRootWindow(dpy));
	}
}

int RegisterHotKey(long hwnd, int id, unsigned int modifiers, unsigned int vk)
{
	struct hotkey *h;
	KeySym sym = vk_to_keysym(vk);
	KeyCode code = 0;
	pthread_t thread;
	int ok = 0;

	pthread_mutex_lock(&lock);
	if (dpy == NULL && (dpy = XOpenDisplay(NULL)) != NULL) {
		post_atom = XInternAtom(dpy, "_SWF_PostMessageAtom", False);
		pthread_create(&thread, NULL, read_events, NULL);
		pthread_detach(thread);
	}
	if (dpy != NULL && sym != NoSymbol)
		code = XKeysymToKeycode(dpy, sym);
	if (code != 0) {
		h = calloc(1, sizeof *h);
		h->hwnd = hwnd;
		h->id = id;
		h->code = code;
		h->mods = (modifiers & MOD_ALT ? Mod1Mask : 0) | (modifiers & MOD_CONTROL ? ControlMask : 0)
			| (modifiers & MOD_SHIFT ? ShiftMask : 0) | (modifiers & MOD_WIN ? Mod4Mask : 0);
		grab_failed = 0;
		mono_handler = XSetErrorHandler(on_error);
		grab(h, 1);
		XSync(dpy, False);
		if (grab_failed) {
			grab(h, 0);
			XSync(dpy, False);
			free(h);
		} else {
			h->next = hotkeys;
			hotkeys = h;
			ok = 1;
		}
		XSetErrorHandler(mono_handler);
	}
	pthread_mutex_unlock(&lock);
	return ok;
}

int UnregisterHotKey(long hwnd, int id)
{
	struct hotkey **p, *h;
	int ok = 0;

	pthread_mutex_lock(&lock);
	for (p = &hotkeys; *p != NULL; ) {
		h = *p;
		if (h->hwnd == hwnd && h->id == id) {
			grab(h, 0);
			XFlush(dpy);
			*p = h->next;
			free(h);
			ok = 1;
		} else
			p = &h->next;
	}
	pthread_mutex_unlock(&lock);
	return ok;
}
