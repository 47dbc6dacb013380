/*
 * Stand-in for the Windows rich-edit engine's windowless text services (msftedit.dll:
 * CreateTextServices and the ITextServices object it makes). The object keeps the text (UTF-16)
 * and the selection, takes typed characters, Backspace, Delete and the arrow keys, answers the
 * text, length and selection messages, and tells its ITextHost of each change as the engine does
 * (invalidate, view change, EN_SELCHANGE, EN_CHANGE). It formats and draws nothing: the format
 * setters are accepted and ignored. Beside itself it hands out the TOM document (ITextDocument)
 * with the selection and text ranges, for reading and setting the selection and reading a range's
 * text. The vtable follows Rich/ITextServicesVtbl.cs (after IUnknown's
 * three) and the host's slots follow Rich/ITextHost.cs. On x86-64 and arm64 the thiscall and
 * stdcall of those declarations are the plain C convention.
 */
#include "win32stub.h"

#define RS_OK 0
#define RS_FALSE 1
#define RE_NOTIMPL ((int32_t)0x80004001)
#define RE_NOINTERFACE ((int32_t)0x80004002)
#define RE_POINTER ((int32_t)0x80004003)
#define RE_OUTOFMEMORY ((int32_t)0x8007000E)

/* messages */
#define WM_SETTEXT 0x000C
#define WM_GETTEXTLENGTH 0x000E
#define WM_KEYDOWN 0x0100
#define WM_CHAR 0x0102
#define EM_GETSEL 0x00B0
#define EM_SETSEL 0x00B1
#define EM_GETMODIFY 0x00B8
#define EM_SETMODIFY 0x00B9
#define EM_REPLACESEL 0x00C2
#define EM_LIMITTEXT 0x00C5
#define EM_EMPTYUNDOBUFFER 0x00CD
#define EM_EXGETSEL 0x0434
#define EM_EXLIMITTEXT 0x0435
#define EM_EXSETSEL 0x0437
#define EM_GETEVENTMASK 0x043B
#define EM_SETBKGNDCOLOR 0x0443
#define EM_SETCHARFORMAT 0x0444
#define EM_SETEVENTMASK 0x0445
#define EM_SETPARAFORMAT 0x0447
#define EM_SETOPTIONS 0x044D
#define EM_AUTOURLDETECT 0x045B
#define EM_GETTEXTLENGTHEX 0x045F
#define EM_SETTEXTEX 0x0461
#define EM_SETLANGOPTIONS 0x0478
#define EM_SETTYPOGRAPHYOPTIONS 0x04CA
#define EM_SETZOOM 0x04E1

#define VK_END 0x23
#define VK_HOME 0x24
#define VK_LEFT 0x25
#define VK_UP 0x26
#define VK_RIGHT 0x27
#define VK_DOWN 0x28
#define VK_DELETE 0x2E

#define ENM_CHANGE 0x00000001
#define ENM_SELCHANGE 0x00080000
#define EN_CHANGE 0x0300
#define EN_SELCHANGE 0x0702
#define TXTBIT_MULTILINE 0x2
#define TXTBIT_READONLY 0x4
#define GTL_USECRLF 1
#define GTL_NUMBYTES 16
#define ST_SELECTION 2
#define CP_UNICODE 1200

/* the host's ITextHost slots (Rich/ITextHost.cs order, after IUnknown's three) */
enum {
    HOST_ADDREF = 1, HOST_RELEASE = 2, HOST_INVALIDATERECT = 3 + 6, HOST_VIEWCHANGE = 3 + 7,
    HOST_GETCLIENTRECT = 3 + 21, HOST_GETPROPERTYBITS = 3 + 34, HOST_NOTIFY = 3 + 35
};

typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } rguid;
typedef struct { int32_t left, top, right, bottom; } rrect;
typedef struct { int32_t cpMin, cpMax; } rcharrange;
typedef struct { void *hwndFrom; uintptr_t idFrom; uint32_t code; } rnmhdr;
typedef struct { rnmhdr nmhdr; rcharrange chrg; uint16_t seltyp; } rselchange;
typedef struct { uint32_t dwChangeType; void *pvCookieData; } rchangenotify;
typedef struct { uint32_t flags, codepage; } rgettextlengthex;
typedef struct { uint32_t flags, codepage; } rsettextex;

