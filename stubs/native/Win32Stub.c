/*
 * Win32Stub.c: stands in for the Windows user32, kernel32, version and ole32 APIs that the
 * OfflineHost manager imports (UnManaged.cs). Those DLLs do not exist on Linux; the exe's config
 * maps each of them to libWin32Stub.so with dllmap. Only what the manager calls is here:
 *   user32   RegisterWindowMessageW, PostMessageW, SendMessageW, FindWindowExW, SetParent,
 *            ShowWindow, GetWindowLongW, SetWindowLongW, SetWindowPos, InvalidateRect,
 *            UpdateWindow. The one window here is the COMM Server's "Server Configuration",
 *            which exists while a COMM Server object does (CommServerStub.c): it is found by that
 *            title and keeps its parent, style, visibility and place; nothing is drawn. A call on
 *            any other window answers as Windows does for a window that does not exist.
 *   kernel32 GetProcessHeap, HeapAlloc, HeapFree (malloc-backed).
 *   version  GetFileVersionInfoSizeA, GetFileVersionInfoA, VerQueryValueA: read the
 *            VS_VERSIONINFO resource of a PE file for real. "ANSI" strings are UTF-8, as Mono
 *            marshals them.
 *   ole32    CoCreateInstance: knows one class, the COMM Server's (CommServerStub.c).
 * Build: gcc -shared -fPIC -o libWin32Stub.so Win32Stub.c CommServerStub.c -lpthread
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

typedef int32_t BOOL;
typedef uint32_t DWORD;
typedef uint32_t UINT;
typedef int32_t HRESULT;
typedef uint16_t WCHAR;
typedef void *HWND;
typedef intptr_t LPARAM;
typedef uintptr_t WPARAM;
typedef intptr_t LRESULT;
typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

#define EXPORT __attribute__((visibility("default")))
#define INTERNAL __attribute__((visibility("hidden")))

/* Shared with CommServerStub.c. */
INTERNAL char *w32stub_utf16_to_utf8(const WCHAR *s, size_t n);
INTERNAL char *w32stub_unix_path(const char *path);
INTERNAL int w32stub_is_commserver_clsid(const GUID *clsid);
INTERNAL HRESULT w32stub_commserver_create(const GUID *iid, void **ppv);
INTERNAL void w32stub_commserver_window(int delta);

