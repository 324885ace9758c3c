/*
 * Stand-in for the Windows CE system libraries (coredll.dll, aygshell.dll, toolhelp.dll,
 * phone.dll, sms.dll, ole32.dll and Intermec's itc50.dll) that the program's [DllImport]s call.
 * Built as libcoredll.so; the other library names are links to it, except ole32.dll, which
 * mscorlib calls and which this library maps to itself when it is loaded.
 * It reads this machine (processes and threads from /proc, power from /sys, idle time from
 * /proc/stat) but never changes its clock, time zone or power state: those calls only report
 * success. Of the windows (Mono's), SetWindowPos alone moves and sizes one. Strings arrive as
 * UTF-8 (Mono's default marshalling), except the UTF-16 fields of PROCESSENTRY.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <time.h>
#include <unistd.h>

typedef uint32_t DWORD;
#define ERROR_ALREADY_EXISTS 183

static int read_file(const char *path, char *buf, int size)
{
	FILE *f = fopen(path, "r");
	if (!f) return -1;
	int n = (int)fread(buf, 1, size - 1, f);
	fclose(f);
	buf[n < 0 ? 0 : n] = 0;
	return n;
}

/* ---- named events: a lock file held while the process lives ---- */
void *CreateEvent(void *attributes, int manualReset, int initialState, const char *name)
{
	int *handle = malloc(sizeof(int));
	*handle = -1;
	if (name) {
		char path[512];
		const char *dir = getenv("XDG_RUNTIME_DIR");
		snprintf(path, sizeof path, "%s/coredll-event-%s", dir ? dir : "/tmp", name);
		int fd = open(path, O_RDWR | O_CREAT, 0600);
		if (fd >= 0 && flock(fd, LOCK_EX | LOCK_NB) != 0) {
			close(fd);
			errno = ERROR_ALREADY_EXISTS;
			return handle;
		}
		*handle = fd;
	}
	errno = 0;
	return handle;
}

/* ---- toolhelp: processes and threads of this machine ---- */
typedef struct {
	DWORD dwSize, cntUsage, th32ProcessID, th32DefaultHeapID, th32ModuleID, cntThreads, th32ParentProcessID;
	int32_t pcPriClassBase;
	DWORD dwFlags;
	uint16_t szExeFile[260];
	DWORD th32MemoryBase, th32AccessKey;
} PROCESSENTRY;

typedef struct { int count, next; DWORD *ids, *owners; } Snapshot;

static int numeric(const char *s) { for (; *s; s++) if (!isdigit((unsigned char)*s)) return 0; return 1; }

static void add(Snapshot *s, DWORD id, DWORD owner)
{
	s->ids = realloc(s->ids, (s->count + 1) * sizeof(DWORD));
	s->owners = realloc(s->owners, (s->count + 1) * sizeof(DWORD));
	s->ids[s->count] = id;
	s->owners[s->count++] = owner;
}

void *CreateToolhelp32Snapshot(DWORD flags, DWORD processID)
{
	Snapshot *s = calloc(1, sizeof(Snapshot));
	DIR *proc = opendir("/proc");
	struct dirent *e;
	while (proc && (e = readdir(proc))) {
		if (!numeric(e->d_name)) continue;
		DWORD pid = (DWORD)atoi(e->d_name);
		if (flags & 2) add(s, pid, pid);
		if ((flags & 4) && (processID == 0 || processID == pid)) {
			char path[64];
			snprintf(path, sizeof path, "/proc/%u/task", pid);
			DIR *tasks = opendir(path);
			struct dirent *t;
			while (tasks && (t = readdir(tasks))) if (numeric(t->d_name)) add(s, (DWORD)atoi(t->d_name), pid);
			if (tasks) closedir(tasks);
		}
	}
	if (proc) closedir(proc);
	return s;
}

int CloseToolhelp32Snapshot(Snapshot *s)
{
	free(s->ids);
	free(s->owners);
	free(s);
	return 1;
}

