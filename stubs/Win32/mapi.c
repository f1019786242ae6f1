/*
 * Stand-in for Outlook's MAPI provider, MAPI32.DLL: MAPISharp loads it with kernel32's LoadLibraryW
 * and finds its exports with GetProcAddress (here a handle of this library and dlsym), then calls the
 * Extended MAPI entry points and the methods of the objects they give, by vtable slot. Only what the
 * Outlook source (SyriFen.PIM.OutlookEx) calls to list folders and import contacts is here; every other
 * method answers MAPI_E_NO_SUPPORT.
 * The profiles are the "[profile]" sections (Name=) of Outlook's data file, the one the Outlook
 * automation stand-in reads: $XDG_CONFIG_HOME/Microsoft/Outlook/outlook.txt (~/.config/... without
 * it); with none there is one profile, "Outlook". Each profile has one message store, "Personal
 * Folders", whose top folder holds the folder "Contacts"; the address book has no containers. Each
 * "[contact]" section of the file, read again at each logon, is a contact of that folder: lines Name=value
 * with the names of Outlook's contact fields listed in fields[] below (FirstName=, LastName=,
 * BusinessTelephoneNumber=, ...); FullName, the display name, is made of the names when not given.
 * The rules of MAPI memory hold: what a method hands out is freed by the caller with MAPIFreeBuffer,
 * which frees a buffer with all that was allocated onto it, and row sets with FreeProws.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <errno.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef int32_t HRESULT;
typedef uint32_t ULONG;

#define S_OK 0
#define MAPI_W_ERRORS_RETURNED 0x00040380
#define MAPI_E_NO_SUPPORT ((HRESULT)0x80040102)
#define MAPI_E_INVALID_ENTRYID ((HRESULT)0x80040107)
#define MAPI_E_NOT_FOUND ((HRESULT)0x8004010F)
#define MAPI_E_LOGON_FAILED ((HRESULT)0x80040111)
#define MAPI_E_INVALID_BOOKMARK ((HRESULT)0x80040405)
#define MAPI_E_NOT_INITIALIZED ((HRESULT)0x80040605)
#define ERROR_MOD_NOT_FOUND 126

#define PT_LONG 0x0003
#define PT_ERROR 0x000A
#define PT_BOOLEAN 0x000B
#define PT_STRING8 0x001E
#define PT_UNICODE 0x001F
#define PT_BINARY 0x0102
#define PROP_TAG(type, id) ((ULONG)(id) << 16 | (type))

/* The structures as MAPI lays them out on 64 bits (MAPISharp.Internals). */
typedef struct { ULONG cb; void *lpb; } SBinary;
typedef struct {
	ULONG ulPropTag;
	ULONG dwAlignPad;
	union { int32_t l; uint16_t b; void *lpsz; SBinary bin; HRESULT err; } Value;
} SPropValue;
typedef struct { ULONG ulAdrEntryPad; ULONG cValues; SPropValue *lpProps; } SRow;
typedef struct { ULONG cRows; SRow aRow[]; } SRowSet;
typedef struct { ULONG cValues; ULONG aulPropTag[]; } SPropTagArray;

/* A MAPI buffer: the buffers allocated onto it hang on its chain and are freed with it. */
struct buffer {
	struct buffer *more;
	max_align_t data[];
};

static void *allocate(size_t size, void *parent)
{
	struct buffer *buffer = calloc(1, sizeof *buffer + size);
	if (parent) {
		struct buffer *owner = (struct buffer *)((char *)parent - offsetof(struct buffer, data));
		buffer->more = owner->more;
		owner->more = buffer;
	}
	return buffer->data;
}

ULONG MAPIFreeBuffer(void *data)
{
	struct buffer *buffer = data ? (struct buffer *)((char *)data - offsetof(struct buffer, data)) : NULL;
	while (buffer) {
		struct buffer *more = buffer->more;
		free(buffer);
		buffer = more;
	}
	return 0;
}

