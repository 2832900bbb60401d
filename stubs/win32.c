/* Stand-in for the Win32 user32/kernel32 functions the program declares, for running it on Linux under Mono; never part of the Windows build. */
/*
 * build.sh compiles this file to libuser32.so and makes libkernel32.so a symlink to it, so
 * both DLL names load one copy with one shared state. Every exported call appends one line
 * to the file named by $WIN32_STUB_LOG. Foreign top-level windows come from
 * $WIN32_STUB_WINDOWS ("handle|class|title|exepath|pid|visible|exstyle|alpha|l,t,r,b;...").
 * "W" strings are UTF-16LE (uint16_t), not wchar_t, which is 4 bytes on Linux.
 */
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef intptr_t (*HOOKPROC)(int code, intptr_t wParam, intptr_t lParam);
typedef int (*ENUMPROC)(void *h, intptr_t l);
typedef struct { int32_t x, y; } POINT;
typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y; uint32_t mouseData, flags, time; uintptr_t dwExtraInfo; } MSLLHOOKSTRUCT;
typedef struct { size_t size, pad; } GHDR; /* header in front of a GlobalAlloc block */
typedef struct {
    intptr_t h;
    unsigned pid;
    char cls[128], title[256], path[512];
    int visible, exstyle, alpha, iconic, maximized, closed;
    RECT rc;
} WIN;

#define MAXWIN 32
#define MAXCLIP 32
#define MAXHOTKEY 64
#define HOOK_HANDLE ((void *)(intptr_t)0x4B1D)
#define PROC_BASE 0x100000 /* OpenProcess handle = PROC_BASE + pid */
#define HD(h) ((long long)(intptr_t)(h))
#define LOCK() pthread_mutex_lock(&mu)
#define UNLOCK() pthread_mutex_unlock(&mu)
#define LOGGED(...) do { LOCK(); wlog(__VA_ARGS__); UNLOCK(); } while (0)

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static WIN wins[MAXWIN];
static int nwins, nclip, nhotkeys;
static intptr_t fg;
static HOOKPROC hook;
static POINT cursor;
static unsigned char keys[256];
static struct { unsigned fmt; void *h; } clip[MAXCLIP];
static struct { intptr_t h; int id; unsigned mods, vk; } hotkeys[MAXHOTKEY];

/* ---- UTF-8 / UTF-16 ---- */

/* Decodes one code point at *s and advances past it; malformed input gives U+FFFD. */
static uint32_t u8next(const unsigned char **s) {
    const unsigned char *p = *s;
    uint32_t c = *p++;
    if (c >= 0x80) {
        int n = c < 0xC0 ? -1 : c < 0xE0 ? 1 : c < 0xF0 ? 2 : c < 0xF8 ? 3 : -1;
        c = n < 0 ? 0xFFFD : c & (0x3Fu >> n);
        for (; n > 0; n--) {
            if ((*p & 0xC0) != 0x80) { c = 0xFFFD; break; }
            c = (c << 6) | (*p++ & 0x3F);
        }
        if (c > 0x10FFFF || (c >= 0xD800 && c < 0xE000)) c = 0xFFFD;
    }
    *s = p;
    return c;
}

/* Writes at most max-1 UTF-16 units plus a NUL (never splitting a pair); returns units written. */
static int u8to16(const char *s, uint16_t *out, int max) {
    const unsigned char *p = (const unsigned char *)s;
    int n = 0;
    if (!out || max <= 0) return 0;
    while (*p) {
        uint32_t c = u8next(&p);
        if (n + (c >= 0x10000 ? 2 : 1) > max - 1) break;
        if (c >= 0x10000) {
            out[n++] = (uint16_t)(0xD800 | ((c - 0x10000) >> 10));
            out[n++] = (uint16_t)(0xDC00 | (c & 0x3FF));
        } else
            out[n++] = (uint16_t)c;
    }
    out[n] = 0;
    return n;
}