/* UTF-16 (n units, or up to NUL when n == (size_t)-1) to a malloc'd NUL-terminated UTF-8. */
INTERNAL char *w32stub_utf16_to_utf8(const WCHAR *s, size_t n)
{
    size_t i;
    char *out, *o;
    if (n == (size_t)-1)
        for (n = 0; s[n]; n++) ;
    out = o = malloc(n * 3 + 1);
    if (!out)
        return NULL;
    for (i = 0; i < n && s[i]; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) { *o++ = (char)(0xC0 | c >> 6); *o++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { *o++ = (char)(0xE0 | c >> 12); *o++ = (char)(0x80 | (c >> 6 & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
        else { *o++ = (char)(0xF0 | c >> 18); *o++ = (char)(0x80 | (c >> 12 & 0x3F)); *o++ = (char)(0x80 | (c >> 6 & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
    }
    *o = 0;
    return out;
}

/* A Windows path names its folders with '\': a malloc'd copy with '/' instead. */
INTERNAL char *w32stub_unix_path(const char *path)
{
    char *p = strdup(path), *q;
    for (q = p; q && *q; q++)
        if (*q == '\\')
            *q = '/';
    return p;
}

/* ---- user32 ------------------------------------------------------------------------------ */

#define HWND_BROADCAST ((HWND)(intptr_t)0xFFFF)
#define MAX_MESSAGES 0x4000 /* ids 0xC000 - 0xFFFF */

static pthread_mutex_t msg_lock = PTHREAD_MUTEX_INITIALIZER;
static WCHAR *msg_names[MAX_MESSAGES];
static UINT msg_count;

static int wcsieq(const WCHAR *a, const WCHAR *b)
{
    for (;; a++, b++) {
        WCHAR x = (*a >= 'a' && *a <= 'z') ? *a - 32 : *a, y = (*b >= 'a' && *b <= 'z') ? *b - 32 : *b;
        if (x != y)
            return 0;
        if (!x)
            return 1;
    }
}

/* Same name (case-insensitive, as atoms are) gives the same id, from 0xC000 up; 0 on failure. */
EXPORT UINT RegisterWindowMessageW(const WCHAR *name)
{
    UINT i, id = 0;
    size_t n;
    if (!name || !name[0])
        return 0;
    pthread_mutex_lock(&msg_lock);
    for (i = 0; i < msg_count && !id; i++)
        if (wcsieq(msg_names[i], name))
            id = 0xC000 + i;
    if (!id && msg_count < MAX_MESSAGES) {
        for (n = 0; name[n]; n++) ;
        msg_names[msg_count] = malloc((n + 1) * sizeof(WCHAR));
        if (msg_names[msg_count]) {
            memcpy(msg_names[msg_count], name, (n + 1) * sizeof(WCHAR));
            id = 0xC000 + msg_count++;
        }
    }
    pthread_mutex_unlock(&msg_lock);
    return id;
}

/* A broadcast is accepted (and reaches no one); there is no other window to post to. */
EXPORT BOOL PostMessageW(HWND hWnd, UINT msg, WPARAM wParam, LPARAM lParam)
{
    (void)msg; (void)wParam; (void)lParam;
    return hWnd == HWND_BROADCAST;
}

EXPORT LRESULT SendMessageW(HWND hWnd, UINT msg, WPARAM wParam, LPARAM lParam)
{
    (void)hWnd; (void)msg; (void)wParam; (void)lParam;
    return 0;
}

/* The COMM Server's window. Its handle is above 0x1FFFFFFF, so no X11 window id (Mono's
   handles) is ever equal to it. */
#define COMM_HWND ((HWND)(intptr_t)0x434F4D4D)
#define GWL_STYLE (-16)
#define WS_VISIBLE 0x10000000
#define WS_OVERLAPPEDWINDOW 0x00CF0000
#define SWP_NOSIZE 0x0001
#define SWP_NOMOVE 0x0002
#define SWP_SHOWWINDOW 0x0040
#define SWP_HIDEWINDOW 0x0080

static pthread_mutex_t comm_lock = PTHREAD_MUTEX_INITIALIZER;
static struct { int objects; HWND parent; int32_t style, x, y, cx, cy; } comm;

/* A COMM Server object made (+1) or gone (-1): the first one opens the window, hidden and on
   the desktop; it stays while any is left. */
INTERNAL void w32stub_commserver_window(int delta)
{
    pthread_mutex_lock(&comm_lock);
    if (comm.objects == 0 && delta > 0) {
        memset(&comm, 0, sizeof comm);
        comm.style = WS_OVERLAPPEDWINDOW;
    }
    comm.objects += delta;
    pthread_mutex_unlock(&comm_lock);
}

static int is_comm(HWND hWnd)
{
    return hWnd == COMM_HWND && comm.objects > 0;
}

static const WCHAR comm_title[] = { 'S','e','r','v','e','r',' ','C','o','n','f','i','g','u','r','a','t','i','o','n',0 };

/* Top-level windows only: the COMM Server's, by its title (and no class name), in any case. */
EXPORT HWND FindWindowExW(HWND parent, HWND childAfter, const WCHAR *className, const WCHAR *windowName)
{
    if (!parent && !childAfter && !className && windowName && comm.objects > 0 && comm.parent == NULL
        && wcsieq(windowName, comm_title))
        return COMM_HWND;
    return NULL;
}

/* The earlier parent; a top-level window's is the desktop, given as NULL here. */
EXPORT HWND SetParent(HWND child, HWND newParent)
{
    HWND old;
    if (!is_comm(child))
        return NULL;
    old = comm.parent;
    comm.parent = newParent;
    return old;
}

/* Nonzero if the window was visible before. */
EXPORT BOOL ShowWindow(HWND hWnd, int cmdShow)
{
    BOOL was;
    if (!is_comm(hWnd))
        return 0;
    was = (comm.style & WS_VISIBLE) != 0;
    if (cmdShow == 0) /* SW_HIDE */
        comm.style &= ~WS_VISIBLE;
    else
        comm.style |= WS_VISIBLE;
    return was;
}

EXPORT int32_t GetWindowLongW(HWND hWnd, int index)
{
    return is_comm(hWnd) && index == GWL_STYLE ? comm.style : 0;
}

/* The earlier value. */
EXPORT int32_t SetWindowLongW(HWND hWnd, int index, int32_t value)
{
    int32_t old;
    if (!is_comm(hWnd) || index != GWL_STYLE)
        return 0;
    old = comm.style;
    comm.style = value;
    return old;
}

EXPORT BOOL SetWindowPos(HWND hWnd, HWND after, int x, int y, int cx, int cy, UINT flags)
{
    (void)after;
    if (!is_comm(hWnd))
        return 0;
    if (!(flags & SWP_NOMOVE))
        comm.x = x, comm.y = y;
    if (!(flags & SWP_NOSIZE))
        comm.cx = cx, comm.cy = cy;
    if (flags & SWP_SHOWWINDOW)
        comm.style |= WS_VISIBLE;
    else if (flags & SWP_HIDEWINDOW)
        comm.style &= ~WS_VISIBLE;
    return 1;
}

EXPORT BOOL InvalidateRect(HWND hWnd, const RECT *rect, BOOL erase)
{
    (void)rect; (void)erase;
    return hWnd == NULL || is_comm(hWnd); /* NULL means every window */
}

EXPORT BOOL UpdateWindow(HWND hWnd)
{
    return is_comm(hWnd);
}

/* ---- kernel32 ---------------------------------------------------------------------------- */

static char process_heap;

EXPORT void *GetProcessHeap(void)
{
    return &process_heap;
}

/* Always zeroed (HEAP_ZERO_MEMORY or not); a 0-byte block is still a block, as on Windows. */
EXPORT void *HeapAlloc(void *heap, DWORD flags, size_t bytes)
{
    (void)heap; (void)flags;
    return calloc(1, bytes ? bytes : 1);
}

EXPORT BOOL HeapFree(void *heap, DWORD flags, void *mem)
{
    (void)heap; (void)flags;
    free(mem);
    return 1;
}

/* ---- version ----------------------------------------------------------------------------- */

#define RT_VERSION 16
#define A_MARK "FE2X" /* after the block: room for the ANSI copies of its strings follows */

static uint32_t rd16(const uint8_t *p) { return p[0] | p[1] << 8; }
static uint32_t rd32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
static size_t round4(size_t n) { return (n + 3) & ~(size_t)3; }

/* Reads the file's RT_VERSION resource: a malloc'd copy of its VS_VERSIONINFO, length in *len. */
static uint8_t *read_version_resource(const char *filename, size_t *len)
{
    uint8_t *f = NULL, *res = NULL;
    long size = 0;
    size_t pe, opt, secs, nsec, rsrc_rva, rsrc_off = 0, rsrc_size = 0, off = 0, i, level;
    uint32_t data_rva, data_size;
    char *path = filename ? w32stub_unix_path(filename) : NULL;
    FILE *fp = path ? fopen(path, "rb") : NULL;
    free(path);
    if (!fp)
        return NULL;
    if (fseek(fp, 0, SEEK_END) == 0 && (size = ftell(fp)) > 0x40 && fseek(fp, 0, SEEK_SET) == 0
        && (f = malloc(size)) && fread(f, 1, size, fp) != (size_t)size) {
        free(f);
        f = NULL;
    }
    fclose(fp);
    if (!f)
        return NULL;
#define IN(o, n) ((size_t)(o) <= (size_t)size && (size_t)(n) <= (size_t)size - (size_t)(o))
    if (f[0] != 'M' || f[1] != 'Z' || !IN(pe = rd32(f + 0x3C), 24) || memcmp(f + pe, "PE\0\0", 4))
        goto out;
    nsec = rd16(f + pe + 6);
    opt = pe + 24;
    secs = opt + rd16(f + pe + 20);
    if (!IN(opt, 2) || !IN(secs, nsec * 40))
        goto out;
    {   /* the data directories follow the optional header's fixed part; resources are entry 2 */
        int plus = rd16(f + opt) == 0x20B;
        size_t count_at = opt + (plus ? 108 : 92), rsrc_at = opt + (plus ? 112 : 96) + 2 * 8;
        if (!IN(count_at, 4) || rd32(f + count_at) < 3 || !IN(rsrc_at, 8) || !(rsrc_rva = rd32(f + rsrc_at)))
            goto out;
    }
    /* RVA -> file offset through the section table */
#define RVA_TO_OFF(rva, o, avail) do { o = 0; avail = 0; \
        for (i = 0; i < nsec; i++) { const uint8_t *s_ = f + secs + i * 40; \
            uint32_t va_ = rd32(s_ + 12), raw_ = rd32(s_ + 16), ptr_ = rd32(s_ + 20); \
            if ((rva) >= va_ && (rva) - va_ < raw_) { o = ptr_ + ((rva) - va_); avail = raw_ - ((rva) - va_); break; } } \
    } while (0)
    RVA_TO_OFF(rsrc_rva, rsrc_off, rsrc_size);
    if (!rsrc_size || !IN(rsrc_off, rsrc_size))
        goto out;
    /* Three levels: type RT_VERSION, then the first name (VS_VERSION_INFO is 1), then the first
       language. The first two lead to directories, the last to a data entry. */
    for (level = 0; level < 3; level++) {
        const uint8_t *d = f + rsrc_off + off;
        size_t n, e, next = 0;
        if (off + 16 > rsrc_size)
            goto out;
        n = rd16(d + 12) + rd16(d + 14);
        for (e = 0; e < n && off + 16 + e * 8 + 8 <= rsrc_size; e++) {
            uint32_t id = rd32(d + 16 + e * 8), to = rd32(d + 20 + e * 8);
            if (level == 0 && id != RT_VERSION)
                continue;
            if (!(to & 0x80000000u) != (level == 2))
                goto out;
            next = (to & 0x7FFFFFFFu) | 0x80000000u; /* the flag marks "found" */
            break;
        }
        if (!next)
            goto out;
        off = next & 0x7FFFFFFFu;
    }
    if (off + 16 > rsrc_size)
        goto out;
    data_rva = rd32(f + rsrc_off + off);
    data_size = rd32(f + rsrc_off + off + 4);
    {
        size_t doff, avail;
        RVA_TO_OFF(data_rva, doff, avail);
        if (!avail || data_size < 6 || data_size > avail || !IN(doff, data_size))
            goto out;
        /* a 32-bit VS_VERSIONINFO: wLength, wValueLength, wType, L"VS_VERSION_INFO" */
        if (rd16(f + doff) < 6 || rd16(f + doff) > data_size || data_size < 6 + 32
            || memcmp(f + doff + 6, "V\0S\0_\0V\0E\0R\0S\0I\0O\0N\0_\0I\0N\0F\0O\0\0\0", 32))
            goto out;
        *len = rd16(f + doff);
        if ((res = malloc(*len)))
            memcpy(res, f + doff, *len);
    }
out:
    free(f);
    return res;
#undef RVA_TO_OFF
#undef IN
}

/* Room GetFileVersionInfoA needs for a block of len bytes: the block, the mark, and the ANSI
   copies of its strings (a UTF-16 unit takes at most 3 UTF-8 bytes, so the room is 3/2 the block). */
static size_t ansi_room_at(size_t len) { return round4(len) + 4; }
static size_t needed_size(size_t len) { return ansi_room_at(len) + round4(len) * 3 / 2 + 4; }

EXPORT DWORD GetFileVersionInfoSizeA(const char *filename, DWORD *handle)
{
    size_t len = 0;
    uint8_t *res = read_version_resource(filename, &len);
    if (handle)
        *handle = 0;
    if (!res)
        return 0;
    free(res);
    return (DWORD)needed_size(len);
}

EXPORT BOOL GetFileVersionInfoA(const char *filename, DWORD handle, DWORD dwLen, void *data)
{
    size_t len = 0;
    uint8_t *res;
    (void)handle;
    if (!data || !dwLen || !(res = read_version_resource(filename, &len)))
        return 0;
    if (dwLen < len) {  /* too short for the block: refused (VerQueryValueA trusts wLength) */
        free(res);
        return 0;
    }
    memcpy(data, res, len);
    if (dwLen >= needed_size(len))
        memcpy((uint8_t *)data + round4(len), A_MARK, 4);
    free(res);
    return 1;
}

/* One node of the block: wLength, wValueLength, wType, key, value, children (4-byte aligned). */
typedef struct { size_t at, end, value, value_bytes, children; uint32_t value_len, type; } VNODE;

static int read_node(const uint8_t *b, size_t total, size_t at, VNODE *v)
{
    size_t k = at + 6;
    if (at + 6 > total || rd16(b + at) < 6 || rd16(b + at) > total - at)
        return 0;
    v->at = at;
    v->end = at + rd16(b + at);
    v->value_len = rd16(b + at + 2);
    v->type = rd16(b + at + 4);
    while (k + 2 <= v->end && rd16(b + k))
        k += 2;
    v->value = round4(k + 2);
    v->value_bytes = v->type ? v->value_len * 2 : v->value_len;
    v->children = round4(v->value + v->value_bytes);
    if (v->value > v->end)
        v->value = v->end;
    if (v->value_bytes > v->end - v->value)
        v->value_bytes = v->end - v->value;
    return 1;
}

/* Does the node's key equal name[0..n) (ASCII, case-insensitive)? */
static int key_is(const uint8_t *b, const VNODE *v, const char *name, size_t n)
{
    size_t i, k = v->at + 6;
    for (i = 0; i < n; i++, k += 2) {
        uint32_t c = k + 2 <= v->end ? rd16(b + k) : 0, d = (unsigned char)name[i];
        if (c >= 'a' && c <= 'z') c -= 32;
        if (d >= 'a' && d <= 'z') d -= 32;
        if (!c || c != d)
            return 0;
    }
    return k + 2 <= v->end && rd16(b + k) == 0;
}

EXPORT BOOL VerQueryValueA(const void *block, const char *subBlock, void **buffer, UINT *len)
{
    const uint8_t *b = block;
    size_t total;
    VNODE v;
    if (!b || !subBlock || !buffer)
        return 0;
    total = rd16(b);
    if (!read_node(b, total, 0, &v))
        return 0;
    while (*subBlock) {
        size_t n, at;
        int found = 0;
        while (*subBlock == '\\')
            subBlock++;
        if (!*subBlock)
            break;
        for (n = 0; subBlock[n] && subBlock[n] != '\\'; n++) ;
        for (at = v.children; at < v.end; at = round4(at + rd16(b + at))) {
            VNODE c;
            if (!read_node(b, v.end, at, &c))
                break;
            if (key_is(b, &c, subBlock, n)) {
                v = c;
                found = 1;
                break;
            }
        }
        if (!found) {
            if (len)
                *len = 0;
            return 0;
        }
        subBlock += n;
    }
    if (v.type == 1) {  /* text: its ANSI (UTF-8) copy, kept in the room after the block */
        char *s;
        size_t room;
        if (memcmp(b + round4(total), A_MARK, 4))
            return 0;
        room = ansi_room_at(total) + v.value * 3 / 2;
        s = w32stub_utf16_to_utf8((const WCHAR *)(b + v.value), v.value_bytes / 2);
        if (!s)
            return 0;
        strcpy((char *)b + room, s);
        free(s);
        *buffer = (void *)(b + room);
        if (len)
            *len = (UINT)strlen(*buffer) + 1;
    } else {
        *buffer = (void *)(b + v.value);
        if (len)
            *len = (UINT)v.value_bytes;
    }
    return 1;
}

/* ---- ole32 ------------------------------------------------------------------------------- */

#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)
#define CLASS_E_NOAGGREGATION ((HRESULT)0x80040110)
#define E_POINTER ((HRESULT)0x80004003)

EXPORT HRESULT CoCreateInstance(const GUID *clsid, void *outer, DWORD context, const GUID *iid, void **ppv)
{
    (void)context;
    if (!ppv || !clsid || !iid)
        return E_POINTER;
    *ppv = NULL;
    if (!w32stub_is_commserver_clsid(clsid))
        return REGDB_E_CLASSNOTREG;
    if (outer)
        return CLASS_E_NOAGGREGATION;
    return w32stub_commserver_create(iid, ppv);
}