void FreeProws(SRowSet *rows)
{
	if (!rows)
		return;
	for (ULONG i = 0; i < rows->cRows; i++)
		MAPIFreeBuffer(rows->aRow[i].lpProps);
	MAPIFreeBuffer(rows);
}

/* The contact fields of the data file and the properties that hold them. */
static const struct { const char *name; ULONG id; } fields[] = {
	{ "FullName", 0x3001 }, { "FirstName", 0x3A06 }, { "MiddleName", 0x3A44 }, { "LastName", 0x3A11 },
	{ "CompanyName", 0x3A16 }, { "AssistantTelephoneNumber", 0x3A2E }, { "BusinessTelephoneNumber", 0x3A08 },
	{ "Business2TelephoneNumber", 0x3A1B }, { "BusinessFaxNumber", 0x3A24 }, { "CallbackTelephoneNumber", 0x3A02 },
	{ "CarTelephoneNumber", 0x3A1E }, { "CompanyMainTelephoneNumber", 0x3A57 }, { "HomeTelephoneNumber", 0x3A09 },
	{ "Home2TelephoneNumber", 0x3A2F }, { "HomeFaxNumber", 0x3A25 }, { "ISDNNumber", 0x3A2D },
	{ "MobileTelephoneNumber", 0x3A1C }, { "OtherTelephoneNumber", 0x3A1F }, { "OtherFaxNumber", 0x3A23 },
	{ "PagerNumber", 0x3A21 }, { "PrimaryTelephoneNumber", 0x3A1A }, { "RadioTelephoneNumber", 0x3A1D },
	{ "TelexNumber", 0x3A2C }, { "TTYTDDTelephoneNumber", 0x3A4B },
};
#define FIELDS (sizeof fields / sizeof *fields)

/* What a logon read from the data file; the objects of the session share it. */
struct data {
	int refs;
	ULONG profiles, contacts;
	char **profile;
	char *(*contact)[FIELDS];
};

static char *trim(char *text)
{
	while (isspace((unsigned char)*text))
		text++;
	size_t n = strlen(text);
	while (n > 0 && isspace((unsigned char)text[n - 1]))
		text[--n] = 0;
	return text;
}

static void add_profile(struct data *data, const char *name)
{
	data->profile = realloc(data->profile, (data->profiles + 1) * sizeof *data->profile);
	data->profile[data->profiles++] = strdup(name);
}

static struct data *load(void)
{
	struct data *data = calloc(1, sizeof *data);
	char path[4096], line[4096], section[64] = "";
	const char *config = getenv("XDG_CONFIG_HOME"), *home = getenv("HOME");
	if (config && *config)
		snprintf(path, sizeof path, "%s/Microsoft/Outlook/outlook.txt", config);
	else
		snprintf(path, sizeof path, "%s/.config/Microsoft/Outlook/outlook.txt", home ? home : "");
	data->refs = 1;
	FILE *file = fopen(path, "r");
	while (file && fgets(line, sizeof line, file)) {
		char *text = trim(line), *split;
		size_t n = strlen(text);
		if (n == 0 || text[0] == '#')
			continue;
		if (text[0] == '[' && text[n - 1] == ']') {
			text[n - 1] = 0;
			snprintf(section, sizeof section, "%s", trim(text + 1));
			if (!strcasecmp(section, "contact")) {
				data->contact = realloc(data->contact, (data->contacts + 1) * sizeof *data->contact);
				memset(data->contact[data->contacts++], 0, sizeof *data->contact);
			}
			continue;
		}
		if (!(split = strchr(text, '=')))
			continue;
		*split = 0;
		char *name = trim(text), *value = trim(split + 1);
		if (!strcasecmp(section, "contact")) {
			for (size_t i = 0; i < FIELDS; i++) {
				if (!strcasecmp(name, fields[i].name)) {
					free(data->contact[data->contacts - 1][i]);
					data->contact[data->contacts - 1][i] = strdup(value);
				}
			}
		} else if (!strcasecmp(section, "profile") && !strcasecmp(name, "name"))
			add_profile(data, value);
	}
	if (file)
		fclose(file);
	if (data->profiles == 0)
		add_profile(data, "Outlook");
	/* Outlook's full name: the first, middle and last names (fields 1 to 3). */
	for (ULONG c = 0; c < data->contacts; c++) {
		char **contact = data->contact[c], full[1024] = "";
		if (contact[0])
			continue;
		for (int i = 1; i <= 3; i++) {
			if (contact[i] && *contact[i])
				snprintf(full + strlen(full), sizeof full - strlen(full), "%s%s", *full ? " " : "", contact[i]);
		}
		contact[0] = strdup(full);
	}
	return data;
}

