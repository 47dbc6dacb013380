/*
 * Stand-in for WSUtilities.dll, the customization library that CustomizeClient
 * (005 src/CBS/DrFone/CustomizeClient.cs) calls: the entry points it declares, with its
 * signatures. It reads Customization.xml for real:
 *
 *   <Customization>
 *     <Settings> <PID>…</PID> <EnableUpdate>true</EnableUpdate> … </Settings>
 *     <URLs> <HomePage>https://…</HomePage> … </URLs>
 *     <Languages>
 *       <Language Name="ENG" />
 *       <Language Name="DEU"> <URLs> <HomePage>…</HomePage> </URLs> </Language>
 *     </Languages>
 *   </Customization>
 *
 * A value is looked up by its element name, first in the asked language's <Language> element,
 * then in the common <Settings> and <URLs>. Flags are true for "true", "1" or "yes".
 * The names of the languages, settings and URLs can be enumerated.
 * WSOpenURLW opens nothing: it writes the URL to standard error and returns TRUE.
 *
 * The imports are declared with UnmanagedType.LPTStr; Mono on Linux passes those as UTF-8
 * char strings (TCHAR is char here), and the sizes are C# long (64 bits).
 */
#include <ctype.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define EXPORT __attribute__((visibility("default")))
typedef int BOOL;
typedef char TCHAR;
#define FALSE 0
#define TRUE 1

typedef struct Node {
    char *name;
    char *nameAttr;        /* the Name="…" attribute, if any */
    char *text;            /* character data directly inside the element */
    struct Node *child;
    struct Node *next;
} Node;

static Node *g_root;
static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;

/* ---- a small XML reader: elements, attributes, text, comments, declarations ---- */

typedef struct {
    const char *p;
    int error;
} Reader;

static void free_node(Node *n)
{
    while (n) {
        Node *next = n->next;
        free_node(n->child);
        free(n->name);
        free(n->nameAttr);
        free(n->text);
        free(n);
        n = next;
    }
}

static void append(char **buf, size_t *len, const char *s, size_t n)
{
    char *r = realloc(*buf, *len + n + 1);
    if (!r)
        return;
    memcpy(r + *len, s, n);
    *len += n;
    r[*len] = 0;
    *buf = r;
}

static void append_utf8(char **buf, size_t *len, unsigned long c)
{
    char u[4];
    size_t n;
    if (c < 0x80) { u[0] = (char)c; n = 1; }
    else if (c < 0x800) { u[0] = (char)(0xC0 | (c >> 6)); u[1] = (char)(0x80 | (c & 0x3F)); n = 2; }
    else if (c < 0x10000) { u[0] = (char)(0xE0 | (c >> 12)); u[1] = (char)(0x80 | ((c >> 6) & 0x3F)); u[2] = (char)(0x80 | (c & 0x3F)); n = 3; }
    else { u[0] = (char)(0xF0 | (c >> 18)); u[1] = (char)(0x80 | ((c >> 12) & 0x3F)); u[2] = (char)(0x80 | ((c >> 6) & 0x3F)); u[3] = (char)(0x80 | (c & 0x3F)); n = 4; }
    append(buf, len, u, n);
}

/* Appends s[0..n) to *buf with the XML entities decoded. */
static void append_decoded(char **buf, size_t *len, const char *s, size_t n)
{
    static const struct { const char *name; char c; } ents[] = {
        { "amp;", '&' }, { "lt;", '<' }, { "gt;", '>' }, { "quot;", '"' }, { "apos;", '\'' } };
    size_t i = 0;
    while (i < n) {
        if (s[i] != '&') {
            size_t j = i;
            while (j < n && s[j] != '&')
                j++;
            append(buf, len, s + i, j - i);
            i = j;
            continue;
        }
        const char *e = s + i + 1;
        size_t k;
        for (k = 0; k < sizeof(ents) / sizeof(ents[0]); k++) {
            size_t el = strlen(ents[k].name);
            if (i + 1 + el <= n && strncmp(e, ents[k].name, el) == 0) {
                append(buf, len, &ents[k].c, 1);
                i += 1 + el;
                break;
            }
        }
        if (k < sizeof(ents) / sizeof(ents[0]))
            continue;
        if (i + 2 < n && e[0] == '#') {
            char *end;
            unsigned long c = (e[1] == 'x' || e[1] == 'X') ? strtoul(e + 2, &end, 16) : strtoul(e + 1, &end, 10);
            if (*end == ';' && (size_t)(end - s) < n) {
                append_utf8(buf, len, c);
                i = (size_t)(end - s) + 1;
                continue;
            }
        }
        append(buf, len, "&", 1);
        i++;
    }
}