static const rguid IID_IUnknown = {0x00000000, 0x0000, 0x0000, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const rguid IID_ITextServices = {0x8D33F740, 0xCF58, 0x11CE, {0xA8, 0x9D, 0x00, 0xAA, 0x00, 0x6C, 0xAD, 0xC5}};
static const rguid IID_ITextDocument = {0x8CC497C0, 0xA1DF, 0x11CE, {0x80, 0x98, 0x00, 0xAA, 0x00, 0x47, 0xBE, 0x5D}};
static const rguid IID_ITextSelection = {0x8CC497C1, 0xA1DF, 0x11CE, {0x80, 0x98, 0x00, 0xAA, 0x00, 0x47, 0xBE, 0x5D}};
static const rguid IID_ITextRange = {0x8CC497C2, 0xA1DF, 0x11CE, {0x80, 0x98, 0x00, 0xAA, 0x00, 0x47, 0xBE, 0x5D}};

struct TextServices;

/* A TOM text range (ITextRange, and ITextSelection for the selection, which has no slots of its
 * own): a range keeps its own character positions, the selection is the services' selection. */
typedef struct TomRange {
    void *const *vtbl;
    int32_t refs;           /* a range's own; the selection counts on its services object */
    struct TextServices *ts;
    int32_t start, end;
    int isSel;
} TomRange;

/* The TOM document (ITextDocument) the services object hands out beside itself. */
typedef struct TomDocument {
    void *const *vtbl;
    struct TextServices *ts;
} TomDocument;

typedef struct TextServices {
    void *const *vtbl;
    int32_t refs;
    void **host;            /* ITextHost*: its first field points at the host's vtable */
    uint16_t *text;         /* not terminated */
    int32_t len, cap;
    int32_t selMin, selMax;
    uint32_t eventMask;
    int modified;
    TomDocument doc;
    TomRange sel;
} TextServices;

#define HOST_FN(ts, slot) (((void **)*(ts)->host)[slot])

static uint32_t host_bits(TextServices *ts, uint32_t mask)
{
    uint32_t bits = 0;
    ((int32_t (*)(void *, uint32_t, uint32_t *))HOST_FN(ts, HOST_GETPROPERTYBITS))(ts->host, mask, &bits);
    return bits & mask;
}

static void host_notify(TextServices *ts, int32_t code, void *pv)
{
    ((int32_t (*)(void *, int32_t, void *))HOST_FN(ts, HOST_NOTIFY))(ts->host, code, pv);
}

/* Tells the host what changed: the text area to repaint, then the notifications it asked for. */
static void changed(TextServices *ts, int textChanged, int32_t oldMin, int32_t oldMax)
{
    if (textChanged) {
        rrect rc = {0, 0, 0, 0};
        ts->modified = 1;
        ((int32_t (*)(void *, rrect *))HOST_FN(ts, HOST_GETCLIENTRECT))(ts->host, &rc);
        ((void (*)(void *, const rrect *, BOOL))HOST_FN(ts, HOST_INVALIDATERECT))(ts->host, &rc, TRUE);
        ((void (*)(void *, BOOL))HOST_FN(ts, HOST_VIEWCHANGE))(ts->host, TRUE);
    }
    if ((ts->eventMask & ENM_SELCHANGE) && (oldMin != ts->selMin || oldMax != ts->selMax)) {
        rselchange sc;
        memset(&sc, 0, sizeof(sc));
        sc.nmhdr.code = EN_SELCHANGE;
        sc.chrg.cpMin = ts->selMin;
        sc.chrg.cpMax = ts->selMax;
        sc.seltyp = ts->selMin == ts->selMax ? 0 : 1; /* SEL_EMPTY, SEL_TEXT */
        host_notify(ts, EN_SELCHANGE, &sc);
    }
    if (textChanged && (ts->eventMask & ENM_CHANGE)) {
        rchangenotify cn = {0, NULL};
        host_notify(ts, EN_CHANGE, &cn);
    }
}

static int32_t clamp(TextServices *ts, int32_t cp)
{
    return cp < 0 ? 0 : cp > ts->len ? ts->len : cp;
}

/* EM_SETSEL's rules: (0, -1) selects all, a start of -1 collapses the selection, a negative end is
 * the end of the text; either order. */
static void set_sel(TextServices *ts, int32_t start, int32_t end)
{
    if (start == -1) {
        ts->selMin = ts->selMax;
        return;
    }
    if (end < 0)
        end = ts->len;
    start = clamp(ts, start);
    end = clamp(ts, end);
    ts->selMin = start < end ? start : end;
    ts->selMax = start < end ? end : start;
}

/* Replaces [from, to) with n characters; the engine keeps paragraph ends as a lone CR, so CR LF
 * and LF come in as CR. The caret ends after the inserted text. */
static int replace(TextServices *ts, int32_t from, int32_t to, const uint16_t *s, int32_t n)
{
    int32_t m = 0;
    if (ts->len - (to - from) + n > ts->cap) {
        int32_t cap = (ts->len - (to - from) + n) * 2 + 16;
        uint16_t *t = realloc(ts->text, (size_t)cap * sizeof(uint16_t));
        if (t == NULL)
            return 0;
        ts->text = t;
        ts->cap = cap;
    }
    memmove(ts->text + from + n, ts->text + to, (size_t)(ts->len - to) * sizeof(uint16_t));
    for (int32_t i = 0; i < n; i++) {
        if (s[i] == '\n' && i > 0 && s[i - 1] == '\r')
            continue;
        ts->text[from + m++] = s[i] == '\n' ? '\r' : s[i];
    }
    if (m < n)
        memmove(ts->text + from + m, ts->text + from + n, (size_t)(ts->len - to) * sizeof(uint16_t));
    ts->len += m - (to - from);
    ts->selMin = ts->selMax = from + m;
    return 1;
}

static int32_t wcslen16(const uint16_t *s)
{
    int32_t n = 0;
    while (s[n])
        n++;
    return n;
}

/* UTF-8 (the ANSI code page here) to UTF-16; the result is malloc'ed, *n gets its length. */
static uint16_t *from_utf8(const unsigned char *s, int32_t *n)
{
    size_t len = strlen((const char *)s);
    uint16_t *w = malloc((len + 1) * sizeof(uint16_t));
    int32_t k = 0;
    if (w == NULL)
        return NULL;
    for (size_t i = 0; i < len;) {
        uint32_t c = s[i++];
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- > 0 && i < len)
            c = (c << 6) | (s[i++] & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            w[k++] = (uint16_t)(0xD800 | (c >> 10));
            c = 0xDC00 | (c & 0x3FF);
        }
        w[k++] = (uint16_t)c;
    }
    *n = k;
    return w;
}