static void release_data(struct data *data)
{
	if (__atomic_sub_fetch(&data->refs, 1, __ATOMIC_SEQ_CST) > 0)
		return;
	for (ULONG i = 0; i < data->profiles; i++)
		free(data->profile[i]);
	for (ULONG c = 0; c < data->contacts; c++) {
		for (size_t i = 0; i < FIELDS; i++)
			free(data->contact[c][i]);
	}
	free(data->profile);
	free(data->contact);
	free(data);
}

/* What an object or a table row is; the folders of the store are the top folder and Contacts. */
enum kind { K_SESSION, K_ADMIN, K_TABLE, K_ADDRBOOK, K_ABROOT, K_STORE, K_FOLDER, K_CONTACT, K_STATUS, K_PROFILE };
enum { F_TOP, F_CONTACTS };

/* An object handed out: a pointer to its methods first, as COM lays it out. A table's rows are the
   objects of kind rows numbered first to first + count - 1. */
struct object {
	void **methods;
	int refs;
	struct data *data;
	enum kind kind;
	ULONG index;
	enum kind rows;
	ULONG first, count, position, columns;
	ULONG *column;
};

/* The entry ID of a store, folder or contact: MAPI's four flag bytes, the provider's UID, the object. */
struct entryid {
	uint8_t flags[4];
	uint8_t provider[16];
	ULONG kind, index;
};
static const uint8_t provider[16] = "Outlook stand-in";

static struct object *create(void **methods, struct data *data, enum kind kind, ULONG index)
{
	struct object *object = calloc(1, sizeof *object);
	object->methods = methods;
	object->refs = 1;
	object->data = data;
	object->kind = kind;
	object->index = index;
	__atomic_add_fetch(&data->refs, 1, __ATOMIC_SEQ_CST);
	return object;
}

static ULONG add_ref(struct object *object)
{
	return __atomic_add_fetch(&object->refs, 1, __ATOMIC_SEQ_CST);
}

static ULONG release(struct object *object)
{
	ULONG refs = __atomic_sub_fetch(&object->refs, 1, __ATOMIC_SEQ_CST);
	if (refs == 0) {
		release_data(object->data);
		free(object->column);
		free(object);
	}
	return refs;
}

/* Every method not listed in an object's table. Arguments are the caller's to clean up (the C
   convention on these machines), so one function serves every signature. */
static HRESULT no_support() { return MAPI_E_NO_SUPPORT; }

/* The object an entry ID names in the session's data, or 0. */
static int lookup(struct data *data, ULONG cb, const uint8_t *id, enum kind *kind, ULONG *index)
{
	const struct entryid *entry = (const struct entryid *)id;
	if (!id || cb != sizeof *entry || memcmp(entry->provider, provider, sizeof provider))
		return 0;
	*kind = entry->kind;
	*index = entry->index;
	return (entry->kind == K_STORE && entry->index == 0) || (entry->kind == K_FOLDER && entry->index <= F_CONTACTS)
		|| (entry->kind == K_CONTACT && entry->index < data->contacts);
}

static int binary(SPropValue *value, void *buffer, enum kind kind, ULONG index)
{
	struct entryid *entry = allocate(sizeof *entry, buffer);
	memcpy(entry->provider, provider, sizeof provider);
	entry->kind = kind;
	entry->index = index;
	value->ulPropTag = PROP_TAG(PT_BINARY, value->ulPropTag >> 16);
	value->Value.bin.cb = sizeof *entry;
	value->Value.bin.lpb = entry;
	return 1;
}