/* Skips whitespace, comments, <?…?> and <!…> between elements. */
static void skip_misc(Reader *r)
{
    for (;;) {
        while (isspace((unsigned char)*r->p))
            r->p++;
        if (strncmp(r->p, "<!--", 4) == 0) {
            const char *e = strstr(r->p + 4, "-->");
            r->p = e ? e + 3 : r->p + strlen(r->p);
        } else if (strncmp(r->p, "<?", 2) == 0) {
            const char *e = strstr(r->p + 2, "?>");
            r->p = e ? e + 2 : r->p + strlen(r->p);
        } else if (strncmp(r->p, "<!", 2) == 0) {
            const char *e = strchr(r->p + 2, '>');
            r->p = e ? e + 1 : r->p + strlen(r->p);
        } else {
            return;
        }
    }
}

static char *read_name(Reader *r)
{
    const char *s = r->p;
    while (*r->p && !isspace((unsigned char)*r->p) && *r->p != '>' && *r->p != '/' && *r->p != '=')
        r->p++;
    return s == r->p ? NULL : strndup(s, (size_t)(r->p - s));
}

/* Reads one element at r->p (which points at '<'). */
static Node *read_element(Reader *r)
{
    Node *n = calloc(1, sizeof(Node));
    Node **tail = &n->child;
    size_t textLen = 0;
    r->p++;
    n->name = read_name(r);
    if (!n->name) { r->error = 1; return n; }
    /* attributes */
    for (;;) {
        while (isspace((unsigned char)*r->p))
            r->p++;
        if (*r->p == '/' && r->p[1] == '>') { r->p += 2; return n; }
        if (*r->p == '>') { r->p++; break; }
        char *attr = read_name(r);
        while (isspace((unsigned char)*r->p))
            r->p++;
        if (!attr || *r->p != '=') { free(attr); r->error = 1; return n; }
        r->p++;
        while (isspace((unsigned char)*r->p))
            r->p++;
        char q = *r->p;
        const char *e = (q == '"' || q == '\'') ? strchr(r->p + 1, q) : NULL;
        if (!e) { free(attr); r->error = 1; return n; }
        if (strcmp(attr, "Name") == 0 && !n->nameAttr) {
            size_t len = 0;
            n->nameAttr = strdup("");
            append_decoded(&n->nameAttr, &len, r->p + 1, (size_t)(e - r->p - 1));
        }
        free(attr);
        r->p = e + 1;
    }
    /* content */
    n->text = strdup("");
    for (;;) {
        if (!*r->p) { r->error = 1; return n; }
        if (strncmp(r->p, "</", 2) == 0) {
            r->p += 2;
            char *end = read_name(r);
            int same = end && strcmp(end, n->name) == 0;
            free(end);
            while (isspace((unsigned char)*r->p))
                r->p++;
            if (!same || *r->p != '>') { r->error = 1; return n; }
            r->p++;
            return n;
        }
        if (strncmp(r->p, "<!--", 4) == 0 || strncmp(r->p, "<?", 2) == 0) {
            skip_misc(r);
            continue;
        }
        if (strncmp(r->p, "<![CDATA[", 9) == 0) {
            const char *e = strstr(r->p + 9, "]]>");
            if (!e) { r->error = 1; return n; }
            append(&n->text, &textLen, r->p + 9, (size_t)(e - r->p - 9));
            r->p = e + 3;
            continue;
        }
        if (*r->p == '<') {
            Node *c = read_element(r);
            *tail = c;
            tail = &c->next;
            if (r->error) return n;
            continue;
        }
        const char *s = r->p;
        while (*r->p && *r->p != '<')
            r->p++;
        append_decoded(&n->text, &textLen, s, (size_t)(r->p - s));
    }
}

static Node *parse(const char *text)
{
    Reader r = { text, 0 };
    if (strncmp(r.p, "\xEF\xBB\xBF", 3) == 0)
        r.p += 3;
    skip_misc(&r);
    if (*r.p != '<')
        return NULL;
    Node *root = read_element(&r);
    if (r.error) {
        free_node(root);
        return NULL;
    }
    return root;
}

/* ---- lookups ---- */

static Node *child(Node *n, const char *name)
{
    for (Node *c = n ? n->child : NULL; c; c = c->next)
        if (strcmp(c->name, name) == 0)
            return c;
    return NULL;
}

static Node *language(const char *lang)
{
    Node *list = child(g_root, "Languages");
    for (Node *c = list ? list->child : NULL; c; c = c->next)
        if (strcmp(c->name, "Language") == 0 && c->nameAttr && lang && strcasecmp(c->nameAttr, lang) == 0)
            return c;
    return NULL;
}

/* The value element for name: the language's Settings/URLs first, then the common ones. */
static Node *find_value(const char *name, const char *lang)
{
    Node *scopes[2] = { language(lang), g_root };
    if (!name)
        return NULL;
    for (int i = 0; i < 2; i++) {
        Node *v = child(child(scopes[i], "Settings"), name);
        if (!v)
            v = child(child(scopes[i], "URLs"), name);
        if (v)
            return v;
    }
    return NULL;
}