/* Converts a NUL-terminated UTF-16 string (at most maxunits read) to a malloc'd UTF-8 one. */
static char *u16to8(const uint16_t *s, size_t maxunits) {
    static const unsigned char lead[] = {0, 0xC0, 0xE0, 0xF0};
    size_t n = 0, i;
    char *r, *o;
    if (!s) return strdup("(null)");
    while (n < maxunits && s[n]) n++;
    if (!(o = r = malloc(n * 3 + 1))) return NULL;
    for (i = 0; i < n; i++) {
        uint32_t c = s[i];
        int k;
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        else if (c >= 0xD800 && c < 0xE000)
            c = 0xFFFD;
        k = c < 0x80 ? 0 : c < 0x800 ? 1 : c < 0x10000 ? 2 : 3; /* continuation bytes */
        *o++ = (char)(lead[k] | (c >> (6 * k)));
        while (k--) *o++ = (char)(0x80 | ((c >> (6 * k)) & 0x3F));
    }
    *o = 0;
    return r;
}

/* ---- log ---- */

/* Appends one line to $WIN32_STUB_LOG; CR/LF inside arguments are written as \r / \n. */
static void wlog(const char *fmt, ...) {
    const char *path = getenv("WIN32_STUB_LOG");
    char *line, *out, *o, *p;
    va_list ap;
    FILE *f;
    int n;
    if (!path || !*path) return;
    va_start(ap, fmt);
    n = vsnprintf(NULL, 0, fmt, ap);
    va_end(ap);
    if (n < 0 || !(line = malloc((size_t)n + 1))) return;
    va_start(ap, fmt);
    vsnprintf(line, (size_t)n + 1, fmt, ap);
    va_end(ap);
    if ((o = out = malloc((size_t)n * 2 + 2))) {
        for (p = line; *p; p++) {
            if (*p == '\n' || *p == '\r') { *o++ = '\\'; *o++ = *p == '\n' ? 'n' : 'r'; }
            else *o++ = *p;
        }
        *o++ = '\n';
        if ((f = fopen(path, "a"))) {
            setvbuf(f, NULL, _IONBF, 0); /* the whole line goes out in one write */
            fwrite(out, 1, (size_t)(o - out), f);
            fclose(f);
        }
        free(out);
    }
    free(line);
}

/* ---- window table ---- */

/* Cuts the next sep-separated field off *s ("" once the input is used up). */
static char *field(char **s, char sep) {
    char *r = *s, *e;
    if (!r) return "";
    if ((e = strchr(r, sep))) *e = 0;
    *s = e ? e + 1 : NULL;
    return r;
}

__attribute__((constructor)) static void load_windows(void) {
    const char *env = getenv("WIN32_STUB_WINDOWS");
    char *buf, *next, *rec;
    int i;
    if (!env || !*env)
        env = "65552|Notepad|无标题 - 记事本|/usr/bin/notepad.exe|4242|1|0|255|0,0,1280,1024";
    if (!(buf = strdup(env))) return;
    for (next = buf; next && nwins < MAXWIN;) {
        WIN *w = &wins[nwins];
        memset(w, 0, sizeof *w);
        rec = field(&next, ';');
        w->h = (intptr_t)strtoll(field(&rec, '|'), NULL, 10);
        snprintf(w->cls, sizeof w->cls, "%s", field(&rec, '|'));
        snprintf(w->title, sizeof w->title, "%s", field(&rec, '|'));
        snprintf(w->path, sizeof w->path, "%s", field(&rec, '|'));
        w->pid = (unsigned)strtoul(field(&rec, '|'), NULL, 10);
        w->visible = atoi(field(&rec, '|')) != 0;
        w->exstyle = (int)strtoll(field(&rec, '|'), NULL, 10);
        w->alpha = atoi(field(&rec, '|'));
        sscanf(field(&rec, '|'), "%d,%d,%d,%d", &w->rc.left, &w->rc.top, &w->rc.right, &w->rc.bottom);
        if (w->h) nwins++;
    }
    free(buf);
    for (i = 0; i < nwins && !fg; i++)
        if (wins[i].visible) fg = wins[i].h;
}

