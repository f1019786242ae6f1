/*
 * Stand-in for the kernel32 mailslots (\\.\mailslot\name): the client reads the dial commands of the
 * dialler and the smart tag from them (MailslotStreamServer; MailslotStreamClient writes), and the
 * file calls on their handles (CreateFile, ReadFile, WriteFile, CloseHandle) are here too.
 * A mailslot is a local datagram socket, so one WriteFile is one message and a message never
 * splits. Its address, in Linux's abstract socket namespace (no file, and gone with the process that
 * held it), is the mailslot's name in lower case, as Windows compares it, after a hash of $TMPDIR,
 * $HOME and $DISPLAY, so parallel runs with another of these never meet.
 * Errors leave the Windows code in errno, which Mono hands to Marshal.GetLastWin32Error.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <errno.h>
#include <poll.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

typedef int32_t BOOL;
typedef void *HANDLE;
#define INVALID_HANDLE_VALUE ((HANDLE)(intptr_t)-1)

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_SEM_TIMEOUT 121
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_NAME 123
#define ERROR_ALREADY_EXISTS 183
#define MAILSLOT_NO_MESSAGE ((uint32_t)-1)
#define MAILSLOT_WAIT_FOREVER ((uint32_t)-1)

/* What a handle of CreateFile or CreateMailslot is (CloseHandle takes no other kind): ReadFile and WriteFile
   call the functions of its kind. */
struct file {
	BOOL (*read)(struct file *file, void *buffer, uint32_t size, uint32_t *read);
	BOOL (*write)(struct file *file, const void *buffer, uint32_t size, uint32_t *written);
	int fd;
	uint32_t timeout;
};

static HANDLE fail(int error)
{
	errno = error;
	return INVALID_HANDLE_VALUE;
}

HANDLE open_file(int fd, BOOL (*read)(struct file *, void *, uint32_t, uint32_t *),
	BOOL (*write)(struct file *, const void *, uint32_t, uint32_t *), uint32_t timeout)
{
	struct file *file = calloc(1, sizeof *file);
	file->read = read;
	file->write = write;
	file->fd = fd;
	file->timeout = timeout;
	return file;
}

/* The descriptor of a handle of open_file (sharedmem.c maps and signals through it). */
int file_fd(HANDLE handle)
{
	return ((struct file *)handle)->fd;
}

static int is_file(HANDLE handle)
{
	return handle != NULL && handle != INVALID_HANDLE_VALUE;
}

static int mailslot_address(const char *name, struct sockaddr_un *address, socklen_t *length)
{
	const char *session[] = { getenv("TMPDIR"), getenv("HOME"), getenv("DISPLAY") };
	uint64_t hash = 14695981039346656037ULL; /* FNV-1a */
	for (int i = 0; i < 3; i++)
		for (const char *c = session[i] ? session[i] : ""; ; c++) {
			hash = (hash ^ (uint8_t)*c) * 1099511628211ULL;
			if (!*c)
				break;
		}
	memset(address, 0, sizeof *address);
	address->sun_family = AF_UNIX;
	int n = snprintf(address->sun_path + 1, sizeof address->sun_path - 1, "YAWin32-%016llx-%s", (unsigned long long)hash, name);
	if (n < 0 || n >= (int)sizeof address->sun_path - 1)
		return 0;
	for (char *c = address->sun_path + 1; *c; c++)
		*c = tolower((unsigned char)*c);
	*length = offsetof(struct sockaddr_un, sun_path) + 1 + n;
	return 1;
}

/* The size of the next message, or -1 when none is queued. */
static ssize_t next_message(int fd)
{
	return recv(fd, NULL, 0, MSG_PEEK | MSG_TRUNC | MSG_DONTWAIT);
}