/* Copies the trimmed text of v; FALSE when it does not fit in size bytes with its NUL. */
static BOOL copy_trimmed(const Node *v, char *out, int64_t size)
{
    const char *s = v->text;
    size_t n;
    while (isspace((unsigned char)*s))
        s++;
    n = strlen(s);
    while (n > 0 && isspace((unsigned char)s[n - 1]))
        n--;
    if (!out || size <= 0 || (int64_t)n >= size)
        return FALSE;
    memcpy(out, s, n);
    out[n] = 0;
    return TRUE;
}

/* ---- exports ---- */

EXPORT BOOL LoadCustomizeXMLFileW(const TCHAR *fileName)
{
    FILE *f = fileName ? fopen(fileName, "rb") : NULL;
    char *text = NULL;
    size_t len = 0;
    Node *root = NULL;
    if (f) {
        char chunk[4096];
        size_t got;
        text = strdup("");
        while ((got = fread(chunk, 1, sizeof(chunk), f)) > 0)
            append(&text, &len, chunk, got);
        fclose(f);
        root = parse(text);
        if (!root)
            fprintf(stderr, "WSUtilities stand-in: %s is not well-formed XML\n", fileName);
        free(text);
    }
    pthread_mutex_lock(&g_lock);
    free_node(g_root);
    g_root = root;
    pthread_mutex_unlock(&g_lock);
    return root != NULL;
}

EXPORT BOOL ReadCustomizeInfoW(const TCHAR *name, const TCHAR *language, TCHAR *value, int64_t valueSize,
                               const TCHAR *type, int64_t typeSize)
{
    (void)type;
    (void)typeSize;
    pthread_mutex_lock(&g_lock);
    Node *v = find_value(name, language);
    BOOL ok = v ? copy_trimmed(v, value, valueSize) : FALSE;
    pthread_mutex_unlock(&g_lock);
    return ok;
}

EXPORT BOOL ReadCustomizeBoolInfoW(const TCHAR *name, const TCHAR *language)
{
    char buf[16];
    pthread_mutex_lock(&g_lock);
    Node *v = find_value(name, language);
    BOOL ok = v && copy_trimmed(v, buf, sizeof(buf))
        && (strcasecmp(buf, "true") == 0 || strcmp(buf, "1") == 0 || strcasecmp(buf, "yes") == 0);
    pthread_mutex_unlock(&g_lock);
    return ok;
}

typedef struct {
    char **names;
    int count;
    int next;
} Enumerator;

/* enumType: 0 the languages' names, 1 the settings' names, 2 the URLs' names (common ones). */
EXPORT void *CustomizeNameEnumeratorW(int enumType, const TCHAR *valueType, const TCHAR *language)
{
    (void)valueType;
    (void)language;
    Enumerator *e = calloc(1, sizeof(Enumerator));
    pthread_mutex_lock(&g_lock);
    Node *list = enumType == 0 ? child(g_root, "Languages") : child(g_root, enumType == 1 ? "Settings" : "URLs");
    for (Node *c = (enumType >= 0 && enumType <= 2 && list) ? list->child : NULL; c; c = c->next) {
        const char *n = enumType == 0 ? (strcmp(c->name, "Language") == 0 ? c->nameAttr : NULL) : c->name;
        if (!n)
            continue;
        char **names = realloc(e->names, sizeof(char *) * (size_t)(e->count + 1));
        if (!names)
            break;
        e->names = names;
        e->names[e->count++] = strdup(n);
    }
    pthread_mutex_unlock(&g_lock);
    return e;
}

EXPORT BOOL EnumerateCustomizeNameW(void *enumerator, TCHAR *value, int64_t valueSize)
{
    Enumerator *e = enumerator;
    if (!e || e->next >= e->count)
        return FALSE;
    const char *n = e->names[e->next++];
    if (value && valueSize > 0) {
        size_t len = strlen(n);
        if ((int64_t)len >= valueSize)
            len = (size_t)valueSize - 1;
        memcpy(value, n, len);
        value[len] = 0;
    }
    return TRUE;
}

EXPORT void ReleaseCustomizeNameEnumerator(void *enumerator)
{
    Enumerator *e = enumerator;
    if (!e)
        return;
    for (int i = 0; i < e->count; i++)
        free(e->names[i]);
    free(e->names);
    free(e);
}

/* nOpenMode: 0 normal, 1 static. Opens nothing; the URL goes to standard error. */
EXPORT BOOL WSOpenURLW(const TCHAR *strURL, int nOpenMode)
{
    fprintf(stderr, "WSOpenURLW(%d): %s\n", nOpenMode, strURL ? strURL : "");
    fflush(stderr);
    return TRUE;
}