static int number(SPropValue *value, ULONG type, int32_t number)
{
	value->ulPropTag = PROP_TAG(type, value->ulPropTag >> 16);
	if (type == PT_BOOLEAN)
		value->Value.b = number != 0;
	else
		value->Value.l = number;
	return 1;
}

/* A string in the width asked for: UTF-8 for PT_STRING8, UTF-16 otherwise. */
static int string(SPropValue *value, void *buffer, const char *text)
{
	const unsigned char *s = (const unsigned char *)text;
	size_t n = strlen(text), w = 0;
	if ((value->ulPropTag & 0xFFFF) == PT_STRING8) {
		value->Value.lpsz = memcpy(allocate(n + 1, buffer), text, n + 1);
		return 1;
	}
	uint16_t *wide = allocate((n + 1) * sizeof *wide, buffer);
	while (*s) {
		uint32_t c = *s++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (more)
			c &= 0x3F >> more;
		for (; more && (*s & 0xC0) == 0x80; more--)
			c = c << 6 | (*s++ & 0x3F);
		if (c >= 0x10000) {
			wide[w++] = 0xD800 | (c - 0x10000) >> 10;
			wide[w++] = 0xDC00 | (c & 0x3FF);
		} else
			wide[w++] = c;
	}
	value->ulPropTag = PROP_TAG(PT_UNICODE, value->ulPropTag >> 16);
	value->Value.lpsz = wide;
	return 1;
}

/* Fills value with the property tag of the object (kind, index), allocating onto buffer; without the
   property it holds the error MAPI gives for it (PT_ERROR, MAPI_E_NOT_FOUND) and 0 is returned. */
static int property(struct data *data, enum kind kind, ULONG index, ULONG tag, SPropValue *value, void *buffer)
{
	static const char *const folder[] = { "Top of Personal Folders", "Contacts" };
	static const int32_t type[] = { [K_ABROOT] = 4, [K_STORE] = 1, [K_FOLDER] = 3, [K_CONTACT] = 5 };
	int stored = kind == K_STORE || kind == K_FOLDER || kind == K_CONTACT;
	ULONG id = tag >> 16;
	value->ulPropTag = tag;
	if (kind == K_CONTACT) {
		for (size_t i = 0; i < FIELDS; i++) {
			if (fields[i].id == id && data->contact[index][i])
				return string(value, buffer, data->contact[index][i]);
		}
	}
	switch (id) {
	case 0x0FFF: /* PR_ENTRYID */
		if (stored)
			return binary(value, buffer, kind, index);
		break;
	case 0x0FFB: /* PR_STORE_ENTRYID */
		if (stored)
			return binary(value, buffer, K_STORE, 0);
		break;
	case 0x0E09: /* PR_PARENT_ENTRYID: the top folder is its own parent */
		if (kind == K_FOLDER || kind == K_CONTACT)
			return binary(value, buffer, K_FOLDER, kind == K_CONTACT ? F_CONTACTS : F_TOP);
		break;
	case 0x35E0: /* PR_IPM_SUBTREE_ENTRYID */
		if (kind == K_STORE)
			return binary(value, buffer, K_FOLDER, F_TOP);
		break;
	case 0x0FFE: /* PR_OBJECT_TYPE */
		if (stored || kind == K_ABROOT)
			return number(value, PT_LONG, type[kind]);
		break;
	case 0x3400: /* PR_DEFAULT_STORE */
		if (kind == K_STORE)
			return number(value, PT_BOOLEAN, 1);
		break;
	case 0x3D04: /* PR_DEFAULT_PROFILE: the first */
		if (kind == K_PROFILE)
			return number(value, PT_BOOLEAN, index == 0);
		break;
	case 0x3E03: /* PR_RESOURCE_TYPE: MAPI_SUBSYSTEM, the row of the profile */
		if (kind == K_STATUS)
			return number(value, PT_LONG, 39);
		break;
	case 0x360A: /* PR_SUBFOLDERS */
		if (kind == K_FOLDER)
			return number(value, PT_BOOLEAN, index == F_TOP);
		break;
	case 0x3613: /* PR_CONTAINER_CLASS */
		if (kind == K_FOLDER && index == F_CONTACTS)
			return string(value, buffer, "IPF.Contact");
		break;
	case 0x001A: /* PR_MESSAGE_CLASS */
		if (kind == K_CONTACT)
			return string(value, buffer, "IPM.Contact");
		break;
	case 0x3001: /* PR_DISPLAY_NAME */
		if (kind == K_STORE)
			return string(value, buffer, "Personal Folders");
		if (kind == K_FOLDER)
			return string(value, buffer, folder[index]);
		if (kind == K_STATUS || kind == K_PROFILE)
			return string(value, buffer, data->profile[index]);
		break;
	}
	value->ulPropTag = PROP_TAG(PT_ERROR, id);
	value->Value.err = MAPI_E_NOT_FOUND;
	return 0;
}