static int32_t utf8_bytes(const uint16_t *s, int32_t n)
{
    int32_t b = 0;
    for (int32_t i = 0; i < n; i++) {
        if (s[i] >= 0xD800 && s[i] < 0xDC00 && i + 1 < n) {
            b += 4;
            i++;
        } else
            b += s[i] < 0x80 ? 1 : s[i] < 0x800 ? 2 : 3;
    }
    return b;
}

static void set_text(TextServices *ts, const uint16_t *s, int32_t n)
{
    int32_t oldMin = ts->selMin, oldMax = ts->selMax;
    if (replace(ts, 0, ts->len, s, n)) {
        ts->selMin = ts->selMax = 0;
        changed(ts, 1, oldMin, oldMax);
    }
}

static void replace_sel(TextServices *ts, const uint16_t *s, int32_t n)
{
    int32_t oldMin = ts->selMin, oldMax = ts->selMax;
    if (replace(ts, ts->selMin, ts->selMax, s, n))
        changed(ts, 1, oldMin, oldMax);
}

/* Start of the line that holds cp, and its end (the CR or the end of the text). */
static int32_t line_start(TextServices *ts, int32_t cp)
{
    while (cp > 0 && ts->text[cp - 1] != '\r')
        cp--;
    return cp;
}

static int32_t line_end(TextServices *ts, int32_t cp)
{
    while (cp < ts->len && ts->text[cp] != '\r')
        cp++;
    return cp;
}