/* The name a CE user sees: for a program run by mono, its .exe; else the command name. */
static void exe_name(DWORD pid, char *name, int size)
{
	char path[64], buf[4096];
	snprintf(path, sizeof path, "/proc/%u/cmdline", pid);
	int n = read_file(path, buf, sizeof buf);
	name[0] = 0;
	const char *prog = strrchr(buf, '/');
	prog = prog ? prog + 1 : buf;
	for (int i = 0; n > 0 && strncmp(prog, "mono", 4) == 0 && i < n; i += (int)strlen(buf + i) + 1) {
		const char *arg = buf + i, *base = strrchr(arg, '/');
		base = base ? base + 1 : arg;
		size_t len = strlen(base);
		if (len > 4 && strcasecmp(base + len - 4, ".exe") == 0) { snprintf(name, size, "%s", base); return; }
	}
	snprintf(path, sizeof path, "/proc/%u/comm", pid);
	if (read_file(path, name, size) > 0) name[strcspn(name, "\n")] = 0;
}

static int process_next(Snapshot *s, PROCESSENTRY *pe)
{
	if (s->next >= s->count) return 0;
	DWORD pid = s->ids[s->next++];
	char name[260];
	exe_name(pid, name, sizeof name);
	memset(pe->szExeFile, 0, sizeof pe->szExeFile);
	for (int i = 0; name[i] && i < 259; i++) pe->szExeFile[i] = (unsigned char)name[i];
	pe->th32ProcessID = pid;
	pe->cntUsage = 1;
	return 1;
}
int Process32First(Snapshot *s, PROCESSENTRY *pe) { s->next = 0; return process_next(s, pe); }
int Process32Next(Snapshot *s, PROCESSENTRY *pe) { return process_next(s, pe); }

/* THREADENTRY32 as 7 DWORDs: size, usage, thread id, owner id, base priority, delta priority, flags */
static int thread_next(Snapshot *s, DWORD *te)
{
	if (s->next >= s->count) return 0;
	char path[96], buf[1024];
	DWORD tid = s->ids[s->next], owner = s->owners[s->next++];
	snprintf(path, sizeof path, "/proc/%u/task/%u/stat", owner, tid);
	int priority = 0;
	if (read_file(path, buf, sizeof buf) > 0) {
		char *p = strrchr(buf, ')');
		/* after the command: state(3) ... priority is field 18 */
		for (int field = 3; p && field <= 18; field++) p = strchr(p + 1, ' ');
		if (p) priority = atoi(p + 1);
	}
	te[1] = 1; te[2] = tid; te[3] = owner; te[4] = (DWORD)priority; te[5] = 0;
	return 1;
}
int Thread32First(Snapshot *s, DWORD *te) { s->next = 0; return thread_next(s, te); }
int Thread32Next(Snapshot *s, DWORD *te) { return thread_next(s, te); }

/* ---- system information ---- */
typedef struct {
	uint16_t wProcessorArchitecture, wReserved;
	DWORD dwPageSize;
	void *lpMinimumApplicationAddress, *lpMaximumApplicationAddress, *dwActiveProcessorMask;
	DWORD dwNumberOfProcessors, dwProcessorType, dwAllocationGranularity;
	uint16_t wProcessorLevel, wProcessorRevision;
} SYSTEM_INFO;

void GetSystemInfo(SYSTEM_INFO *info)
{
	memset(info, 0, sizeof *info);
#if defined(__arm__) || defined(__aarch64__)
	info->wProcessorArchitecture = 5;
#endif
	info->dwPageSize = (DWORD)sysconf(_SC_PAGESIZE);
	info->dwNumberOfProcessors = (DWORD)sysconf(_SC_NPROCESSORS_ONLN);
	info->dwAllocationGranularity = 65536;
}

int SystemParametersInfoW(DWORD action, DWORD size, char *buffer, int winIni)
{
	char value[256] = "PocketPC";
	if (action == 258 && read_file("/sys/class/dmi/id/product_name", value, sizeof value) <= 0) snprintf(value, sizeof value, "Linux");
	value[strcspn(value, "\n")] = 0;
	snprintf(buffer, size, "%s", value);
	return 1;
}