/* IMAPIProp::GetProps (5) of the store, the folders and the contacts; the list of tags is required. */
static HRESULT get_props(struct object *object, SPropTagArray *tags, ULONG flags, ULONG *count, SPropValue **values)
{
	if (!tags)
		return MAPI_E_NO_SUPPORT;
	SPropValue *value = allocate(tags->cValues * sizeof *value, NULL);
	HRESULT result = S_OK;
	for (ULONG i = 0; i < tags->cValues; i++) {
		if (!property(object->data, object->kind, object->index, tags->aulPropTag[i], value + i, value))
			result = MAPI_W_ERRORS_RETURNED;
	}
	*count = tags->cValues;
	*values = value;
	return result;
}

/* IMAPITable: SetColumns (7), GetRowCount (9), SeekRow (10) and QueryRows (19). */
static HRESULT set_columns(struct object *table, SPropTagArray *tags, ULONG flags)
{
	free(table->column);
	table->columns = tags->cValues;
	table->column = malloc(tags->cValues * sizeof *table->column);
	memcpy(table->column, tags->aulPropTag, tags->cValues * sizeof *table->column);
	return S_OK;
}

static HRESULT get_row_count(struct object *table, ULONG flags, ULONG *count)
{
	*count = table->count;
	return S_OK;
}

/* From the beginning (0), the current row (1) or the end (2). */
static HRESULT seek_row(struct object *table, uintptr_t bookmark, int32_t rows, int32_t *sought)
{
	if (bookmark > 2)
		return MAPI_E_INVALID_BOOKMARK;
	int64_t from = bookmark == 0 ? 0 : bookmark == 1 ? table->position : table->count;
	int64_t to = from + rows < 0 ? 0 : from + rows > table->count ? table->count : from + rows;
	table->position = to;
	if (sought)
		*sought = (int32_t)(to - from);
	return S_OK;
}

static HRESULT query_rows(struct object *table, int32_t count, ULONG flags, SRowSet **rows)
{
	ULONG n = table->count - table->position;
	if (count >= 0 && (ULONG)count < n)
		n = count;
	SRowSet *set = allocate(sizeof *set + n * sizeof *set->aRow, NULL);
	for (ULONG r = 0; r < n; r++) {
		SPropValue *value = allocate(table->columns * sizeof *value, NULL);
		for (ULONG i = 0; i < table->columns; i++)
			property(table->data, table->rows, table->first + table->position + r, table->column[i], value + i, value);
		set->aRow[r].cValues = table->columns;
		set->aRow[r].lpProps = value;
	}
	set->cRows = n;
	table->position += n;
	*rows = set;
	return S_OK;
}

static void *table_methods[26] = { [0 ... 25] = no_support, [1] = add_ref, [2] = release, [7] = set_columns,
	[9] = get_row_count, [10] = seek_row, [19] = query_rows };