static void key_down(TextServices *ts, uint32_t vk)
{
    int32_t oldMin = ts->selMin, oldMax = ts->selMax, caret = ts->selMax, start, col;
    switch (vk) {
    case VK_DELETE:
        if (host_bits(ts, TXTBIT_READONLY))
            return;
        if (ts->selMin == ts->selMax && ts->selMax < ts->len)
            ts->selMax++;
        if (ts->selMin != ts->selMax)
            replace_sel(ts, NULL, 0);
        return;
    case VK_LEFT:
        caret = ts->selMin != ts->selMax ? ts->selMin : caret - 1;
        break;
    case VK_RIGHT:
        caret = ts->selMin != ts->selMax ? ts->selMax : caret + 1;
        break;
    case VK_HOME:
        caret = line_start(ts, caret);
        break;
    case VK_END:
        caret = line_end(ts, caret);
        break;
    case VK_UP:
    case VK_DOWN:
        start = line_start(ts, caret);
        col = caret - start;
        if (vk == VK_UP && start > 0)
            start = line_start(ts, start - 1);
        else if (vk == VK_DOWN && line_end(ts, caret) < ts->len)
            start = line_end(ts, caret) + 1;
        else
            break;
        caret = start + col < line_end(ts, start) ? start + col : line_end(ts, start);
        break;
    default:
        return;
    }
    ts->selMin = ts->selMax = clamp(ts, caret);
    changed(ts, 0, oldMin, oldMax);
}

static void key_char(TextServices *ts, uint16_t ch)
{
    uint32_t bits = host_bits(ts, TXTBIT_MULTILINE | TXTBIT_READONLY);
    if (bits & TXTBIT_READONLY)
        return;
    if (ch == '\b') {
        if (ts->selMin == ts->selMax && ts->selMin > 0)
            ts->selMin--;
        if (ts->selMin != ts->selMax)
            replace_sel(ts, NULL, 0);
        return;
    }
    if ((ch < 0x20 && ch != '\t' && !(ch == '\r' && (bits & TXTBIT_MULTILINE))) || ch == 0x7F)
        return;
    replace_sel(ts, &ch, 1);
}

/* IUnknown */
static int32_t ts_QueryInterface(TextServices *ts, const rguid *riid, void **ppv)
{
    if (ppv == NULL)
        return RE_POINTER;
    if (memcmp(riid, &IID_ITextDocument, sizeof(rguid)) == 0) {
        ts->refs++;
        *ppv = &ts->doc;
        return RS_OK;
    }
    if (memcmp(riid, &IID_IUnknown, sizeof(rguid)) != 0 && memcmp(riid, &IID_ITextServices, sizeof(rguid)) != 0) {
        *ppv = NULL;
        return RE_NOINTERFACE;
    }
    ts->refs++;
    *ppv = ts;
    return RS_OK;
}

static uint32_t ts_AddRef(TextServices *ts)
{
    return (uint32_t)++ts->refs;
}

static uint32_t ts_Release(TextServices *ts)
{
    int32_t refs = --ts->refs;
    if (refs == 0) {
        ((uint32_t (*)(void *))HOST_FN(ts, HOST_RELEASE))(ts->host);
        free(ts->text);
        free(ts);
    }
    return (uint32_t)refs;
}

