/*
 * Stand-in for the Windows system libraries (user32, kernel32) that the client calls through
 * DllImport. There is no Windows here: Mono's <dllmap> in YA.exe.config (App.config) sends those
 * calls to this library, built as out/libYAWin32.so by Win32.targets. Each function answers the way
 * Windows answers when the thing asked for is not there (no hook). Only the functions the client's
 * start and Exit reach are here, and the working-set request of the PIM index runs; mailslot.c,
 * window.c, hid.c and sharedmem.c hold the mailslots, the windows of other programs, the USB handset
 * and the shared memory between programs.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <unistd.h>
#include <sys/syscall.h>
#include <sys/vfs.h>
#include <time.h>

typedef int32_t BOOL;
typedef void *HANDLE;
#define INVALID_HANDLE_VALUE ((HANDLE)(intptr_t)-1)

/* user32: windows of other programs */
int32_t GetSystemMetrics(int32_t index) { return 0; }
/* Every window here belongs to this process and to the thread asking. */
uint32_t GetWindowThreadProcessId(HANDLE window, uint32_t *processId)
{
	if (processId)
		*processId = (uint32_t)getpid();
	return (uint32_t)syscall(SYS_gettid);
}
/* No hook into the system's message handling is installed. */
HANDLE SetWindowsHookEx(int32_t hookType, void *hook, HANDLE module, uint32_t threadId) { return 0; }
/* So there is none to remove: Windows refuses the null hook handle. */
BOOL UnhookWindowsHookEx(HANDLE hook) { return 0; }
/* Mono's windows are top-level X windows already: a window given no parent stays where it is. */
HANDLE SetParent(HANDLE child, HANDLE parent) { return 0; }

/* kernel32: the kind of a drive, here a mount point: DRIVE_NO_ROOT_DIR (1) where there is none,
   DRIVE_REMOTE (4) for a network file system (NFS, SMB, CIFS), else DRIVE_FIXED (3). */
uint32_t GetDriveType(const char *rootPathName)
{
	struct statfs fs;
	if (!rootPathName || statfs(rootPathName, &fs) != 0)
		return 1;
	if (fs.f_type == 0x6969 || fs.f_type == 0x517B || (uint32_t)fs.f_type == 0xFF534D42u)
		return 4;
	return 3;
}

/* kernel32: the process */
/* The process id is this process's own. */
uint32_t GetCurrentProcessId(void) { return (uint32_t)getpid(); }
/* The working set is the kernel's business on Linux: the request succeeds and changes nothing. */
BOOL SetProcessWorkingSetSize(HANDLE process, intptr_t minimum, intptr_t maximum) { return 1; }
/* The high-resolution counter is the monotonic clock, counted in nanoseconds. */
BOOL QueryPerformanceFrequency(int64_t *frequency)
{
	*frequency = 1000000000;
	return 1;
}
BOOL QueryPerformanceCounter(int64_t *count)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	*count = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
	return 1;
}