static HRESULT table(struct object *owner, enum kind rows, ULONG first, ULONG count, struct object **result)
{
	struct object *table = create(table_methods, owner->data, K_TABLE, 0);
	table->rows = rows;
	table->first = first;
	table->count = count;
	*result = table;
	return S_OK;
}

/* IMAPIContainer: GetContentsTable (14) and GetHierarchyTable (15); only the top folder has a
   subfolder, only Contacts has contents, and the address book's root container has neither. */
static HRESULT get_contents_table(struct object *folder, ULONG flags, struct object **result)
{
	int contacts = folder->kind == K_FOLDER && folder->index == F_CONTACTS;
	return table(folder, K_CONTACT, 0, contacts ? folder->data->contacts : 0, result);
}

static HRESULT get_hierarchy_table(struct object *folder, ULONG flags, struct object **result)
{
	int top = folder->kind == K_FOLDER && folder->index == F_TOP;
	return table(folder, K_FOLDER, F_CONTACTS, top ? 1 : 0, result);
}

static void *folder_methods[30] = { [0 ... 29] = no_support, [1] = add_ref, [2] = release, [5] = get_props,
	[14] = get_contents_table, [15] = get_hierarchy_table };
static void *message_methods[22] = { [0 ... 21] = no_support, [1] = add_ref, [2] = release, [5] = get_props };
static void *store_methods[29] = { [0 ... 28] = no_support, [1] = add_ref, [2] = release, [5] = get_props };

/* OpenEntry of the session and the address book: the store, a folder or a contact. */
static HRESULT open_entry(struct object *owner, ULONG cb, uint8_t *id, void *iid, ULONG flags, ULONG *type, struct object **result)
{
	static void **methods[] = { [K_STORE] = store_methods, [K_FOLDER] = folder_methods, [K_CONTACT] = message_methods };
	static const ULONG types[] = { [K_STORE] = 1, [K_FOLDER] = 3, [K_CONTACT] = 5 };
	enum kind kind;
	ULONG index;
	if (!lookup(owner->data, cb, id, &kind, &index))
		return MAPI_E_INVALID_ENTRYID;
	*type = types[kind];
	*result = create(methods[kind], owner->data, kind, index);
	return S_OK;
}

/* IAddrBook::OpenEntry (14): no ID is the root container. */
static HRESULT open_address_entry(struct object *book, ULONG cb, uint8_t *id, void *iid, ULONG flags, ULONG *type, struct object **result)
{
	if (id && cb)
		return open_entry(book, cb, id, iid, flags, type, result);
	*type = 4;
	*result = create(folder_methods, book->data, K_ABROOT, 0);
	return S_OK;
}

static void *address_book_methods[32] = { [0 ... 31] = no_support, [1] = add_ref, [2] = release, [14] = open_address_entry };

/* IMAPISession: GetMsgStoresTable (4), OpenMsgStore (5), OpenAddressBook (6), GetStatusTable (8),
   OpenEntry (9), CompareEntryIDs (10), Advise (11), Unadvise (12) and Logoff (17). */
static HRESULT get_stores_table(struct object *session, ULONG flags, struct object **result)
{
	return table(session, K_STORE, 0, 1, result);
}

static HRESULT open_store(struct object *session, uintptr_t ui, ULONG cb, uint8_t *id, void *iid, ULONG flags, struct object **result)
{
	enum kind kind;
	ULONG index;
	if (!lookup(session->data, cb, id, &kind, &index) || kind != K_STORE)
		return MAPI_E_INVALID_ENTRYID;
	*result = create(store_methods, session->data, K_STORE, 0);
	return S_OK;
}

static HRESULT open_address_book(struct object *session, uintptr_t ui, void *iid, ULONG flags, struct object **result)
{
	*result = create(address_book_methods, session->data, K_ADDRBOOK, 0);
	return S_OK;
}