/* ITextServices */
static int32_t ts_TxSendMessage(TextServices *ts, uint32_t msg, uintptr_t wparam, intptr_t lparam, intptr_t *plresult)
{
    intptr_t r = 0;
    int32_t n, oldMin = ts->selMin, oldMax = ts->selMax;
    uint16_t *w;
    switch (msg) {
    case WM_CHAR:
        key_char(ts, (uint16_t)wparam);
        break;
    case WM_KEYDOWN:
        key_down(ts, (uint32_t)wparam);
        break;
    case WM_SETTEXT:
        set_text(ts, (const uint16_t *)lparam, lparam ? wcslen16((const uint16_t *)lparam) : 0);
        r = 1;
        break;
    case EM_REPLACESEL:
        if (lparam)
            replace_sel(ts, (const uint16_t *)lparam, wcslen16((const uint16_t *)lparam));
        break;
    case EM_SETTEXTEX:
        /* the text comes in the code page named: 1200 is UTF-16, any other is taken as the ANSI
         * code page, which is UTF-8 here */
        w = (uint16_t *)lparam;
        n = 0;
        if (lparam && ((const rsettextex *)wparam)->codepage == CP_UNICODE)
            n = wcslen16(w);
        else if (lparam && (w = from_utf8((const unsigned char *)lparam, &n)) == NULL)
            break;
        if (((const rsettextex *)wparam)->flags & ST_SELECTION)
            replace_sel(ts, w, n);
        else
            set_text(ts, w, n);
        if (w != (uint16_t *)lparam)
            free(w);
        r = 1;
        break;
    case WM_GETTEXTLENGTH:
    case EM_GETTEXTLENGTHEX:
        if (msg == EM_GETTEXTLENGTHEX && (((const rgettextlengthex *)wparam)->flags & GTL_NUMBYTES))
            r = ((const rgettextlengthex *)wparam)->codepage == CP_UNICODE ? 2 * ts->len : utf8_bytes(ts->text, ts->len);
        else
            r = ts->len;
        if (msg == WM_GETTEXTLENGTH || (((const rgettextlengthex *)wparam)->flags & GTL_USECRLF))
            for (int32_t i = 0; i < ts->len; i++)
                r += ts->text[i] == '\r';
        break;
    case EM_GETSEL:
        if (wparam)
            *(uint32_t *)wparam = (uint32_t)ts->selMin;
        if (lparam)
            *(uint32_t *)lparam = (uint32_t)ts->selMax;
        r = ts->selMax > 0xFFFF ? -1 : (intptr_t)((uint32_t)ts->selMin | ((uint32_t)ts->selMax << 16));
        break;
    case EM_SETSEL:
        set_sel(ts, (int32_t)wparam, (int32_t)lparam);
        changed(ts, 0, oldMin, oldMax);
        break;
    case EM_EXGETSEL:
        ((rcharrange *)lparam)->cpMin = ts->selMin;
        ((rcharrange *)lparam)->cpMax = ts->selMax;
        break;
    case EM_EXSETSEL:
        set_sel(ts, ((const rcharrange *)lparam)->cpMin, ((const rcharrange *)lparam)->cpMax);
        changed(ts, 0, oldMin, oldMax);
        r = ts->selMax;
        break;
    case EM_GETMODIFY:
        r = ts->modified ? -1 : 0;
        break;
    case EM_SETMODIFY:
        ts->modified = wparam != 0;
        break;
    case EM_SETEVENTMASK:
        r = (intptr_t)ts->eventMask;
        ts->eventMask = (uint32_t)lparam;
        break;
    case EM_GETEVENTMASK:
        r = (intptr_t)ts->eventMask;
        break;
    case EM_LIMITTEXT:
    case EM_EXLIMITTEXT:
    case EM_EMPTYUNDOBUFFER:
    case EM_SETBKGNDCOLOR:
    case EM_SETCHARFORMAT:
    case EM_SETPARAFORMAT:
    case EM_SETOPTIONS:
    case EM_AUTOURLDETECT:
    case EM_SETLANGOPTIONS:
    case EM_SETTYPOGRAPHYOPTIONS:
    case EM_SETZOOM:
        /* formats, limits and options: accepted, nothing is formatted */
        break;
    default:
        if (plresult)
            *plresult = 0;
        return RS_FALSE;
    }
    if (plresult)
        *plresult = r;
    return RS_OK;
}

static int32_t ts_TxDraw(TextServices *ts, uint32_t aspect, int32_t lindex, void *pvAspect, void *ptd, void *hdcDraw,
                         void *hicTargetDev, const void *bounds, const void *wbounds, void *update,
                         void *pfnContinue, uint32_t dwContinue, int32_t viewId)
{
    (void)ts; (void)aspect; (void)lindex; (void)pvAspect; (void)ptd; (void)hdcDraw; (void)hicTargetDev;
    (void)bounds; (void)wbounds; (void)update; (void)pfnContinue; (void)dwContinue; (void)viewId;
    return RS_OK;
}