/* The table entry for h, or NULL (the program's own forms and anything else unknown). */
static WIN *find(void *h) {
    int i;
    for (i = 0; h && i < nwins; i++)
        if (wins[i].h == (intptr_t)h) return &wins[i];
    return NULL;
}

/* ---- kernel32 ---- */

void *GlobalAlloc(unsigned flags, size_t bytes) {
    GHDR *g = calloc(1, sizeof(GHDR) + bytes + 2); /* two spare zero bytes end any string */
    (void)flags;
    if (g) g->size = bytes;
    return g;
}
void *GlobalLock(void *h) { return h ? (char *)h + sizeof(GHDR) : NULL; }
int GlobalUnlock(void *h) { (void)h; return 1; }
int CloseHandle(void *h) { LOGGED("CloseHandle %lld", HD(h)); return 1; }

void *OpenProcess(unsigned access, int inherit, unsigned pid) {
    void *r = NULL; int i;
    LOCK();
    for (i = 0; pid && !r && i < nwins; i++)
        if (wins[i].pid == pid) r = (void *)(intptr_t)(PROC_BASE + (intptr_t)pid);
    wlog("OpenProcess %u %d %u", access, inherit, pid); UNLOCK();
    return r;
}

int QueryFullProcessImageNameW(void *hproc, unsigned flags, uint16_t *buf, unsigned *size) {
    intptr_t pid = (intptr_t)hproc - PROC_BASE;
    int i, ok = 0;
    LOCK(); wlog("QueryFullProcessImageNameW %lld %u %u", HD(hproc), flags, size ? *size : 0);
    for (i = 0; pid > 0 && size && !ok && i < nwins; i++)
        if (wins[i].pid == (unsigned)pid) {
            *size = (unsigned)u8to16(wins[i].path, buf, (int)*size);
            ok = 1;
        }
    UNLOCK();
    return ok;
}

/* ---- user32: clipboard ---- */

int OpenClipboard(void *hwnd) { LOGGED("OpenClipboard %lld", HD(hwnd)); return 1; }
int CloseClipboard(void) { LOGGED("CloseClipboard"); return 1; }

int EmptyClipboard(void) {
    LOCK();
    while (nclip > 0) free(clip[--nclip].h);
    wlog("EmptyClipboard"); UNLOCK();
    return 1;
}

void *GetClipboardData(unsigned format) {
    void *r = NULL; int i;
    LOCK();
    for (i = 0; i < nclip; i++)
        if (clip[i].fmt == format) r = clip[i].h;
    wlog("GetClipboardData %u", format); UNLOCK();
    return r;
}

void *SetClipboardData(unsigned format, void *hmem) {
    int i;
    LOCK();
    for (i = 0; i < nclip && clip[i].fmt != format; i++) {}
    if (i < nclip && clip[i].h != hmem) free(clip[i].h);
    if (i == nclip && nclip < MAXCLIP) nclip++;
    if (i < nclip) { clip[i].fmt = format; clip[i].h = hmem; }
    if (format == 13) { /* CF_UNICODETEXT: log the text, read no further than the block */
        char *text = u16to8(GlobalLock(hmem), hmem ? ((GHDR *)hmem)->size / 2 : 0);
        wlog("SetClipboardData 13 %s", text ? text : "");
        free(text);
    } else
        wlog("SetClipboardData %u", format);
    UNLOCK();
    return hmem;
}

/* ---- user32: hot keys, messages, hook ---- */

