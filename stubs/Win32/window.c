/*
 * Stand-in for the user32 calls that carry WM_COPYDATA from one program to another: FindWindow,
 * FindWindowEx, SendMessage and PostMessage. The windows here are Mono's Windows Forms windows on X11. A top-level
 * window (a child of the root, or of a window manager's frame) is found by its title and answered
 * with Mono's handle for it, its client window (the child of the X window that bears the title).
 * SendMessage hands the message to that window's thread as Mono's own PostMessage does between its
 * threads: an X ClientMessage of the type _SWF_PostMessageAtom carrying (window, message, wParam,
 * lParam), which Mono's X11 driver delivers to the window's WndProc. The COPYDATASTRUCT and its bytes
 * are first copied into shared memory that each process loading this library maps at one address
 * (below 2 GB: a ClientMessage carries 32 bits), so lParam points at them in the receiver too.
 * The message is posted and SendMessage answers 0 at once; the copy stays until later messages reuse
 * its room. It goes only to a process that maps that memory (it has called this library): the X
 * server's X-Resource extension names the process that owns the window. WM_SHOWWINDOW goes the same
 * way with its own wParam and lParam; SendMessage carries no other message; PostMessage posts any message
 * whose parameters are values the same way (a window's own WM_CLOSE). A search by a Windows class name
 * finds nothing. ShowWindow, SetForegroundWindow and
 * SetWindowPos (kept on top) act on the top-level X window through the X server and the window manager;
 * GetWindowLong gives a window's owner (WM_TRANSIENT_FOR);
 * SystemParametersInfo gives the work area; GetAsyncKeyState reads the Ctrl key from the X keymap.
 * EnumWindows, GetClassName (WM_CLASS) and IsWindowVisible
 * read the top-level windows; FlashWindowEx asks for the user's attention.
 */
#define _GNU_SOURCE
#include <fcntl.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>
#include <sys/uio.h>
#include <xcb/xcb.h>
#include <xcb/xcbext.h>

typedef void *HANDLE;
#define WM_COPYDATA 0x004A
#define WM_SHOWWINDOW 0x0018

/* As every caller declares it: dwData and cbData of 32 bits, then the pointer. */
typedef struct {
	int32_t dwData;
	int32_t cbData;
	const void *lpData;
} COPYDATASTRUCT;

#define SHARED_ADDRESS ((void *)0x5a000000)
#define SHARED_SIZE (16 << 20)
#define SHARED_ROOM (SHARED_SIZE - 64)

/* One area per user and X display; "next" counts the bytes ever taken, so the room wraps. */
static struct shared {
	uint64_t next;
	char pad[56];
	char room[SHARED_ROOM];
} *shared;

__attribute__((constructor)) static void map_shared(void)
{
	const char *display = getenv("DISPLAY");
	char name[128];
	if (!display || snprintf(name, sizeof name, "/YAWin32-%u-copydata-%s", (unsigned)getuid(), display) >= (int)sizeof name)
		return;
	int fd = shm_open(name, O_RDWR | O_CREAT | O_CLOEXEC, 0600);
	if (fd < 0)
		return;
	if (ftruncate(fd, SHARED_SIZE) == 0) {
		void *area = mmap(SHARED_ADDRESS, SHARED_SIZE, PROT_READ | PROT_WRITE, MAP_SHARED | MAP_FIXED_NOREPLACE, fd, 0);
		if (area == SHARED_ADDRESS)
			shared = area;
		else if (area != MAP_FAILED)
			munmap(area, SHARED_SIZE);
	}
	close(fd);
}