static int32_t ts_TxGetScroll(TextServices *ts, int32_t *min, int32_t *max, int32_t *pos, int32_t *page, BOOL *enabled)
{
    (void)ts;
    *min = *max = *pos = *page = 0;
    *enabled = FALSE;
    return RS_OK;
}

static int32_t ts_OnTxSetCursor(TextServices *ts, uint32_t aspect, int32_t lindex, void *pvAspect, void *ptd,
                                void *hdcDraw, void *hicTargetDev, const void *client, int32_t x, int32_t y)
{
    (void)ts; (void)aspect; (void)lindex; (void)pvAspect; (void)ptd; (void)hdcDraw; (void)hicTargetDev;
    (void)client; (void)x; (void)y;
    return RS_OK;
}

static int32_t ts_TxQueryHitPoint(TextServices *ts, uint32_t aspect, int32_t lindex, void *pvAspect, void *ptd,
                                  void *hdcDraw, void *hicTargetDev, const void *client, int32_t x, int32_t y,
                                  uint32_t *hit)
{
    (void)ts; (void)aspect; (void)lindex; (void)pvAspect; (void)ptd; (void)hdcDraw; (void)hicTargetDev;
    (void)client; (void)x; (void)y;
    *hit = 0; /* TXTHITRESULT_NOHIT */
    return RS_OK;
}

static int32_t ts_OnTxInPlaceActivate(TextServices *ts, const void *client)
{
    (void)ts; (void)client;
    return RS_OK;
}

static int32_t ts_Neutral(TextServices *ts)
{
    (void)ts;
    return RS_OK;
}

/* The text as a BSTR the way Mono frees one (mono_free_bstr): malloc'ed, with the byte length
 * in the four bytes before the characters. */
static int32_t ts_TxGetText(TextServices *ts, uint16_t **pbstr)
{
    char *p = malloc(4 + ((size_t)ts->len + 1) * sizeof(uint16_t));
    if (p == NULL)
        return RE_OUTOFMEMORY;
    *(uint32_t *)p = (uint32_t)ts->len * sizeof(uint16_t);
    if (ts->len)
        memcpy(p + 4, ts->text, (size_t)ts->len * sizeof(uint16_t));
    ((uint16_t *)(p + 4))[ts->len] = 0;
    *pbstr = (uint16_t *)(p + 4);
    return RS_OK;
}

static int32_t ts_TxSetText(TextServices *ts, const uint16_t *text)
{
    set_text(ts, text, text ? wcslen16(text) : 0);
    return RS_OK;
}

static int32_t ts_NotImpl(TextServices *ts, int32_t *value)
{
    (void)ts;
    *value = 0;
    return RE_NOTIMPL;
}

static int32_t ts_TxGetNaturalSize(TextServices *ts, uint32_t aspect, void *hdcDraw, void *hicTargetDev, void *ptd,
                                   uint32_t mode, const void *extent, int32_t *width, int32_t *height)
{
    (void)ts; (void)aspect; (void)hdcDraw; (void)hicTargetDev; (void)ptd; (void)mode; (void)extent;
    (void)width; (void)height;
    return RE_NOTIMPL;
}

static int32_t ts_TxGetDropTarget(TextServices *ts, void **target)
{
    (void)ts;
    *target = NULL;
    return RE_NOTIMPL;
}

static int32_t ts_OnTxPropertyBitsChange(TextServices *ts, uint32_t mask, uint32_t bits)
{
    (void)ts; (void)mask; (void)bits;
    return RS_OK;
}

static int32_t ts_TxGetCachedSize(TextServices *ts, uint32_t *width, uint32_t *height)
{
    (void)ts;
    *width = *height = 0;
    return RS_OK;
}