/* Waits up to the mailslot's read timeout for a message; one too big for the buffer stays queued. */
static BOOL mailslot_read(struct file *file, void *buffer, uint32_t size, uint32_t *read)
{
	struct pollfd ready = { file->fd, POLLIN, 0 };
	int polled;
	do
		polled = poll(&ready, 1, file->timeout == MAILSLOT_WAIT_FOREVER ? -1 : (int)file->timeout);
	while (polled < 0 && errno == EINTR);
	ssize_t next = polled > 0 ? next_message(file->fd) : -1;
	if (next < 0) {
		errno = ERROR_SEM_TIMEOUT;
		return 0;
	}
	if ((size_t)next > size) {
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	next = recv(file->fd, buffer, size, MSG_DONTWAIT);
	if (read)
		*read = (uint32_t)next;
	errno = 0;
	return 1;
}

static BOOL mailslot_write(struct file *file, const void *buffer, uint32_t size, uint32_t *written)
{
	if (send(file->fd, buffer, size, 0) != (ssize_t)size) {
		errno = ERROR_FILE_NOT_FOUND;
		return 0;
	}
	if (written)
		*written = size;
	errno = 0;
	return 1;
}

/* The writing end: no process holds the mailslot, no file. */
static HANDLE mailslot_open(const char *path)
{
	struct sockaddr_un address;
	socklen_t length;
	if (!mailslot_address(path, &address, &length))
		return fail(ERROR_INVALID_NAME);
	int fd = socket(AF_UNIX, SOCK_DGRAM | SOCK_CLOEXEC, 0);
	if (fd < 0)
		return fail(ERROR_ACCESS_DENIED);
	if (connect(fd, (struct sockaddr *)&address, length) != 0) {
		close(fd);
		return fail(ERROR_FILE_NOT_FOUND);
	}
	return open_file(fd, NULL, mailslot_write, 0);
}

/* The reading end; a name another process holds is ERROR_ALREADY_EXISTS. */
HANDLE CreateMailslot(const char *name, uint32_t maxMessageSize, uint32_t readTimeout, void *security)
{
	struct sockaddr_un address;
	socklen_t length;
	if (!mailslot_address(name, &address, &length))
		return fail(ERROR_INVALID_NAME);
	int fd = socket(AF_UNIX, SOCK_DGRAM | SOCK_CLOEXEC, 0);
	if (fd < 0)
		return fail(ERROR_ACCESS_DENIED);
	if (bind(fd, (struct sockaddr *)&address, length) != 0) {
		int error = errno == EADDRINUSE ? ERROR_ALREADY_EXISTS : ERROR_ACCESS_DENIED;
		close(fd);
		return fail(error);
	}
	return open_file(fd, mailslot_read, NULL, readTimeout);
}

/* The callers ask only for the size of the next message. */
BOOL GetMailslotInfo(HANDLE handle, uint32_t *maxMessageSize, uint32_t *nextSize, uint32_t *messageCount, uint32_t *readTimeout)
{
	if (!is_file(handle)) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	ssize_t next = next_message(((struct file *)handle)->fd);
	if (nextSize)
		*nextSize = next < 0 ? MAILSLOT_NO_MESSAGE : (uint32_t)next;
	errno = 0;
	return 1;
}

/* kernel32 files: CreateFile opens what the path names, by its prefix; any other path is not found. */
HANDLE hid_open(const char *path);
static const struct {
	const char *prefix;
	HANDLE (*open)(const char *path);
} devices[] = {
	{ "\\\\.\\mailslot\\", mailslot_open },
	{ "/", hid_open },
};

HANDLE CreateFile(const char *path, uint32_t access, uint32_t share, void *security, uint32_t disposition, uint32_t attributes, HANDLE template)
{
	for (size_t i = 0; path && i < sizeof devices / sizeof *devices; i++)
		if (strncasecmp(path, devices[i].prefix, strlen(devices[i].prefix)) == 0)
			return devices[i].open(path);
	return fail(ERROR_FILE_NOT_FOUND);
}

BOOL ReadFile(HANDLE handle, void *buffer, uint32_t size, uint32_t *read, void *overlapped)
{
	if (read)
		*read = 0;
	if (!is_file(handle) || !((struct file *)handle)->read) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	return ((struct file *)handle)->read(handle, buffer, size, read);
}

BOOL WriteFile(HANDLE handle, const void *buffer, uint32_t size, uint32_t *written, void *overlapped)
{
	if (written)
		*written = 0;
	if (!is_file(handle) || !((struct file *)handle)->write) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	return ((struct file *)handle)->write(handle, buffer, size, written);
}

BOOL CloseHandle(HANDLE handle)
{
	if (!is_file(handle)) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	close(((struct file *)handle)->fd);
	/* An event or mapping (no read or write) is kept, marked closed, for a wait on it that is still
	   running (sharedmem.c): the wait then fails, as it does on Windows. */
	if (((struct file *)handle)->read || ((struct file *)handle)->write)
		free(handle);
	else
		((struct file *)handle)->fd = -1;
	errno = 0;
	return 1;
}
