/*
 * Stand-in for the USB handset (HidService reads its buttons): the hid and setupapi functions the
 * client calls, and the device for kernel32's CreateFile (mailslot.c hands it the paths of this
 * machine's files). One handset is plugged in while the folder named by $YA_HANDSET holds its files:
 *   device   one line: vendorId|vendorName|productId|productName|version|page:usage;page:usage;...
 *            its attributes, its strings and the buttons it has (HID usage pages and usages, decimal)
 *   buttons  a FIFO (mkfifo); each line written to it is one input report, the buttons down in it:
 *            "11:32" presses the button of usage 32 (hook switch) on usage page 11 (telephony).
 * The handset's device path is the path of that FIFO; the client reads its reports from it.
 * Without $YA_HANDSET, or without both files, no HID device is plugged in.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

typedef int32_t BOOL;
typedef void *HANDLE;
#define INVALID_HANDLE_VALUE ((HANDLE)(intptr_t)-1)

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_DEVICE_NOT_CONNECTED 1167
#define SPINT_ACTIVE 1
#define HIDP_STATUS_SUCCESS 0x00110000
#define HIDP_STATUS_BUFFER_TOO_SMALL 0xC0110007
#define MAX_BUTTONS 64

HANDLE open_file(int fd, void *read, void *write, uint32_t timeout);

typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } GUID;
typedef struct { uint32_t cbSize; GUID InterfaceClassGuid; uint32_t Flags; uintptr_t Reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { uint32_t cbSize; char DevicePath[1]; } SP_DEVICE_INTERFACE_DETAIL_DATA_A;
typedef struct { uint32_t Size; uint16_t VendorID, ProductID, VersionNumber; } HIDD_ATTRIBUTES;
typedef struct {
	uint16_t Usage, UsagePage, InputReportByteLength, OutputReportByteLength, FeatureReportByteLength, Reserved[17];
	uint16_t NumberLinkCollectionNodes, NumberInputButtonCaps, NumberInputValueCaps, NumberInputDataIndices;
	uint16_t NumberOutputButtonCaps, NumberOutputValueCaps, NumberOutputDataIndices;
	uint16_t NumberFeatureButtonCaps, NumberFeatureValueCaps, NumberFeatureDataIndices;
} HIDP_CAPS;
typedef struct { uint16_t Usage, UsagePage; } USAGE_AND_PAGE;

/* The handset's device file, read anew for each open: what it says it is and has. */
struct handset {
	uint16_t vendor, product, version;
	char vendorName[128], productName[128];
	int buttons;
	USAGE_AND_PAGE button[MAX_BUTTONS];
};

/* The path of one of the handset's files; 0 when $YA_HANDSET is unset or the folder is missing. */
static int handset_file(const char *name, char *path)
{
	char folder[PATH_MAX];
	const char *handset = getenv("YA_HANDSET");
	if (!handset || !realpath(handset, folder))
		return 0;
	return snprintf(path, PATH_MAX, "%s/%s", folder, name) < PATH_MAX;
}

static int read_handset(struct handset *handset)
{
	char path[PATH_MAX], line[1024], *field[6], *rest = line, *button;
	FILE *file = handset_file("device", path) ? fopen(path, "r") : NULL;
	int read = file && fgets(line, sizeof line, file);
	if (file)
		fclose(file);
	for (int i = 0; read && i < 6; i++)
		read = (field[i] = strsep(&rest, "|\r\n")) != NULL;
	if (!read)
		return 0;
	memset(handset, 0, sizeof *handset);
	handset->vendor = (uint16_t)atoi(field[0]);
	snprintf(handset->vendorName, sizeof handset->vendorName, "%s", field[1]);
	handset->product = (uint16_t)atoi(field[2]);
	snprintf(handset->productName, sizeof handset->productName, "%s", field[3]);
	handset->version = (uint16_t)atoi(field[4]);
	rest = field[5];
	while (handset->buttons < MAX_BUTTONS && (button = strsep(&rest, ";")) != NULL) {
		unsigned page, usage;
		if (sscanf(button, "%u:%u", &page, &usage) == 2)
			handset->button[handset->buttons++] = (USAGE_AND_PAGE){ (uint16_t)usage, (uint16_t)page };
	}
	return 1;
}

/* The device path of the handset plugged in, or 0 when none is. */
static int handset_path(char *path)
{
	struct handset handset;
	struct stat buttons;
	return read_handset(&handset) && handset_file("buttons", path) && stat(path, &buttons) == 0 && S_ISFIFO(buttons.st_mode);
}