static void *const ts_vtbl[] = {
    (void *)ts_QueryInterface, (void *)ts_AddRef, (void *)ts_Release,
    (void *)ts_TxSendMessage, (void *)ts_TxDraw, (void *)ts_TxGetScroll, (void *)ts_TxGetScroll,
    (void *)ts_OnTxSetCursor, (void *)ts_TxQueryHitPoint, (void *)ts_OnTxInPlaceActivate,
    (void *)ts_Neutral, (void *)ts_Neutral, (void *)ts_Neutral, /* InPlaceDeactivate, UIActivate, UIDeactivate */
    (void *)ts_TxGetText, (void *)ts_TxSetText,
    (void *)ts_NotImpl, (void *)ts_NotImpl, /* GetCurTargetX, GetBaseLinePos */
    (void *)ts_TxGetNaturalSize, (void *)ts_TxGetDropTarget, (void *)ts_OnTxPropertyBitsChange,
    (void *)ts_TxGetCachedSize,
};

/* TOM: the document and its ranges, through which GRichTextBox reads and sets the selection
 * (SelectionStart, SelectionLength, SelectedText) and reads the text of a range. Their vtables
 * follow Rich/ITextDocument.cs and Rich/ITextRange.cs (dual interfaces: after IUnknown's three
 * and IDispatch's four). Only those members do anything; the others answer E_NOTIMPL, and a
 * range scrolls nothing into view since nothing is drawn. */
static int32_t tom_NotImpl(void)
{
    return RE_NOTIMPL;
}

static int32_t range_QueryInterface(TomRange *r, const rguid *riid, void **ppv)
{
    if (ppv == NULL)
        return RE_POINTER;
    if (memcmp(riid, &IID_IUnknown, sizeof(rguid)) != 0 && memcmp(riid, &IID_ITextRange, sizeof(rguid)) != 0 &&
        !(r->isSel && memcmp(riid, &IID_ITextSelection, sizeof(rguid)) == 0)) {
        *ppv = NULL;
        return RE_NOINTERFACE;
    }
    *ppv = r;
    if (r->isSel)
        r->ts->refs++;
    else
        r->refs++;
    return RS_OK;
}

static uint32_t range_AddRef(TomRange *r)
{
    return r->isSel ? ts_AddRef(r->ts) : (uint32_t)++r->refs;
}

static uint32_t range_Release(TomRange *r)
{
    int32_t refs;
    if (r->isSel)
        return ts_Release(r->ts);
    refs = --r->refs;
    if (refs == 0) {
        ts_Release(r->ts);
        free(r);
    }
    return (uint32_t)refs;
}

static int32_t range_start(TomRange *r)
{
    return r->isSel ? r->ts->selMin : clamp(r->ts, r->start);
}

static int32_t range_end(TomRange *r)
{
    return r->isSel ? r->ts->selMax : clamp(r->ts, r->end);
}

static int32_t range_GetText(TomRange *r, uint16_t **pbstr)
{
    int32_t start = range_start(r), n = range_end(r) - start;
    char *p = malloc(4 + ((size_t)n + 1) * sizeof(uint16_t));
    if (p == NULL)
        return RE_OUTOFMEMORY;
    *(uint32_t *)p = (uint32_t)n * sizeof(uint16_t);
    if (n)
        memcpy(p + 4, r->ts->text + start, (size_t)n * sizeof(uint16_t));
    ((uint16_t *)(p + 4))[n] = 0;
    *pbstr = (uint16_t *)(p + 4);
    return RS_OK;
}

static int32_t range_GetStart(TomRange *r, int32_t *cp)
{
    *cp = range_start(r);
    return RS_OK;
}

static int32_t range_GetEnd(TomRange *r, int32_t *cp)
{
    *cp = range_end(r);
    return RS_OK;
}

/* TOM's rule: a start moved past the end takes the end with it, an end moved before the start
 * takes the start with it. Moving the selection tells the host as a selection change does. */
static void range_set(TomRange *r, int32_t start, int32_t end)
{
    if (r->isSel) {
        int32_t oldMin = r->ts->selMin, oldMax = r->ts->selMax;
        r->ts->selMin = clamp(r->ts, start);
        r->ts->selMax = clamp(r->ts, end);
        changed(r->ts, 0, oldMin, oldMax);
    } else {
        r->start = clamp(r->ts, start);
        r->end = clamp(r->ts, end);
    }
}