/* One row, the profile the session runs on. */
static HRESULT get_status_table(struct object *session, ULONG flags, struct object **result)
{
	return table(session, K_STATUS, session->index, 1, result);
}

static HRESULT compare_entry_ids(struct object *session, ULONG cb1, uint8_t *id1, ULONG cb2, uint8_t *id2, ULONG flags, ULONG *result)
{
	*result = cb1 == cb2 && (cb1 == 0 || !memcmp(id1, id2, cb1));
	return S_OK;
}

/* The store does not change while a session holds it, so no notification is ever due: the sink is
   not kept and the connection only numbered. */
static HRESULT advise(struct object *session, ULONG cb, uint8_t *id, ULONG mask, void *sink, ULONG *connection)
{
	static ULONG connections;
	*connection = __atomic_add_fetch(&connections, 1, __ATOMIC_SEQ_CST);
	return S_OK;
}

static HRESULT unadvise(struct object *session, ULONG connection) { return S_OK; }

static HRESULT logoff(struct object *session, uintptr_t ui, ULONG flags, ULONG reserved) { return S_OK; }

static void *session_methods[22] = { [0 ... 21] = no_support, [1] = add_ref, [2] = release, [4] = get_stores_table,
	[5] = open_store, [6] = open_address_book, [8] = get_status_table, [9] = open_entry, [10] = compare_entry_ids,
	[11] = advise, [12] = unadvise, [17] = logoff };

/* IProfAdmin::GetProfileTable (4). */
static HRESULT get_profile_table(struct object *admin, ULONG flags, struct object **result)
{
	return table(admin, K_PROFILE, 0, admin->data->profiles, result);
}

static void *admin_methods[12] = { [0 ... 11] = no_support, [1] = add_ref, [2] = release, [4] = get_profile_table };

/* The entry points. */
static int initialized;

HRESULT MAPIInitialize(void *init)
{
	__atomic_add_fetch(&initialized, 1, __ATOMIC_SEQ_CST);
	return S_OK;
}

void MAPIUninitialize(void)
{
	__atomic_sub_fetch(&initialized, 1, __ATOMIC_SEQ_CST);
}

/* A profile given by name must be one of the data file's; none is the default, the first. The
   profiles have no password. */
HRESULT MAPILogonEx(uintptr_t ui, const char *profile, const char *password, ULONG flags, struct object **session)
{
	if (__atomic_load_n(&initialized, __ATOMIC_SEQ_CST) <= 0)
		return MAPI_E_NOT_INITIALIZED;
	struct data *data = load();
	ULONG index = 0;
	if (profile && *profile) {
		while (index < data->profiles && strcasecmp(data->profile[index], profile))
			index++;
	}
	if (index == data->profiles) {
		release_data(data);
		return MAPI_E_LOGON_FAILED;
	}
	*session = create(session_methods, data, K_SESSION, index);
	release_data(data);
	return S_OK;
}

HRESULT MAPIAdminProfiles(ULONG flags, struct object **admin)
{
	struct data *data = load();
	*admin = create(admin_methods, data, K_ADMIN, 0);
	release_data(data);
	return S_OK;
}

/* kernel32: MAPI32.DLL (a path may lead to it) is this library; no other module is here. */
void *LoadLibraryW(const uint16_t *name)
{
	static const char mapi[] = "MAPI32.DLL";
	const uint16_t *base = name;
	size_t i;
	Dl_info self;
	for (const uint16_t *c = name; *c; c++) {
		if (*c == '\\' || *c == '/')
			base = c + 1;
	}
	for (i = 0; mapi[i] && base[i] < 0x80 && toupper(base[i]) == mapi[i]; i++)
		;
	if (mapi[i] || base[i] || !dladdr((void *)LoadLibraryW, &self)) {
		errno = ERROR_MOD_NOT_FOUND;
		return NULL;
	}
	return dlopen(self.dli_fname, RTLD_NOW | RTLD_NOLOAD);
}

void *GetProcAddress(void *module, const char *name)
{
	return dlsym(module, name);
}