int RegisterHotKey(void *hwnd, int id, unsigned mods, unsigned vk) {
    int i;
    LOCK();
    for (i = 0; i < nhotkeys && !(hotkeys[i].h == (intptr_t)hwnd && hotkeys[i].id == id); i++) {}
    if (i == nhotkeys && nhotkeys < MAXHOTKEY) nhotkeys++;
    if (i < nhotkeys) {
        hotkeys[i].h = (intptr_t)hwnd; hotkeys[i].id = id;
        hotkeys[i].mods = mods; hotkeys[i].vk = vk;
    }
    wlog("RegisterHotKey %lld %d %u %u", HD(hwnd), id, mods, vk); UNLOCK();
    return 1;
}

int UnregisterHotKey(void *hwnd, int id) {
    int i, found = 0;
    LOCK();
    for (i = 0; i < nhotkeys && !found; i++)
        if (hotkeys[i].h == (intptr_t)hwnd && hotkeys[i].id == id) {
            hotkeys[i] = hotkeys[--nhotkeys];
            found = 1;
        }
    wlog("UnregisterHotKey %lld %d", HD(hwnd), id); UNLOCK();
    return found;
}

int PostThreadMessageW(int threadId, unsigned msg, intptr_t w, intptr_t l) {
    LOGGED("PostThreadMessageW %d %u %lld %lld", threadId, msg, (long long)w, (long long)l);
    return 1;
}

void *SetWindowsHookExW(int idHook, HOOKPROC proc, void *hmod, unsigned threadId) {
    LOCK(); hook = proc;
    wlog("SetWindowsHookExW %d %lld %lld %u", idHook, HD(proc), HD(hmod), threadId); UNLOCK();
    return proc ? HOOK_HANDLE : NULL;
}

int UnhookWindowsHookEx(void *h) {
    LOCK(); hook = NULL;
    wlog("UnhookWindowsHookEx %lld", HD(h)); UNLOCK();
    return 1;
}

intptr_t CallNextHookEx(void *h, int code, intptr_t w, intptr_t l) {
    LOGGED("CallNextHookEx %lld %d %lld %lld", HD(h), code, (long long)w, (long long)l);
    return 0;
}

/* Not Win32: plays one mouse event through the installed hook, on the calling thread. */
intptr_t StubMouse(int msg, int x, int y) {
    MSLLHOOKSTRUCT m;
    struct timespec ts;
    HOOKPROC proc;
    LOCK();
    cursor.x = x; cursor.y = y;
    proc = hook;
    wlog("StubMouse %d %d %d", msg, x, y); UNLOCK();
    if (!proc) return 0;
    memset(&m, 0, sizeof m);
    m.x = x; m.y = y;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    m.time = (uint32_t)(ts.tv_sec * 1000 + ts.tv_nsec / 1000000);
    return proc(0, msg, (intptr_t)&m); /* without the lock: the procedure calls back in */
}

/* ---- user32: input ---- */

unsigned SendInput(unsigned n, void *inputs, int cbSize) {
    char *line = malloc(32 + (size_t)n * 40), *o = line;
    unsigned i;
    if (!line) return 0;
    o += sprintf(o, "SendInput %u", n);
    LOCK();
    for (i = 0; inputs && cbSize >= 24 && i < n; i++) {
        const unsigned char *r = (const unsigned char *)inputs + (size_t)i * (size_t)cbSize;
        uint32_t type, flags;
        uint16_t vk, scan;
        memcpy(&type, r, 4);
        if (type == 1) { /* KEYBDINPUT at offset 8 */
            memcpy(&vk, r + 8, 2);
            memcpy(&scan, r + 10, 2);
            memcpy(&flags, r + 12, 4);
            o += sprintf(o, " k:%u:%u:%u", vk, scan, flags);
            if (vk) keys[vk & 255] = !(flags & 2);
        } else if (type == 0) { /* MOUSEINPUT at offset 8 */
            memcpy(&flags, r + 20, 4);
            o += sprintf(o, " m:%u", flags);
        } else
            o += sprintf(o, " ?:%u", type);
    }
    wlog("%s", line); UNLOCK();
    free(line);
    return n;
}