/* 20 stable bytes from this machine's id and the application data */
int GetDeviceUniqueID(const uint8_t *appData, int appDataLength, int version, uint8_t *id, DWORD *length)
{
	char machine[128] = "";
	if (read_file("/etc/machine-id", machine, sizeof machine) <= 0) gethostname(machine, sizeof machine);
	for (int k = 0; k < 5; k++) {
		uint32_t h = 2166136261u ^ (uint32_t)(k * 0x9e3779b9u);
		for (const char *c = machine; *c && *c != '\n'; c++) h = (h ^ (uint8_t)*c) * 16777619u;
		for (int i = 0; i < appDataLength; i++) h = (h ^ appData[i]) * 16777619u;
		memcpy(id + k * 4, &h, 4);
	}
	*length = 20;
	return 0;
}

/* ---- power and time: reported, never changed ---- */
typedef struct { uint8_t ACLineStatus, BatteryFlag, BatteryLifePercent, Reserved1; int32_t BatteryLifeTime, BatteryFullLifeTime; } SYSTEM_POWER_STATUS_EX2;

int GetSystemPowerStatusEx2(SYSTEM_POWER_STATUS_EX2 *status, int length, int update)
{
	int battery = -1, online = -1;
	char path[512], buf[64];
	DIR *dir = opendir("/sys/class/power_supply");
	struct dirent *e;
	while (dir && (e = readdir(dir))) {
		if (e->d_name[0] == '.') continue;
		snprintf(path, sizeof path, "/sys/class/power_supply/%s/type", e->d_name);
		if (read_file(path, buf, sizeof buf) <= 0) continue;
		int isBattery = strncmp(buf, "Battery", 7) == 0;
		snprintf(path, sizeof path, "/sys/class/power_supply/%s/%s", e->d_name, isBattery ? "capacity" : "online");
		if (read_file(path, buf, sizeof buf) <= 0) continue;
		if (isBattery) battery = atoi(buf); else if (online != 1) online = atoi(buf);
	}
	if (dir) closedir(dir);
	memset(status, 0, sizeof *status);
	status->ACLineStatus = online == 0 && battery >= 0 ? 0 : 1;
	status->BatteryLifePercent = battery >= 0 ? (uint8_t)battery : 100;
	status->BatteryLifeTime = status->BatteryFullLifeTime = -1;
	return length;
}

int GetTickCount(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return (int)(t.tv_sec * 1000 + t.tv_nsec / 1000000);
}

/* idle milliseconds of the whole machine, averaged over its processors */
int GetIdleTime(void)
{
	char buf[512];
	unsigned long long user, nice, sys, idle;
	if (read_file("/proc/stat", buf, sizeof buf) <= 0 || sscanf(buf, "cpu %llu %llu %llu %llu", &user, &nice, &sys, &idle) != 4) return 0;
	return (int)(idle * 1000 / sysconf(_SC_CLK_TCK) / sysconf(_SC_NPROCESSORS_ONLN));
}

int SetSystemPowerState(const char *state, DWORD flags, DWORD options) { return 1; }
int SetSystemTime(const void *time) { return 1; }
int SetTimeZoneInformation(const void *zone) { return 1; }
int PowerPolicyNotify(int message, int data) { return 1; }
int DevicePowerNotify(const char *device, int state, int flags) { return 0; }
int CeRunAppAtEvent(const char *app, int event) { return 1; }

/* one notification LED, whose state is kept here */
static int led_state;
int NLedGetDeviceInfo(int id, int *info) { if (id == 0) *info = 1; return 1; }
int NLedSetDevice(int id, int *settings) { if (id == 2 && settings[0] == 0) led_state = settings[1]; return 1; }

/* ---- libraries ---- */
static void *modules[64];
int LoadLibraryW(const char *name)
{
	void *h = dlopen(name, RTLD_LAZY);
	if (!h) {
		char so[512];
		snprintf(so, sizeof so, "lib%.*s.so", (int)strcspn(name, "."), name);
		h = dlopen(so, RTLD_LAZY);
	}
	for (int i = 0; h && i < 64; i++) if (!modules[i]) { modules[i] = h; return i + 1; }
	return 0;
}
int FreeLibrary(int module) { if (module < 1 || module > 64 || !modules[module - 1]) return 0; dlclose(modules[module - 1]); modules[module - 1] = 0; return 1; }
int GetProcAddressW(int module, const char *name) { return module >= 1 && module <= 64 && modules[module - 1] && dlsym(modules[module - 1], name) ? module : 0; }