static COPYDATASTRUCT *shared_copy(const COPYDATASTRUCT *data)
{
	size_t size = (sizeof *data + (size_t)data->cbData + 15) & ~(size_t)15;
	if (!shared || data->cbData < 0 || size > SHARED_ROOM)
		return NULL;
	uint64_t start;
	do
		start = __atomic_fetch_add(&shared->next, size, __ATOMIC_RELAXED) % SHARED_ROOM;
	while (start + size > SHARED_ROOM);
	COPYDATASTRUCT *copy = (COPYDATASTRUCT *)(shared->room + start);
	copy->dwData = data->dwData;
	copy->cbData = data->cbData;
	copy->lpData = copy + 1;
	if (data->cbData > 0)
		memcpy(copy + 1, data->lpData, (size_t)data->cbData);
	return copy;
}

static xcb_connection_t *connection;
static xcb_window_t root;
static xcb_atom_t post_atom;
static pthread_once_t connected = PTHREAD_ONCE_INIT;

static void connect_display(void)
{
	int screen;
	xcb_connection_t *c = xcb_connect(NULL, &screen);
	if (xcb_connection_has_error(c)) {
		xcb_disconnect(c);
		return;
	}
	xcb_screen_iterator_t screens = xcb_setup_roots_iterator(xcb_get_setup(c));
	for (; screen > 0; screen--)
		xcb_screen_next(&screens);
	root = screens.data->root;
	xcb_intern_atom_reply_t *atom = xcb_intern_atom_reply(c, xcb_intern_atom(c, 0, 20, "_SWF_PostMessageAtom"), NULL);
	if (!atom) {
		xcb_disconnect(c);
		return;
	}
	post_atom = atom->atom;
	free(atom);
	connection = c;
}

/* The children of each window, in stacking order; a window that is gone has none. */
static xcb_window_t *children(const xcb_window_t *windows, int count, int *total)
{
	xcb_query_tree_cookie_t *cookies = malloc(sizeof *cookies * (count ? count : 1));
	xcb_window_t *all = NULL;
	*total = 0;
	for (int i = 0; i < count; i++)
		cookies[i] = xcb_query_tree(connection, windows[i]);
	for (int i = 0; i < count; i++) {
		xcb_query_tree_reply_t *tree = xcb_query_tree_reply(connection, cookies[i], NULL);
		int n = tree ? xcb_query_tree_children_length(tree) : 0;
		all = realloc(all, sizeof *all * (*total + n + 1));
		if (n)
			memcpy(all + *total, xcb_query_tree_children(tree), sizeof *all * n);
		*total += n;
		free(tree);
	}
	free(cookies);
	return all;
}

/* Each window's title (WM_NAME) is compared with title (NULL: any title): 1 it is, 0 it is not, -1 it has none. */
static int *titled(const xcb_window_t *windows, int count, const char *title)
{
	xcb_get_property_cookie_t *cookies = malloc(sizeof *cookies * (count ? count : 1));
	int *is = malloc(sizeof *is * (count ? count : 1));
	for (int i = 0; i < count; i++)
		cookies[i] = xcb_get_property(connection, 0, windows[i], XCB_ATOM_WM_NAME, XCB_GET_PROPERTY_TYPE_ANY, 0, 1024);
	for (int i = 0; i < count; i++) {
		xcb_get_property_reply_t *name = xcb_get_property_reply(connection, cookies[i], NULL);
		if (!name || name->type == XCB_NONE)
			is[i] = -1;
		else
			is[i] = !title || (xcb_get_property_value_length(name) == (int)strlen(title) &&
				memcmp(xcb_get_property_value(name), title, strlen(title)) == 0);
		free(name);
	}
	free(cookies);
	return is;
}

/* The top-level windows titled title (NULL: any title), in stacking order; Mono's handle for each is
   its client window, the first child. */
