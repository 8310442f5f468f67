/*
 * Stand-in for the kernel32 and gdi32 functions that the suite's assemblies import, for Mono on
 * Linux (each assembly's .dll.config maps kernel32.dll and gdi32.dll here). Called members only.
 * Strings of the plain-named exports arrive as UTF-8 (Ansi and Auto imports under Mono), those of
 * the ...W exports as UTF-16.
 *
 * GetSystemDirectory answers the folder "system32" beside this library, which holds the loaders'
 * switch files; GetWindowsDirectory answers the folder of this library. Global memory handles are
 * small integers, as Windows hands them out, so that code keeping a handle in an int still works.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <link.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

typedef uint16_t wchar16;

/* ---- strings ---- */

static char *utf16_to_utf8(const wchar16 *s)
{
	size_t n = 0, i, o = 0;
	char *r;
	if (!s)
		return NULL;
	while (s[n])
		n++;
	r = malloc(n * 4 + 1);
	for (i = 0; i < n; i++) {
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80)
			r[o++] = (char)c;
		else if (c < 0x800) {
			r[o++] = (char)(0xC0 | (c >> 6));
			r[o++] = (char)(0x80 | (c & 0x3F));
		} else if (c < 0x10000) {
			r[o++] = (char)(0xE0 | (c >> 12));
			r[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
			r[o++] = (char)(0x80 | (c & 0x3F));
		} else {
			r[o++] = (char)(0xF0 | (c >> 18));
			r[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
			r[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
			r[o++] = (char)(0x80 | (c & 0x3F));
		}
	}
	r[o] = 0;
	return r;
}

/* Copies a UTF-8 string into a caller's buffer of size characters, as the Win32 path calls do:
 * the length without the terminator on success, the size needed (terminator included) when the
 * buffer is too small. */
static unsigned copy_out_utf8(const char *s, char *buf, unsigned size)
{
	size_t n = strlen(s);
	if (!buf || n + 1 > size)
		return (unsigned)(n + 1);
	memcpy(buf, s, n + 1);
	return (unsigned)n;
}

static unsigned copy_out_utf16(const char *s, wchar16 *buf, unsigned size)
{
	const unsigned char *p = (const unsigned char *)s;
	wchar16 tmp[PATH_MAX * 2];
	size_t n = 0;
	while (*p && n < sizeof tmp / sizeof tmp[0] - 2) {
		uint32_t c;
		if (*p < 0x80)
			c = *p++;
		else if ((*p & 0xE0) == 0xC0) {
			c = ((p[0] & 0x1F) << 6) | (p[1] & 0x3F);
			p += 2;
		} else if ((*p & 0xF0) == 0xE0) {
			c = ((p[0] & 0x0F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F);
			p += 3;
		} else {
			c = ((p[0] & 0x07) << 18) | ((p[1] & 0x3F) << 12) | ((p[2] & 0x3F) << 6) | (p[3] & 0x3F);
			p += 4;
		}
		if (c >= 0x10000) {
			c -= 0x10000;
			tmp[n++] = (wchar16)(0xD800 + (c >> 10));
			tmp[n++] = (wchar16)(0xDC00 + (c & 0x3FF));
		} else
			tmp[n++] = (wchar16)c;
	}
	if (!buf || n + 1 > size)
		return (unsigned)(n + 1);
	memcpy(buf, tmp, n * sizeof(wchar16));
	buf[n] = 0;
	return (unsigned)n;
}

/* ---- folders ---- */

static void own_folder(char *out, size_t size)
{
	Dl_info info;
	char *slash;
	out[0] = 0;
	if (dladdr((void *)own_folder, &info) && info.dli_fname && realpath(info.dli_fname, out)) {
		slash = strrchr(out, '/');
		if (slash)
			*slash = 0;
	}
	(void)size;
}

static void system_folder(char *out, size_t size)
{
	own_folder(out, size);
	strncat(out, "/system32", size - strlen(out) - 1);
}

unsigned GetSystemDirectory(char *buf, unsigned size)
{
	char dir[PATH_MAX];
	system_folder(dir, sizeof dir);
	return copy_out_utf8(dir, buf, size);
}

unsigned GetSystemDirectoryW(wchar16 *buf, unsigned size)
{
	char dir[PATH_MAX];
	system_folder(dir, sizeof dir);
	return copy_out_utf16(dir, buf, size);
}

unsigned GetWindowsDirectory(char *buf, unsigned size)
{
	char dir[PATH_MAX];
	own_folder(dir, sizeof dir);
	return copy_out_utf8(dir, buf, size);
}

unsigned GetWindowsDirectoryW(wchar16 *buf, unsigned size)
{
	char dir[PATH_MAX];
	own_folder(dir, sizeof dir);
	return copy_out_utf16(dir, buf, size);
}

/* The full form of a path: the real path where it exists, else the path as it was given. */
static void long_path(const char *in, char *out)
{
	if (!realpath(in, out)) {
		strncpy(out, in, PATH_MAX - 1);
		out[PATH_MAX - 1] = 0;
	}
}

unsigned GetLongPathName(const char *shortPath, char *buf, unsigned size)
{
	char path[PATH_MAX];
	if (!shortPath)
		return 0;
	long_path(shortPath, path);
	return copy_out_utf8(path, buf, size);
}

unsigned GetLongPathNameW(const wchar16 *shortPath, wchar16 *buf, unsigned size)
{
	char path[PATH_MAX];
	char *s = utf16_to_utf8(shortPath);
	if (!s)
		return 0;
	long_path(s, path);
	free(s);
	return copy_out_utf16(path, buf, size);
}

/* The file of a loaded module; a null module is the running program. */
static int module_file(void *module, char *out)
{
	struct link_map *map = NULL;
	if (!module) {
		ssize_t n = readlink("/proc/self/exe", out, PATH_MAX - 1);
		if (n <= 0)
			return 0;
		out[n] = 0;
		return 1;
	}
	if (dlinfo(module, RTLD_DI_LINKMAP, &map) != 0 || !map || !map->l_name)
		return 0;
	strncpy(out, map->l_name, PATH_MAX - 1);
	out[PATH_MAX - 1] = 0;
	return 1;
}

unsigned GetModuleFileName(void *module, char *buf, unsigned size)
{
	char path[PATH_MAX];
	unsigned n;
	if (!module_file(module, path))
		return 0;
	n = copy_out_utf8(path, buf, size);
	return n > size ? size : n;
}

/* ---- libraries ---- */

void *LoadLibrary(const char *name)
{
	return name ? dlopen(name, RTLD_NOW) : NULL;
}

void *LoadLibraryW(const wchar16 *name)
{
	char *s = utf16_to_utf8(name);
	void *h = s ? dlopen(s, RTLD_NOW) : NULL;
	free(s);
	return h;
}

/* Nonzero while the module was loaded: dlopen's own count decides, so a caller that frees until
 * the call fails drops every reference it holds. */
int FreeLibrary(void *module)
{
	struct link_map *map = NULL;
	char name[PATH_MAX];
	void *again;
	if (!module || dlinfo(module, RTLD_DI_LINKMAP, &map) != 0 || !map || !map->l_name)
		return 0;
	strncpy(name, map->l_name, sizeof name - 1);
	name[sizeof name - 1] = 0;
	/* A module that no longer answers RTLD_NOLOAD is gone, and its handle must not be touched. */
	again = dlopen(name, RTLD_NOW | RTLD_NOLOAD);
	if (!again)
		return 0;
	dlclose(again);
	return dlclose(module) == 0;
}

void *GetProcAddress(void *module, const char *name)
{
	return module && name ? dlsym(module, name) : NULL;
}

/* ---- ini files ---- */

static void trim(char *s)
{
	char *e, *b = s;
	while (*b == ' ' || *b == '\t')
		b++;
	memmove(s, b, strlen(b) + 1);
	e = s + strlen(s);
	while (e > s && (e[-1] == ' ' || e[-1] == '\t' || e[-1] == '\r' || e[-1] == '\n'))
		*--e = 0;
}

/* Looks a key up in a section (both without regard to case); the value without enclosing quotes. */
static int profile_value(const char *section, const char *key, const char *file, char *out, size_t size)
{
	char line[4096], current[4096] = "";
	FILE *f = file ? fopen(file, "r") : NULL;
	int found = 0;
	if (!f)
		return 0;
	while (!found && fgets(line, sizeof line, f)) {
		char *eq;
		trim(line);
		if (line[0] == ';' || line[0] == 0)
			continue;
		if (line[0] == '[') {
			char *end = strchr(line, ']');
			if (end)
				*end = 0;
			strcpy(current, line + 1);
			trim(current);
			continue;
		}
		eq = strchr(line, '=');
		if (!eq || strcasecmp(current, section) != 0)
			continue;
		*eq = 0;
		trim(line);
		if (strcasecmp(line, key) == 0) {
			char *v = eq + 1;
			size_t n;
			trim(v);
			n = strlen(v);
			if (n > 1 && (v[0] == '"' || v[0] == '\'') && v[n - 1] == v[0]) {
				v[n - 1] = 0;
				v++;
			}
			strncpy(out, v, size - 1);
			out[size - 1] = 0;
			found = 1;
		}
	}
	fclose(f);
	return found;
}

/* The number of characters copied, the value cut to fit the buffer as Windows does. */
unsigned GetPrivateProfileString(const char *section, const char *key, const char *def, char *buf, unsigned size, const char *file)
{
	char value[4096];
	size_t n;
	if (!buf || size == 0)
		return 0;
	if (!section || !key || !profile_value(section, key, file, value, sizeof value)) {
		strncpy(value, def ? def : "", sizeof value - 1);
		value[sizeof value - 1] = 0;
	}
	n = strlen(value);
	if (n > size - 1)
		n = size - 1;
	memcpy(buf, value, n);
	buf[n] = 0;
	return (unsigned)n;
}

/* ---- system ---- */

typedef struct {
	uint16_t processorArchitecture;
	uint16_t reserved;
	uint32_t pageSize;
	void *minimumApplicationAddress;
	void *maximumApplicationAddress;
	uintptr_t activeProcessorMask;
	uint32_t numberOfProcessors;
	uint32_t processorType;
	uint32_t allocationGranularity;
	uint16_t processorLevel;
	uint16_t processorRevision;
} SYSTEM_INFO;

/* Reports the Windows the workers were built for: AMD64 in a 64-bit process, Intel in a 32-bit
 * one. */
void GetNativeSystemInfo(SYSTEM_INFO *info)
{
	long cpus = sysconf(_SC_NPROCESSORS_ONLN);
	memset(info, 0, sizeof *info);
	info->processorArchitecture = sizeof(void *) == 8 ? 9 : 0;
	info->pageSize = (uint32_t)sysconf(_SC_PAGESIZE);
	info->minimumApplicationAddress = (void *)0x10000;
	info->maximumApplicationAddress = (void *)(sizeof(void *) == 8 ? (uintptr_t)0x7FFFFFFEFFFFULL : (uintptr_t)0x7FFEFFFFUL);
	info->numberOfProcessors = cpus > 0 ? (uint32_t)cpus : 1;
	info->activeProcessorMask = info->numberOfProcessors >= sizeof(uintptr_t) * 8 ? ~(uintptr_t)0 : (((uintptr_t)1 << info->numberOfProcessors) - 1);
	info->processorType = sizeof(void *) == 8 ? 8664 : 586;
	info->allocationGranularity = 65536;
	info->processorLevel = 6;
}

/* ---- global memory ---- */

#define GMEM_ZEROINIT 0x40

typedef struct {
	void *data;
	size_t size;
	int locks;
} global_block;

static global_block *blocks;
static size_t block_count;
static pthread_mutex_t blocks_lock = PTHREAD_MUTEX_INITIALIZER;

/* Handle n stands for blocks[n - 1]. */
static global_block *find_block(uintptr_t h)
{
	if (h == 0 || h > block_count || !blocks[h - 1].data)
		return NULL;
	return &blocks[h - 1];
}

uintptr_t GlobalAlloc(unsigned flags, size_t size)
{
	size_t i;
	void *data = (flags & GMEM_ZEROINIT) ? calloc(1, size ? size : 1) : malloc(size ? size : 1);
	if (!data)
		return 0;
	pthread_mutex_lock(&blocks_lock);
	for (i = 0; i < block_count && blocks[i].data; i++)
		;
	if (i == block_count) {
		global_block *grown = realloc(blocks, (block_count + 64) * sizeof *blocks);
		if (!grown) {
			pthread_mutex_unlock(&blocks_lock);
			free(data);
			return 0;
		}
		memset(grown + block_count, 0, 64 * sizeof *blocks);
		blocks = grown;
		block_count += 64;
	}
	blocks[i].data = data;
	blocks[i].size = size;
	blocks[i].locks = 0;
	pthread_mutex_unlock(&blocks_lock);
	return i + 1;
}

void *GlobalLock(uintptr_t h)
{
	global_block *b;
	void *data = NULL;
	pthread_mutex_lock(&blocks_lock);
	b = find_block(h);
	if (b) {
		b->locks++;
		data = b->data;
	}
	pthread_mutex_unlock(&blocks_lock);
	return data;
}

/* Nonzero while the block stays locked, as Windows answers. */
int GlobalUnlock(uintptr_t h)
{
	global_block *b;
	int still = 0;
	pthread_mutex_lock(&blocks_lock);
	b = find_block(h);
	if (b && b->locks > 0)
		still = --b->locks > 0;
	pthread_mutex_unlock(&blocks_lock);
	return still;
}

size_t GlobalSize(uintptr_t h)
{
	global_block *b;
	size_t size = 0;
	pthread_mutex_lock(&blocks_lock);
	b = find_block(h);
	if (b)
		size = b->size;
	pthread_mutex_unlock(&blocks_lock);
	return size;
}

/* Zero on success; the handle itself when it names no block. */
uintptr_t GlobalFree(uintptr_t h)
{
	global_block *b;
	void *data = NULL;
	pthread_mutex_lock(&blocks_lock);
	b = find_block(h);
	if (b) {
		data = b->data;
		b->data = NULL;
		b->size = 0;
		b->locks = 0;
	}
	pthread_mutex_unlock(&blocks_lock);
	if (!data)
		return h;
	free(data);
	return 0;
}

/* ---- gdi32 ---- */

/* Under Mono an HBITMAP is a libgdiplus bitmap (GpBitmap*); deleting it disposes the bitmap. */
int DeleteObject(void *object)
{
	static int (*dispose)(void *);
	if (!object)
		return 0;
	if (!dispose) {
		void *gdiplus = dlopen("libgdiplus.so.0", RTLD_NOW);
		if (!gdiplus)
			return 0;
		dispose = (int (*)(void *))dlsym(gdiplus, "GdipDisposeImage");
		if (!dispose)
			return 0;
	}
	return dispose(object) == 0;
}
