/*
 * Stand-in for the Windows system libraries (user32, kernel32, hid, setupapi) that the client calls through
 * DllImport. There is no Windows here: Mono's <dllmap> in YA.exe.config (App.config) sends those
 * calls to this library, built as out/libYAWin32.so by Win32.targets. Each function answers the way
 * Windows answers when the thing asked for is not there: no other program's window is found, no
 * mailslot opens, no USB (HID) device is plugged in. Only the functions the client's start reaches
 * are here, and the working-set request of the PIM index runs.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <unistd.h>
#include <sys/syscall.h>

typedef int32_t BOOL;
typedef void *HANDLE;
#define INVALID_HANDLE_VALUE ((HANDLE)(intptr_t)-1)

/* user32: windows of other programs */
HANDLE FindWindow(const void *className, const void *windowName) { return 0; }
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

/* kernel32: the process */
/* The working set is the kernel's business on Linux: the request succeeds and changes nothing. */
BOOL SetProcessWorkingSetSize(HANDLE process, intptr_t minimum, intptr_t maximum) { return 1; }
/* No other program has shared memory of that name open. */
HANDLE OpenFileMapping(uint32_t access, BOOL inherit, const void *name) { return 0; }

/* kernel32: mailslots, the client's channel to the dialler and the plug-ins; none opens */
HANDLE CreateMailslot(const void *name, uint32_t maxMessageSize, uint32_t readTimeout, void *security) { return INVALID_HANDLE_VALUE; }

/* hid and setupapi: the USB handsets; none is plugged in. */
typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } GUID;
void HidD_GetHidGuid(GUID *hidGuid)
{
	static const GUID hid = { 0x4D1E55B2, 0xF16F, 0x11CF, { 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };
	*hidGuid = hid;
}
HANDLE SetupDiGetClassDevs(const GUID *classGuid, const void *enumerator, HANDLE parent, uint32_t flags) { return (HANDLE)(intptr_t)1; }
BOOL SetupDiEnumDeviceInterfaces(HANDLE deviceInfoSet, void *deviceInfo, const GUID *interfaceClass, uint32_t index, void *interfaceData) { return 0; }
BOOL SetupDiDestroyDeviceInfoList(HANDLE deviceInfoSet) { return 1; }