static HANDLE *top_levels(const char *title, int *total)
{
	int count, framed = 0, inner;
	*total = 0;
	xcb_window_t *tops = children(&root, 1, &count);
	int *is = titled(tops, count, title);
	/* The untitled children of the root are a window manager's frames: their children are top-level. */
	xcb_window_t *frames = malloc(sizeof *frames * (count + 1));
	for (int i = 0; i < count; i++)
		if (is[i] < 0)
			frames[framed++] = tops[i];
	xcb_window_t *inside = children(frames, framed, &inner);
	int *inside_is = titled(inside, inner, title);
	xcb_window_t *found = malloc(sizeof *found * (count + inner + 1));
	for (int i = 0; i < count; i++)
		if (is[i] > 0)
			found[(*total)++] = tops[i];
	for (int i = 0; i < inner; i++)
		if (inside_is[i] > 0)
			found[(*total)++] = inside[i];
	HANDLE *handles = malloc(sizeof *handles * (*total + 1));
	for (int i = 0; i < *total; i++) {
		int n;
		xcb_window_t *client = children(&found[i], 1, &n);
		handles[i] = (HANDLE)(uintptr_t)(n ? client[0] : found[i]);
		free(client);
	}
	free(tops), free(is), free(frames), free(inside), free(inside_is), free(found);
	return handles;
}

/* Mono's handle of the next top-level window titled title after the one whose handle is after (0: the first). */
static HANDLE find_window(const char *title, HANDLE after)
{
	pthread_once(&connected, connect_display);
	if (!connection)
		return 0;
	int total;
	HANDLE *found = top_levels(title, &total), handle = 0;
	int passed = after == 0;
	for (int i = 0; i < total && !handle; i++) {
		if (passed)
			handle = found[i];
		else if (found[i] == after)
			passed = 1;
	}
	free(found);
	return handle;
}

/* Whether the process owning the window maps the shared area, so lParam points at the copy there too. */
static int receiver_maps_shared(xcb_window_t window)
{
	static xcb_extension_t resource = { "X-Resource", 0 };
	static const xcb_protocol_request_t query_client_ids = { 2, &resource, 4, 0 };
	struct { uint8_t major, minor; uint16_t length; uint32_t count, client, mask; } request = { 0, 0, 0, 1, window, 2 /* the client's process id */ };
	struct iovec parts[4] = { { 0, 0 }, { 0, 0 }, { &request, sizeof request }, { 0, 0 } };
	const xcb_query_extension_reply_t *present = xcb_get_extension_data(connection, &resource);
	if (!present || !present->present)
		return 0;
	xcb_generic_error_t *error = NULL;
	uint32_t *reply = xcb_wait_for_reply(connection, xcb_send_request(connection, XCB_REQUEST_CHECKED, parts + 2, &query_client_ids), &error);
	free(error);
	/* reply: 8 words of header (word 2: how many ids), then client, mask, byte length, process id */
	int pid = reply && reply[2] > 0 && reply[10] == 4 ? (int)reply[11] : 0;
	free(reply);
	char path[32], line[256];
	snprintf(path, sizeof path, "/proc/%d/maps", pid);
	FILE *maps = pid ? fopen(path, "r") : NULL;
	int found = 0;
	while (maps && !found && fgets(line, sizeof line, maps))
		found = strtoul(line, NULL, 16) == (uintptr_t)SHARED_ADDRESS && strstr(line, "/YAWin32-");
	if (maps)
		fclose(maps);
	return found;
}

HANDLE FindWindowEx(HANDLE parent, HANDLE childAfter, const char *className, const char *windowName)
{
	if (parent || className || !windowName)
		return 0;
	return find_window(windowName, childAfter);
}

HANDLE FindWindow(const char *className, const char *windowName)
{
	return FindWindowEx(0, 0, className, windowName);
}

/* The message goes to the window's thread as Mono's own PostMessage sends it between threads. */
static void post(HANDLE window, uint32_t message, uintptr_t wParam, uintptr_t lParam)
{
	xcb_client_message_event_t event;
	memset(&event, 0, sizeof event);
	event.response_type = XCB_CLIENT_MESSAGE;
	event.format = 32;
	event.window = (xcb_window_t)(uintptr_t)window;
	event.type = post_atom;
	event.data.data32[0] = (uint32_t)(uintptr_t)window;
	event.data.data32[1] = message;
	event.data.data32[2] = (uint32_t)wParam;
	event.data.data32[3] = (uint32_t)lParam;
	free(xcb_request_check(connection, xcb_send_event_checked(connection, 0, event.window, XCB_EVENT_MASK_NO_EVENT, (const char *)&event)));
}