void HidD_GetHidGuid(GUID *hidGuid)
{
	static const GUID hid = { 0x4D1E55B2, 0xF16F, 0x11CF, { 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };
	*hidGuid = hid;
}

/* A device information set is the device path of the handset present when it was made ("" for none). */
HANDLE SetupDiGetClassDevs(const GUID *classGuid, const char *enumerator, HANDLE parent, uint32_t flags)
{
	char *path = calloc(1, PATH_MAX);
	if (!handset_path(path))
		path[0] = 0;
	return path;
}

BOOL SetupDiEnumDeviceInterfaces(HANDLE deviceInfoSet, void *deviceInfo, const GUID *interfaceClass, uint32_t index, SP_DEVICE_INTERFACE_DATA *interfaceData)
{
	if (index > 0 || !*(char *)deviceInfoSet) {
		errno = ERROR_NO_MORE_ITEMS;
		return 0;
	}
	interfaceData->InterfaceClassGuid = *interfaceClass;
	interfaceData->Flags = SPINT_ACTIVE;
	interfaceData->Reserved = 0;
	return 1;
}

BOOL SetupDiGetDeviceInterfaceDetailA(HANDLE deviceInfoSet, SP_DEVICE_INTERFACE_DATA *interfaceData,
	SP_DEVICE_INTERFACE_DETAIL_DATA_A *detail, uint32_t detailSize, uint32_t *requiredSize, void *deviceInfo)
{
	const char *path = deviceInfoSet;
	uint32_t required = offsetof(SP_DEVICE_INTERFACE_DETAIL_DATA_A, DevicePath) + strlen(path) + 1;
	if (requiredSize)
		*requiredSize = required;
	if (!detail || detailSize < required) {
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	memcpy(detail->DevicePath, path, strlen(path) + 1);
	return 1;
}

BOOL SetupDiDestroyDeviceInfoList(HANDLE deviceInfoSet)
{
	free(deviceInfoSet);
	return 1;
}

/* CreateFile of the handset's device path: a handle on its device file. */
HANDLE hid_open(const char *path)
{
	char handset[PATH_MAX], device[PATH_MAX];
	int fd = handset_path(handset) && strcmp(path, handset) == 0 && handset_file("device", device) ? open(device, O_RDONLY | O_CLOEXEC) : -1;
	if (fd < 0) {
		errno = ERROR_FILE_NOT_FOUND;
		return INVALID_HANDLE_VALUE;
	}
	return open_file(fd, NULL, NULL, 0);
}

BOOL HidD_GetAttributes(HANDLE device, HIDD_ATTRIBUTES *attributes)
{
	struct handset handset;
	if (!read_handset(&handset)) {
		errno = ERROR_DEVICE_NOT_CONNECTED;
		return 0;
	}
	attributes->VendorID = handset.vendor;
	attributes->ProductID = handset.product;
	attributes->VersionNumber = handset.version;
	return 1;
}

/* The strings come back in UTF-16; length is the buffer's size in bytes. */
static BOOL wide_string(const char *string, uint16_t *buffer, uint32_t length)
{
	size_t n = strlen(string);
	if ((n + 1) * 2 > length) {
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	for (size_t i = 0; i <= n; i++)
		buffer[i] = (uint8_t)string[i];
	return 1;
}

BOOL HidD_GetManufacturerString(HANDLE device, uint16_t *buffer, uint32_t length)
{
	struct handset handset;
	return read_handset(&handset) && wide_string(handset.vendorName, buffer, length);
}

BOOL HidD_GetProductString(HANDLE device, uint16_t *buffer, uint32_t length)
{
	struct handset handset;
	return read_handset(&handset) && wide_string(handset.productName, buffer, length);
}

/* The preparsed data is the handset as its device file gave it at this call. */
BOOL HidD_GetPreparsedData(HANDLE device, struct handset **preparsed)
{
	*preparsed = malloc(sizeof **preparsed);
	if (read_handset(*preparsed))
		return 1;
	free(*preparsed);
	*preparsed = NULL;
	errno = ERROR_DEVICE_NOT_CONNECTED;
	return 0;
}

BOOL HidD_FreePreparsedData(struct handset *preparsed)
{
	free(preparsed);
	return 1;
}

/* An input report is a line of text of up to 256 bytes (the client's read buffer) with one button each. */
intptr_t HidP_GetCaps(struct handset *preparsed, HIDP_CAPS *caps)
{
	memset(caps, 0, sizeof *caps);
	caps->InputReportByteLength = 256;
	caps->NumberInputButtonCaps = caps->NumberInputDataIndices = (uint16_t)preparsed->buttons;
	return HIDP_STATUS_SUCCESS;
}

/* Usage page 0 counts the buttons of every page. */
uint32_t HidP_MaxUsageListLength(int32_t reportType, uint16_t usagePage, struct handset *preparsed)
{
	uint32_t n = 0;
	for (int i = 0; i < preparsed->buttons; i++)
		n += usagePage == 0 || preparsed->button[i].UsagePage == usagePage;
	return n;
}

/* The buttons of the handset the report names; a name of a button the handset lacks is no button. */
uint32_t HidP_GetUsagesEx(int32_t reportType, uint16_t linkCollection, USAGE_AND_PAGE *buttonList, uint32_t *usageLength,
	struct handset *preparsed, const char *report, uint32_t reportLength)
{
	char *text = strndup(report, reportLength), *rest = text, *token;
	uint32_t n = 0;
	while ((token = strsep(&rest, " \t\r\n;,")) != NULL) {
		unsigned page, usage;
		if (sscanf(token, "%u:%u", &page, &usage) != 2)
			continue;
		for (int i = 0; i < preparsed->buttons; i++)
			if (preparsed->button[i].UsagePage == page && preparsed->button[i].Usage == usage) {
				if (n < *usageLength)
					buttonList[n] = preparsed->button[i];
				n++;
			}
	}
	free(text);
	uint32_t status = n > *usageLength ? HIDP_STATUS_BUFFER_TOO_SMALL : HIDP_STATUS_SUCCESS;
	*usageLength = n;
	return status;
}