static int32_t range_SetStart(TomRange *r, int32_t cp)
{
    int32_t end = range_end(r);
    range_set(r, cp, cp > end ? cp : end);
    return RS_OK;
}

static int32_t range_SetEnd(TomRange *r, int32_t cp)
{
    int32_t start = range_start(r);
    range_set(r, cp < start ? cp : start, cp);
    return RS_OK;
}

static int32_t range_ScrollIntoView(TomRange *r, int32_t value)
{
    (void)r; (void)value;
    return RS_OK;
}

#define NI (void *)tom_NotImpl
static void *const range_vtbl[] = {
    (void *)range_QueryInterface, (void *)range_AddRef, (void *)range_Release,
    NI, NI, NI, NI,                                         /* IDispatch */
    (void *)range_GetText, NI, NI, NI, NI, NI, NI,          /* Text, Char, Duplicate, FormattedText */
    (void *)range_GetStart, (void *)range_SetStart, (void *)range_GetEnd, (void *)range_SetEnd,
    NI, NI, NI, NI, NI, NI,                                 /* Font, Para, StoryLength, StoryType */
    NI, NI, NI, NI, NI, NI, NI, NI, NI, NI, NI, NI, NI, NI, NI, NI, NI, NI, NI, NI, /* Collapse .. MoveEndUntil */
    NI, NI, NI, NI, NI, NI, NI, NI, NI, NI, NI, NI,         /* FindText .. SetPoint */
    (void *)range_ScrollIntoView,
};

static int32_t doc_QueryInterface(TomDocument *d, const rguid *riid, void **ppv)
{
    if (ppv == NULL)
        return RE_POINTER;
    if (memcmp(riid, &IID_ITextDocument, sizeof(rguid)) == 0) {
        d->ts->refs++;
        *ppv = d;
        return RS_OK;
    }
    return ts_QueryInterface(d->ts, riid, ppv);
}

static uint32_t doc_AddRef(TomDocument *d)
{
    return ts_AddRef(d->ts);
}

static uint32_t doc_Release(TomDocument *d)
{
    return ts_Release(d->ts);
}

static int32_t doc_GetSelection(TomDocument *d, TomRange **sel)
{
    d->ts->refs++;
    *sel = &d->ts->sel;
    return RS_OK;
}

static int32_t doc_Range(TomDocument *d, int32_t cp1, int32_t cp2, TomRange **range)
{
    TomRange *r = calloc(1, sizeof(TomRange));
    if (r == NULL)
        return RE_OUTOFMEMORY;
    r->vtbl = range_vtbl;
    r->refs = 1;
    r->ts = d->ts;
    r->start = cp1 < cp2 ? cp1 : cp2;
    r->end = cp1 < cp2 ? cp2 : cp1;
    d->ts->refs++;
    *range = r;
    return RS_OK;
}

static void *const doc_vtbl[] = {
    (void *)doc_QueryInterface, (void *)doc_AddRef, (void *)doc_Release,
    NI, NI, NI, NI,                                         /* IDispatch */
    NI, (void *)doc_GetSelection, NI, NI, NI, NI, NI, NI,   /* Name, Selection, StoryCount, StoryRanges, Saved, DefaultTabStop */
    NI, NI, NI, NI, NI, NI, NI, NI, NI,                     /* New .. Redo */
    (void *)doc_Range, NI,
};
#undef NI

EXPORT int32_t CreateTextServices(void *outer, void **host, void **ppUnk)
{
    TextServices *ts;
    (void)outer;
    if (ppUnk == NULL || host == NULL)
        return RE_POINTER;
    *ppUnk = NULL;
    ts = calloc(1, sizeof(TextServices));
    if (ts == NULL)
        return RE_OUTOFMEMORY;
    ts->vtbl = ts_vtbl;
    ts->refs = 1;
    ts->doc.vtbl = doc_vtbl;
    ts->doc.ts = ts;
    ts->sel.vtbl = range_vtbl;
    ts->sel.ts = ts;
    ts->sel.isSel = 1;
    ts->host = host;
    ((uint32_t (*)(void *))HOST_FN(ts, HOST_ADDREF))(host);
    *ppUnk = ts;
    return RS_OK;
}