intptr_t SendMessage(HANDLE window, uint32_t message, uintptr_t wParam, intptr_t lParam)
{
	pthread_once(&connected, connect_display);
	if ((message != WM_COPYDATA || !lParam) && message != WM_SHOWWINDOW)
		return 0;
	if (!connection || !receiver_maps_shared((xcb_window_t)(uintptr_t)window))
		return 0;
	uintptr_t posted = (uintptr_t)lParam;
	if (message == WM_COPYDATA && !(posted = (uintptr_t)shared_copy((const COPYDATASTRUCT *)lParam)))
		return 0;
	post(window, message, wParam, posted);
	return 0;
}

/* A message whose wParam and lParam are values (WM_CLOSE to a window of the caller's, say), not pointers. */
int32_t PostMessage(HANDLE window, uint32_t message, uintptr_t wParam, intptr_t lParam)
{
	pthread_once(&connected, connect_display);
	if (!connection || !window)
		return 0;
	post(window, message, wParam, (uintptr_t)lParam);
	return 1;
}

/*
 * Showing, raising and keeping on top. Mono's handle is a client window; the top-level X window that the
 * window manager knows is its parent, Mono's whole window.
 */
static xcb_window_t whole_window(HANDLE window)
{
	xcb_query_tree_reply_t *tree = xcb_query_tree_reply(connection, xcb_query_tree(connection, (xcb_window_t)(uintptr_t)window), NULL);
	xcb_window_t whole = tree ? tree->parent : 0;
	free(tree);
	return whole;
}

static xcb_atom_t atom(const char *name)
{
	xcb_intern_atom_reply_t *reply = xcb_intern_atom_reply(connection, xcb_intern_atom(connection, 0, strlen(name), name), NULL);
	xcb_atom_t found = reply ? reply->atom : 0;
	free(reply);
	return found;
}

/* A request to the window manager about a top-level window, as the EWMH has it. */
static void tell_window_manager(xcb_window_t window, const char *type, uint32_t data0, uint32_t data1)
{
	xcb_client_message_event_t event;
	memset(&event, 0, sizeof event);
	event.response_type = XCB_CLIENT_MESSAGE;
	event.format = 32;
	event.window = window;
	event.type = atom(type);
	event.data.data32[0] = data0;
	event.data.data32[1] = data1;
	xcb_send_event(connection, 0, root, XCB_EVENT_MASK_SUBSTRUCTURE_REDIRECT | XCB_EVENT_MASK_SUBSTRUCTURE_NOTIFY, (const char *)&event);
}

/* SW_HIDE (0) unmaps the window; every other command shows it. */
int32_t ShowWindow(HANDLE window, int32_t command)
{
	pthread_once(&connected, connect_display);
	xcb_window_t whole = connection ? whole_window(window) : 0;
	if (!whole)
		return 0;
	if (command == 0)
		xcb_unmap_window(connection, whole);
	else {
		xcb_map_window(connection, (xcb_window_t)(uintptr_t)window);
		xcb_map_window(connection, whole);
	}
	xcb_flush(connection);
	return 1;
}

/* The window is raised and activated (_NET_ACTIVE_WINDOW, from an application). */
int32_t SetForegroundWindow(HANDLE window)
{
	pthread_once(&connected, connect_display);
	xcb_window_t whole = connection ? whole_window(window) : 0;
	if (!whole)
		return 0;
	uint32_t above = XCB_STACK_MODE_ABOVE;
	xcb_configure_window(connection, whole, XCB_CONFIG_WINDOW_STACK_MODE, &above);
	tell_window_manager(whole, "_NET_ACTIVE_WINDOW", 1, XCB_CURRENT_TIME);
	xcb_flush(connection);
	return 1;
}

