/*
 * Stand-in for kernel32's named shared memory and named events, which another program (the NHTSP
 * telephony service provider) and the client share (SharedMem; ProcessShutdownSynchronizer
 * opens a mapping): CreateFileMapping, OpenFileMapping, MapViewOfFile, UnmapViewOfFile, CreateEvent,
 * SetEvent and WaitForSingleObject; CloseHandle (mailslot.c) closes their handles.
 * A named object is the file $TMPDIR/YAWin32-<name> (/tmp without $TMPDIR), so the programs of one
 * session meet and parallel runs with another $TMPDIR never do.
 * A mapping is a regular file mapped shared; each handle holds a shared lock on it, and a file nobody
 * holds is one no program has open (Windows has dropped it): OpenFileMapping does not find it, and
 * CreateFileMapping empties it.
 * An event is a FIFO: signalled while a byte is in it; a wait takes the byte, so the event resets
 * itself as the callers' auto-reset events do. The kernel drops the byte when no program has it open.
 * Errors leave the Windows code in errno, which Mono hands to Marshal.GetLastWin32Error.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

typedef int32_t BOOL;
typedef void *HANDLE;

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_NAME 123
#define ERROR_ALREADY_EXISTS 183
#define FILE_MAP_WRITE 2
#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 0x102
#define WAIT_FAILED 0xFFFFFFFF
#define INFINITE 0xFFFFFFFF

HANDLE open_file(int fd, void *read, void *write, uint32_t timeout);
int file_fd(HANDLE handle);
BOOL CloseHandle(HANDLE handle);
BOOL SetEvent(HANDLE event);

/* The file of a named object; 0 for an unnamed one or a name too long. */
static int object_path(const char *name, char *path)
{
	const char *folder = getenv("TMPDIR");
	int n = name ? snprintf(path, PATH_MAX, "%s/YAWin32-%s", folder && *folder ? folder : "/tmp", name) : -1;
	if (n < 0 || n >= PATH_MAX) {
		errno = ERROR_INVALID_NAME;
		return 0;
	}
	for (char *c = path + n - strlen(name); *c; c++)
		if (*c == '/' || *c == '\\')
			*c = '_';
	return 1;
}

/* A handle on an open mapping file: the shared lock of a holder; 1 when no other program held it. */
static HANDLE hold(int fd, int *first)
{
	*first = flock(fd, LOCK_EX | LOCK_NB) == 0;
	flock(fd, LOCK_SH);
	return open_file(fd, NULL, NULL, 0);
}

/* The mapping is backed by the paging file whatever file handle is given, as the callers give none. */
HANDLE CreateFileMapping(HANDLE file, void *security, uint32_t protect, uint32_t sizeHigh, uint32_t sizeLow, const char *name)
{
	char path[PATH_MAX];
	int fd, first;
	if (!object_path(name, path))
		return 0;
	if ((fd = open(path, O_RDWR | O_CREAT | O_CLOEXEC, 0600)) < 0) {
		errno = ERROR_INVALID_NAME;
		return 0;
	}
	HANDLE handle = hold(fd, &first);
	if (first && ftruncate(fd, 0) == 0 && ftruncate(fd, (off_t)sizeHigh << 32 | sizeLow) == 0)
		errno = 0;
	else
		errno = ERROR_ALREADY_EXISTS;
	return handle;
}

HANDLE OpenFileMapping(uint32_t access, BOOL inherit, const char *name)
{
	char path[PATH_MAX];
	int fd, first;
	if (!object_path(name, path))
		return 0;
	if ((fd = open(path, O_RDWR | O_CLOEXEC)) < 0) {
		errno = ERROR_FILE_NOT_FOUND;
		return 0;
	}
	HANDLE handle = hold(fd, &first);
	if (first) {
		CloseHandle(handle);
		errno = ERROR_FILE_NOT_FOUND;
		return 0;
	}
	errno = 0;
	return handle;
}

/* The views mapped, with their lengths, for UnmapViewOfFile. */
static struct view {
	void *address;
	size_t length;
	struct view *next;
} *views;
static pthread_mutex_t viewsLock = PTHREAD_MUTEX_INITIALIZER;