void keybd_event(unsigned char vk, unsigned char scan, unsigned flags, uintptr_t extra) {
    LOCK(); keys[vk] = !(flags & 2);
    wlog("keybd_event %u %u %u", vk, scan, flags); UNLOCK();
    (void)extra;
}

void mouse_event(int flags, int dx, int dy, int data, uintptr_t extra) {
    LOGGED("mouse_event %d %d %d %d", flags, dx, dy, data);
    (void)extra;
}

short GetAsyncKeyState(int vk) {
    short r;
    LOCK(); r = keys[vk & 255] ? (short)-32768 : 0;
    wlog("GetAsyncKeyState %d", vk); UNLOCK();
    return r;
}

int SetCursorPos(int x, int y) {
    LOCK(); cursor.x = x; cursor.y = y;
    wlog("SetCursorPos %d %d", x, y); UNLOCK();
    return 1;
}

/* ---- user32: windows ---- */

void *GetForegroundWindow(void) {
    void *r;
    LOCK(); r = (void *)fg;
    wlog("GetForegroundWindow"); UNLOCK();
    return r;
}

int SetForegroundWindow(void *h) {
    LOCK(); fg = (intptr_t)h;
    wlog("SetForegroundWindow %lld", HD(h)); UNLOCK();
    return 1;
}

void *WindowFromPoint(POINT p) {
    void *r = NULL; int i;
    LOCK();
    for (i = 0; i < nwins && !r; i++) {
        WIN *w = &wins[i];
        if (w->visible && !w->closed && p.x >= w->rc.left && p.x < w->rc.right &&
            p.y >= w->rc.top && p.y < w->rc.bottom)
            r = (void *)w->h;
    }
    wlog("WindowFromPoint %d %d", p.x, p.y); UNLOCK();
    return r;
}

/* Shared body of GetClassNameW / GetWindowTextW. */
static int copy_name(const char *fn, void *h, uint16_t *buf, int max, int title) {
    WIN *w; int n;
    LOCK(); w = find(h);
    n = u8to16(w ? (title ? w->title : w->cls) : "", buf, max);
    wlog("%s %lld %d", fn, HD(h), max); UNLOCK();
    return n;
}
int GetClassNameW(void *h, uint16_t *buf, int max) { return copy_name("GetClassNameW", h, buf, max, 0); }
int GetWindowTextW(void *h, uint16_t *buf, int max) { return copy_name("GetWindowTextW", h, buf, max, 1); }

unsigned GetWindowThreadProcessId(void *h, unsigned *pid) {
    WIN *w;
    LOCK(); w = find(h);
    if (pid) *pid = w ? w->pid : 0;
    wlog("GetWindowThreadProcessId %lld", HD(h)); UNLOCK();
    return w ? w->pid + 1 : 0;
}

int IsIconic(void *h) {
    WIN *w; int r;
    LOCK(); r = (w = find(h)) ? w->iconic : 0;
    wlog("IsIconic %lld", HD(h)); UNLOCK();
    return r;
}

int IsWindowVisible(void *h) {
    WIN *w; int r;
    LOCK(); r = (w = find(h)) ? w->visible && !w->closed : 1;
    wlog("IsWindowVisible %lld", HD(h)); UNLOCK();
    return r;
}

int ShowWindow(void *h, int cmd) {
    WIN *w;
    int was = 1;
    LOCK();
    if ((w = find(h))) {
        was = w->visible;
        switch (cmd) {
        case 0: w->visible = 0; break;                                       /* SW_HIDE */
        case 4: case 5: case 8: w->visible = 1; break;                       /* SW_SHOW... */
        case 2: case 6: case 7: w->iconic = w->visible = 1; break;           /* minimize */
        case 3: w->maximized = w->visible = 1; w->iconic = 0; break;         /* SW_SHOWMAXIMIZED */
        case 1: case 9: w->iconic = w->maximized = 0; w->visible = 1; break; /* SW_RESTORE */
        }
    }
    wlog("ShowWindow %lld %d", HD(h), cmd); UNLOCK();
    return was;
}