/* Only the callers' use: HWND_TOPMOST (-1) and HWND_NOTOPMOST (-2) keep the window above the others
   or let it go (_NET_WM_STATE_ABOVE); place and size stay. */
int32_t SetWindowPos(HANDLE window, intptr_t after, int32_t x, int32_t y, int32_t cx, int32_t cy, uint32_t flags)
{
	pthread_once(&connected, connect_display);
	xcb_window_t whole = connection ? whole_window(window) : 0;
	if (!whole || (after != -1 && after != -2))
		return 0;
	tell_window_manager(whole, "_NET_WM_STATE", after == -1 ? 1 : 0, atom("_NET_WM_STATE_ABOVE"));
	xcb_flush(connection);
	return 1;
}

/* Only GWL_HWNDPARENT (-8): the window's owner, the window its top-level X window is transient for
   (WM_TRANSIENT_FOR), by Mono's handle for it; 0 when it has none, and for every other index. */
int32_t GetWindowLong(HANDLE window, int32_t index)
{
	pthread_once(&connected, connect_display);
	xcb_window_t whole = connection && index == -8 ? whole_window(window) : 0;
	xcb_get_property_reply_t *transient = whole ? xcb_get_property_reply(connection, xcb_get_property(connection, 0, whole, XCB_ATOM_WM_TRANSIENT_FOR, XCB_ATOM_WINDOW, 0, 1), NULL) : NULL;
	xcb_window_t owner = transient && xcb_get_property_value_length(transient) == 4 ? *(xcb_window_t *)xcb_get_property_value(transient) : 0;
	free(transient);
	int n = 0;
	xcb_window_t *client = owner && owner != root ? children(&owner, 1, &n) : NULL;
	int32_t handle = n ? (int32_t)client[0] : 0;
	free(client);
	return handle;
}

/* SPI_GETWORKAREA (0x30): the screen less the panels, as the window manager gives it (_NET_WORKAREA), else
   the whole screen. No other setting is answered. */
int32_t SystemParametersInfo(uint32_t action, uint32_t param, void *value, uint32_t winIni)
{
	pthread_once(&connected, connect_display);
	if (action != 0x30 || !connection)
		return 0;
	int32_t *rect = value;
	xcb_get_property_reply_t *area = xcb_get_property_reply(connection, xcb_get_property(connection, 0, root, atom("_NET_WORKAREA"), XCB_ATOM_CARDINAL, 0, 4), NULL);
	if (area && xcb_get_property_value_length(area) >= 16) {
		uint32_t *box = xcb_get_property_value(area);
		rect[0] = box[0], rect[1] = box[1], rect[2] = box[0] + box[2], rect[3] = box[1] + box[3];
	} else {
		xcb_get_geometry_reply_t *screen = xcb_get_geometry_reply(connection, xcb_get_geometry(connection, root), NULL);
		rect[0] = rect[1] = 0, rect[2] = screen ? screen->width : 0, rect[3] = screen ? screen->height : 0;
		free(screen);
	}
	free(area);
	return 1;
}

/* user32: whether the Ctrl key (VK_CONTROL, the one key the client asks about) is down now, as the X
 * server's keymap says; a key down answers with the high bit set, as Windows does. */