/* A view of the whole mapping from the offset when no length is given. */
void *MapViewOfFile(HANDLE mapping, uint32_t access, uint32_t offsetHigh, uint32_t offsetLow, uintptr_t length)
{
	struct stat file;
	off_t offset = (off_t)offsetHigh << 32 | offsetLow;
	if (!mapping || fstat(file_fd(mapping), &file) != 0) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	if (length == 0)
		length = file.st_size - offset;
	void *address = mmap(NULL, length, PROT_READ | (access & FILE_MAP_WRITE ? PROT_WRITE : 0), MAP_SHARED, file_fd(mapping), offset);
	if (address == MAP_FAILED) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	struct view *view = malloc(sizeof *view);
	*view = (struct view){ address, length, NULL };
	pthread_mutex_lock(&viewsLock);
	view->next = views;
	views = view;
	pthread_mutex_unlock(&viewsLock);
	errno = 0;
	return address;
}

BOOL UnmapViewOfFile(void *address)
{
	struct view **view, *found = NULL;
	pthread_mutex_lock(&viewsLock);
	for (view = &views; *view && (*view)->address != address; view = &(*view)->next)
		;
	if ((found = *view) != NULL)
		*view = found->next;
	pthread_mutex_unlock(&viewsLock);
	if (!found) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	munmap(found->address, found->length);
	free(found);
	errno = 0;
	return 1;
}

/* Creates the named event, or opens it when it exists; every event resets itself after a wait. */
HANDLE CreateEvent(void *security, BOOL manualReset, BOOL initialState, const char *name)
{
	char path[PATH_MAX];
	int fd;
	if (!object_path(name, path))
		return 0;
	int exists = mkfifo(path, 0600) != 0 && errno == EEXIST;
	if ((fd = open(path, O_RDWR | O_NONBLOCK | O_CLOEXEC)) < 0) {
		errno = ERROR_INVALID_NAME;
		return 0;
	}
	HANDLE event = open_file(fd, NULL, NULL, 0);
	if (initialState)
		SetEvent(event);
	errno = exists ? ERROR_ALREADY_EXISTS : 0;
	return event;
}

BOOL SetEvent(HANDLE event)
{
	struct pollfd signalled = { event ? file_fd(event) : -1, POLLIN, 0 };
	if (!event || poll(&signalled, 1, 0) < 0) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	if (!(signalled.revents & POLLIN) && write(signalled.fd, "", 1) != 1) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	errno = 0;
	return 1;
}

/* Waits until the event is signalled and takes its signal; another waiter taking it first waits on. */
uint32_t WaitForSingleObject(HANDLE event, uint32_t milliseconds)
{
	struct timespec now, end;
	char signal;
	if (!event) {
		errno = ERROR_INVALID_HANDLE;
		return WAIT_FAILED;
	}
	clock_gettime(CLOCK_MONOTONIC, &end);
	end.tv_sec += milliseconds / 1000;
	end.tv_nsec += milliseconds % 1000 * 1000000L;
	for (;;) {
		struct pollfd signalled = { file_fd(event), POLLIN, 0 };
		clock_gettime(CLOCK_MONOTONIC, &now);
		long left = (end.tv_sec - now.tv_sec) * 1000 + (end.tv_nsec - now.tv_nsec) / 1000000;
		/* An endless wait looks every quarter second whether CloseHandle has closed the event. */
		int polled = signalled.fd < 0 ? -1 : poll(&signalled, 1, milliseconds == INFINITE ? 250 : left > 0 ? (int)left : 0);
		if (polled < 0 && (signalled.fd < 0 || errno != EINTR)) {
			errno = ERROR_INVALID_HANDLE;
			return WAIT_FAILED;
		}
		if (polled > 0 && read(signalled.fd, &signal, 1) == 1) {
			errno = 0;
			return WAIT_OBJECT_0;
		}
		if (polled == 0 && milliseconds != INFINITE)
			return WAIT_TIMEOUT;
	}
}