intptr_t SendMessageW(void *h, int msg, int w, int l) {
    WIN *win;
    LOCK();
    if ((win = find(h)) && msg == 0x0112 && (w & 0xFFF0) == 0xF060) /* WM_SYSCOMMAND SC_CLOSE */
        win->closed = 1;
    wlog("SendMessageW %lld %d %d %d", HD(h), msg, w, l); UNLOCK();
    return 0;
}

int SetWindowPos(void *h, void *after, int x, int y, int cx, int cy, unsigned flags) {
    WIN *w;
    LOCK();
    if ((w = find(h))) {
        if (!(flags & 4) && (intptr_t)after == -1) w->exstyle |= 0x8;  /* HWND_TOPMOST */
        if (!(flags & 4) && (intptr_t)after == -2) w->exstyle &= ~0x8; /* HWND_NOTOPMOST */
        if (!(flags & 2)) {
            w->rc.right += x - w->rc.left;
            w->rc.bottom += y - w->rc.top;
            w->rc.left = x;
            w->rc.top = y;
        }
        if (!(flags & 1)) {
            w->rc.right = w->rc.left + cx;
            w->rc.bottom = w->rc.top + cy;
        }
    }
    wlog("SetWindowPos %lld %lld %d %d %d %d %u", HD(h), HD(after), x, y, cx, cy, flags); UNLOCK();
    return 1;
}

int GetWindowLongW(void *h, int index) {
    WIN *w; int r;
    LOCK(); r = (w = find(h)) && index == -20 ? w->exstyle : 0;
    wlog("GetWindowLongW %lld %d", HD(h), index); UNLOCK();
    return r;
}

int SetWindowLongW(void *h, int index, int value) {
    WIN *w; int old = 0;
    LOCK();
    if ((w = find(h)) && index == -20) {
        old = w->exstyle;
        w->exstyle = value;
    }
    wlog("SetWindowLongW %lld %d %d", HD(h), index, value); UNLOCK();
    return old;
}

int SetLayeredWindowAttributes(void *h, unsigned key, unsigned char alpha, unsigned flags) {
    WIN *w;
    LOCK();
    if ((w = find(h))) w->alpha = alpha;
    wlog("SetLayeredWindowAttributes %lld %u %u %u", HD(h), key, alpha, flags); UNLOCK();
    return 1;
}

int EnumWindows(ENUMPROC proc, intptr_t l) {
    intptr_t hs[MAXWIN];
    int i, n = 0;
    LOCK();
    for (i = 0; i < nwins; i++)
        if (!wins[i].closed) hs[n++] = wins[i].h;
    wlog("EnumWindows %lld %lld", HD(proc), (long long)l); UNLOCK();
    for (i = 0; proc && i < n && proc((void *)hs[i], l); i++) {} /* without the lock */
    return 1;
}

void *FindWindowW(const uint16_t *cls, const uint16_t *title) {
    char *c = cls ? u16to8(cls, (size_t)-1) : NULL, *t = title ? u16to8(title, (size_t)-1) : NULL;
    void *r = NULL; int i;
    LOCK();
    for (i = 0; i < nwins && !r; i++) {
        WIN *w = &wins[i];
        if (!w->closed && (!c || !strcmp(c, w->cls)) && (!t || !strcmp(t, w->title))) r = (void *)w->h;
    }
    wlog("FindWindowW %s %s", c ? c : "(null)", t ? t : "(null)"); UNLOCK();
    free(c); free(t);
    return r;
}

int GetWindowRect(void *h, RECT *rect) {
    WIN *w;
    LOCK(); w = find(h);
    if (rect && w) *rect = w->rc;
    else if (rect) memset(rect, 0, sizeof *rect);
    wlog("GetWindowRect %lld", HD(h)); UNLOCK();
    return 1;
}