int16_t GetAsyncKeyState(int32_t key)
{
	if (key != 0x11)
		return 0;
	pthread_once(&connected, connect_display);
	if (!connection)
		return 0;
	const xcb_setup_t *setup = xcb_get_setup(connection);
	int count = setup->max_keycode - setup->min_keycode + 1;
	xcb_get_keyboard_mapping_reply_t *mapping = xcb_get_keyboard_mapping_reply(connection,
		xcb_get_keyboard_mapping(connection, setup->min_keycode, count), NULL);
	xcb_query_keymap_reply_t *keymap = xcb_query_keymap_reply(connection, xcb_query_keymap(connection), NULL);
	int16_t state = 0;
	if (mapping && keymap) {
		xcb_keysym_t *syms = xcb_get_keyboard_mapping_keysyms(mapping);
		for (int i = 0; i < count * mapping->keysyms_per_keycode; i++) {
			int code = setup->min_keycode + i / mapping->keysyms_per_keycode;
			/* Control_L and Control_R */
			if ((syms[i] == 0xffe3 || syms[i] == 0xffe4) && (keymap->keys[code / 8] & (1 << (code % 8))))
				state = (int16_t)0x8000;
		}
	}
	free(mapping);
	free(keymap);
	return state;
}

/* EnumWindows: each top-level window (as FindWindow finds them, of any title) is handed to the
   callback by Mono's handle, until it answers 0. */
int32_t EnumWindows(int32_t (*callback)(HANDLE, intptr_t), intptr_t lParam)
{
	pthread_once(&connected, connect_display);
	if (!connection)
		return 0;
	int total;
	HANDLE *found = top_levels(NULL, &total);
	for (int i = 0; i < total && callback(found[i], lParam); i++)
		;
	free(found);
	return 1;
}

/* The class an X client gave its top-level window (the second string of WM_CLASS); Mono gives none, so
   its windows answer an empty name. */
int32_t GetClassName(HANDLE window, char *className, int32_t maxCount)
{
	pthread_once(&connected, connect_display);
	xcb_window_t whole = connection ? whole_window(window) : 0;
	int length = 0;
	if (maxCount <= 0)
		return 0;
	xcb_get_property_reply_t *wmClass = whole ? xcb_get_property_reply(connection, xcb_get_property(connection, 0, whole, XCB_ATOM_WM_CLASS, XCB_ATOM_STRING, 0, 256), NULL) : NULL;
	if (wmClass && xcb_get_property_value_length(wmClass) > 0) {
		const char *names = xcb_get_property_value(wmClass);
		int size = xcb_get_property_value_length(wmClass), first = strnlen(names, size) + 1;
		if (first < size) {
			length = strnlen(names + first, size - first);
			if (length > maxCount - 1)
				length = maxCount - 1;
			memcpy(className, names + first, length);
		}
	}
	free(wmClass);
	className[length] = 0;
	return length;
}

/* Whether the window's top-level X window is mapped and viewable. */
int32_t IsWindowVisible(HANDLE window)
{
	pthread_once(&connected, connect_display);
	xcb_window_t whole = connection ? whole_window(window) : 0;
	xcb_get_window_attributes_reply_t *attributes = whole ? xcb_get_window_attributes_reply(connection, xcb_get_window_attributes(connection, whole), NULL) : NULL;
	int viewable = attributes && attributes->map_state == XCB_MAP_STATE_VIEWABLE;
	free(attributes);
	return viewable;
}

/* FLASHWINFO as the callers lay it out (five 32-bit fields, the window's handle among them): the window
   asks the window manager for the user's attention (_NET_WM_STATE_DEMANDS_ATTENTION), which it keeps
   until the window is activated; FLASHW_STOP (0) takes the request back. */
typedef struct { uint32_t cbSize, hWnd, dwFlags, uCount, dwTimeout; } FLASHWINFO;

int32_t FlashWindowEx(const FLASHWINFO *info)
{
	pthread_once(&connected, connect_display);
	xcb_window_t whole = connection ? whole_window((HANDLE)(uintptr_t)info->hWnd) : 0;
	if (!whole)
		return 0;
	tell_window_manager(whole, "_NET_WM_STATE", info->dwFlags ? 1 : 0, atom("_NET_WM_STATE_DEMANDS_ATTENTION"));
	xcb_flush(connection);
	return 1;
}