/* ---- windows: this machine's windows are Mono's; only SetWindowPos moves and sizes one ---- */
void *FindWindow(const char *className, const char *windowName) { return 0; }
void *GetForegroundWindow(void) { return 0; }
int SetForegroundWindow(void *hWnd) { return 1; }

/* Mono's embedding API, from the mono program that loaded this library */
void *mono_image_loaded(const char *name);
void *mono_class_from_name(void *image, const char *name_space, const char *name);
void *mono_class_get_method_from_name(void *klass, const char *name, int param_count);
void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);
void *mono_object_isinst(void *obj, void *klass);
void *mono_object_unbox(void *obj);

/* The control whose handle this is takes the bounds (Control.SetBounds), less what SWP_NOMOVE (2)
 * and SWP_NOSIZE (1) keep; the z-order and the show and hide flags are not followed. A form's
 * soft keys (its MainMenu) lie outside its window on the device, inside it here: a form with a
 * menu is made taller by the menu bar's height. */
int SetWindowPos(void *hWnd, int after, int x, int y, int cx, int cy, DWORD flags)
{
	void *image = mono_image_loaded("System.Windows.Forms");
	void *control = mono_class_from_name(image, "System.Windows.Forms", "Control");
	void *form = mono_class_from_name(image, "System.Windows.Forms", "Form");
	void *exc = 0, *args[5] = { &hWnd };
	void *target = control ? mono_runtime_invoke(mono_class_get_method_from_name(control, "FromHandle", 1), 0, args, &exc) : 0;
	int specified = (flags & 2 ? 0 : 3) | (flags & 1 ? 0 : 12);
	if (target && !exc && mono_object_isinst(target, form) && mono_runtime_invoke(mono_class_get_method_from_name(form, "get_Menu", 0), target, 0, &exc))
		cy += *(int *)mono_object_unbox(mono_runtime_invoke(mono_class_get_method_from_name(mono_class_from_name(image, "System.Windows.Forms", "SystemInformation"), "get_MenuHeight", 0), 0, 0, &exc));
	args[0] = &x; args[1] = &y; args[2] = &cx; args[3] = &cy; args[4] = &specified;
	if (target && !exc) mono_runtime_invoke(mono_class_get_method_from_name(control, "SetBounds", 5), target, args, &exc);
	return 1;
}
DWORD SetWindowLong(void *hWnd, int index, DWORD value) { return 0; }
void *SetParent(void *child, void *parent) { return 0; }
int ShowWindow(void *hWnd, int cmd) { return 1; }
int SHFullScreen(void *hWnd, DWORD state) { return 1; }
int SHDoneButton(void *hWnd, DWORD state) { return 1; }
int AllKeys(int all) { return 1; }
int RegisterHotKey(void *hWnd, int id, int modifiers, int key) { return 1; }
int UnregisterFunc1(int modifiers, int id) { return 1; }
void *GetDC(void *hWnd) { return 0; }
int ReleaseDC(void *hDC) { return 1; }
int BitBlt(void *dest, int x, int y, int w, int h, void *src, int xs, int ys, int rop) { return 0; }

/* DT_CALCRECT: the rectangle the text needs, from its length and line count */
typedef struct { int32_t left, top, right, bottom; } RECT;
#define CHAR_WIDTH 7
#define LINE_HEIGHT 16
int DrawText(void *hdc, const char *text, int length, RECT *rect, int format)
{
	int width = rect->right - rect->left, wrap = (format & 16) && width > CHAR_WIDTH;
	int lines = 0, widest = 0;
	const char *line = text;
	while (line) {
		const char *end = strchr(line, '\n');
		int chars = 0;
		for (const char *c = line; *c && c != end; c++) if ((*c & 0xC0) != 0x80 && *c != '\r') chars++;
		int w = chars * CHAR_WIDTH;
		int n = wrap && w > width ? (w + width - 1) / width : 1;
		lines += n;
		if ((wrap && w > width ? width : w) > widest) widest = wrap && w > width ? width : w;
		line = end ? end + 1 : 0;
	}
	if (format & 1024) {
		rect->right = rect->left + widest;
		rect->bottom = rect->top + lines * LINE_HEIGHT;
	}
	return lines * LINE_HEIGHT;
}

/* ---- telephony: no phone line on this machine; calls and messages are written to a log ---- */
#define LINEERR_NODEVICE 0x80000035u
DWORD lineInitializeEx(void **app, void *instance, void *callback, const char *name, DWORD *devices, DWORD *version, void *params) { *app = 0; *devices = 0; return LINEERR_NODEVICE; }
int lineNegotiateAPIVersion(void *app, int device, int low, int high, int *version, void *extension) { return (int)LINEERR_NODEVICE; }
int lineOpen(void *app, int device, void **line, int version, int ext, int instance, int privileges, int modes, void *params) { return (int)LINEERR_NODEVICE; }
int lineGetGeneralInfo(void *line, uint8_t *info) { return (int)LINEERR_NODEVICE; }
int lineClose(void *line) { return 0; }
int lineShutdown(void *app) { return 0; }

static int phone_log(const char *what, const char *to, const char *text)
{
	const char *path = getenv("ZENROLIN_PHONE_LOG");
	FILE *f = path ? fopen(path, "a") : stderr;
	if (!f) return -1;
	fprintf(f, "%s %s%s%s\n", what, to, text ? ": " : "", text ? text : "");
	if (f != stderr) fclose(f);
	return 0;
}
typedef struct { DWORD cbSize, dwFlags; const uint16_t *pszDestAddress; } PHONEMAKECALLINFO;
int PhoneMakeCall(PHONEMAKECALLINFO *info)
{
	char number[64] = "";
	for (int i = 0; info->pszDestAddress && info->pszDestAddress[i] && i < 63; i++) number[i] = (char)info->pszDestAddress[i], number[i + 1] = 0;
	return phone_log("CALL", number, 0);
}
int SmsSendMessage(const char *destination, const char *message) { return phone_log("SMS", destination, message); }

/* ---- ole32: no COM class is here, so the object CoCreateInstance gives answers IUnknown alone ---- */
typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } GUID;
static const GUID IID_IUnknown = { 0, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
#define E_NOINTERFACE ((int32_t)0x80004002)
typedef struct { void **vtable; int refs; } Unknown;
static uint32_t AddRef(Unknown *self) { return __sync_add_and_fetch(&self->refs, 1); }
static int32_t QueryInterface(Unknown *self, const GUID *iid, void **out)
{
	*out = memcmp(iid, &IID_IUnknown, sizeof(GUID)) ? 0 : self;
	if (!*out) return E_NOINTERFACE;
	AddRef(self);
	return 0;
}
static uint32_t Release(Unknown *self) { int refs = __sync_sub_and_fetch(&self->refs, 1); if (!refs) free(self); return refs; }
static void *unknown_vtable[] = { QueryInterface, AddRef, Release };
int32_t CoCreateInstance(const GUID *clsid, void *outer, DWORD context, const GUID *iid, void **out)
{
	*out = 0;
	if (memcmp(iid, &IID_IUnknown, sizeof(GUID))) return E_NOINTERFACE;
	Unknown *object = malloc(sizeof(Unknown));
	object->vtable = unknown_vtable;
	object->refs = 1;
	*out = object;
	return 0;
}

/* Mono looks for mscorlib's ole32.dll beside mscorlib and on the system's library path, not beside
 * the program: when Mono loads this library, ole32.dll is mapped to it for every assembly. */
void mono_dllmap_insert(void *assembly, const char *dll, const char *func, const char *tdll, const char *tfunc) __attribute__((weak));
__attribute__((constructor)) static void map_ole32(void)
{
	Dl_info info;
	if (mono_dllmap_insert && dladdr((void *)map_ole32, &info) && info.dli_fname) mono_dllmap_insert(0, "ole32.dll", 0, info.dli_fname, 0);
}

/* ---- Intermec itc50: the device serial number, from this machine's id ---- */
int ITCGetSerialNumber(char *buffer, int size)
{
	char machine[128] = "";
	if (read_file("/etc/machine-id", machine, sizeof machine) <= 0) return -1;
	snprintf(buffer, size, "%.*s", size - 1, machine);
	return 0;
}
