/*
 * Stand-in for the INI profile functions of the Windows kernel32.dll (GetPrivateProfileString,
 * WritePrivateProfileString, WritePrivateProfileSection, used by IniConfig). They read and write
 * the INI file for real. Strings arrive as UTF-8 (CharSet.Auto under Mono on Linux). The file
 * may be UTF-8/ANSI or UTF-16 LE with a byte order mark (what IniConfig.ConvertToUnicode
 * writes); it is written back in the encoding it had, a new file as UTF-8. Section and key names
 * match without regard to case, as on Windows.
 */
#include "win32stub.h"

enum { ENC_PLAIN, ENC_UTF8_BOM, ENC_UTF16 };

typedef struct {
    char **line; /* the file's lines as UTF-8, without line ends */
    int count;
    int enc;
    const char *eol;
} ini_t;

static char *utf16_to_utf8(const unsigned char *p, size_t bytes)
{
    char *out = malloc(bytes / 2 * 3 + 1), *o = out;
    for (size_t i = 0; i + 1 < bytes; i += 2) {
        uint32_t c = p[i] | p[i + 1] << 8;
        if (c >= 0xD800 && c < 0xDC00 && i + 3 < bytes) {
            uint32_t d = p[i + 2] | p[i + 3] << 8;
            if (d >= 0xDC00 && d < 0xE000) {
                c = 0x10000 + ((c - 0xD800) << 10) + (d - 0xDC00);
                i += 2;
            }
        }
        if (c < 0x80) {
            *o++ = (char)c;
        } else if (c < 0x800) {
            *o++ = (char)(0xC0 | c >> 6);
            *o++ = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            *o++ = (char)(0xE0 | c >> 12);
            *o++ = (char)(0x80 | (c >> 6 & 0x3F));
            *o++ = (char)(0x80 | (c & 0x3F));
        } else {
            *o++ = (char)(0xF0 | c >> 18);
            *o++ = (char)(0x80 | (c >> 12 & 0x3F));
            *o++ = (char)(0x80 | (c >> 6 & 0x3F));
            *o++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *o = 0;
    return out;
}

static void put16(FILE *f, uint32_t unit)
{
    fputc(unit & 0xFF, f);
    fputc(unit >> 8 & 0xFF, f);
}

static void put_utf16(FILE *f, const char *s)
{
    const unsigned char *p = (const unsigned char *)s;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        for (; more && (*p & 0xC0) == 0x80; more--)
            c = c << 6 | (*p++ & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            put16(f, 0xD800 + (c >> 10));
            c = 0xDC00 + (c & 0x3FF);
        }
        put16(f, c);
    }
}

static void ini_add(ini_t *ini, int at, char *text)
{
    ini->line = realloc(ini->line, (ini->count + 1) * sizeof(char *));
    memmove(ini->line + at + 1, ini->line + at, (ini->count - at) * sizeof(char *));
    ini->line[at] = text;
    ini->count++;
}

static void ini_remove(ini_t *ini, int from, int to)
{
    if (to <= from)
        return;
    for (int i = from; i < to; i++)
        free(ini->line[i]);
    memmove(ini->line + from, ini->line + to, (ini->count - to) * sizeof(char *));
    ini->count -= to - from;
}

/* A missing file reads as empty. */
static void ini_load(ini_t *ini, const char *file)
{
    unsigned char *data = NULL;
    size_t size = 0;
    FILE *f = file ? fopen(file, "rb") : NULL;
    memset(ini, 0, sizeof(*ini));
    ini->eol = "\r\n";
    if (f) {
        fseek(f, 0, SEEK_END);
        long n = ftell(f);
        fseek(f, 0, SEEK_SET);
        data = malloc(n > 0 ? n : 1);
        size = n > 0 ? fread(data, 1, n, f) : 0;
        fclose(f);
    }
    char *text;
    if (size >= 2 && data[0] == 0xFF && data[1] == 0xFE) {
        ini->enc = ENC_UTF16;
        text = utf16_to_utf8(data + 2, size - 2);
    } else {
        size_t skip = size >= 3 && memcmp(data, "\xEF\xBB\xBF", 3) == 0 ? 3 : 0;
        ini->enc = skip ? ENC_UTF8_BOM : ENC_PLAIN;
        text = malloc(size - skip + 1);
        if (size)
            memcpy(text, data + skip, size - skip);
        text[size - skip] = 0;
    }
    free(data);
    if (*text && !strstr(text, "\r\n"))
        ini->eol = "\n";
    for (char *p = text; *p;) {
        size_t len = strcspn(p, "\n");
        char *next = p[len] ? p + len + 1 : p + len;
        if (len && p[len - 1] == '\r')
            len--;
        ini_add(ini, ini->count, strndup(p, len));
        p = next;
    }
    free(text);
}

static BOOL ini_save(ini_t *ini, const char *file)
{
    FILE *f = fopen(file, "wb");
    if (!f)
        return FALSE;
    if (ini->enc == ENC_UTF16)
        fputs("\xFF\xFE", f);
    else if (ini->enc == ENC_UTF8_BOM)
        fputs("\xEF\xBB\xBF", f);
    for (int i = 0; i < ini->count; i++) {
        if (ini->enc == ENC_UTF16) {
            put_utf16(f, ini->line[i]);
            put_utf16(f, ini->eol);
        } else {
            fputs(ini->line[i], f);
            fputs(ini->eol, f);
        }
    }
    return fclose(f) == 0;
}

static void ini_free(ini_t *ini)
{
    ini_remove(ini, 0, ini->count);
    free(ini->line);
}

/* The part of s between leading and trailing blanks, as start and length. */
static const char *trimmed(const char *s, size_t len, size_t *outLen)
{
    while (len && (*s == ' ' || *s == '\t'))
        s++, len--;
    while (len && (s[len - 1] == ' ' || s[len - 1] == '\t'))
        len--;
    *outLen = len;
    return s;
}

static int same_name(const char *s, size_t len, const char *name)
{
    size_t n;
    name = trimmed(name, strlen(name), &n);
    return len == n && strncasecmp(s, name, n) == 0;
}

/* Whether the line is a section header; if so, its name. */
static int header(const char *line, const char **name, size_t *len)
{
    const char *s = trimmed(line, strlen(line), len);
    if (*len < 2 || s[0] != '[')
        return 0;
    const char *end = memchr(s, ']', *len);
    if (!end)
        return 0;
    *name = trimmed(s + 1, end - s - 1, len);
    return 1;
}

/* Whether the line is a key=value line; if so, its key. */
static int entry(const char *line, const char **key, size_t *len)
{
    const char *eq = strchr(line, '=');
    size_t n;
    const char *s = trimmed(line, strlen(line), &n);
    if (!eq || *s == ';' || *s == '[')
        return 0;
    *key = trimmed(line, eq - line, len);
    return 1;
}

/* The header line of the section, or -1; *end is the line after its last line. */
static int find_section(ini_t *ini, const char *section, int *end)
{
    const char *name;
    size_t len;
    for (int i = 0; i < ini->count; i++) {
        if (header(ini->line[i], &name, &len) && same_name(name, len, section)) {
            *end = i + 1;
            while (*end < ini->count && !header(ini->line[*end], &name, &len))
                (*end)++;
            return i;
        }
    }
    *end = ini->count;
    return -1;
}

static int find_key(ini_t *ini, int from, int to, const char *key)
{
    const char *name;
    size_t len;
    for (int i = from; i < to; i++)
        if (entry(ini->line[i], &name, &len) && same_name(name, len, key))
            return i;
    return -1;
}

/* Copies up to size - 1 bytes and ends them with NUL; returns the bytes copied. */
static DWORD copy_out(char *buf, DWORD size, const char *s, size_t len)
{
    if (size == 0)
        return 0;
    if (len > size - 1)
        len = size - 1;
    memcpy(buf, s, len);
    buf[len] = 0;
    return (DWORD)len;
}

/* A value (or the default when the key is missing), or with a NULL key the section's key names,
 * each ended by NUL, the list ended by one more NUL. */
EXPORT DWORD GetPrivateProfileString(const char *section, const char *key, const char *def,
                                     char *buf, DWORD size, const char *file)
{
    ini_t ini;
    int end, s;
    DWORD n = 0;
    const char *name;
    size_t len;
    if (buf == NULL || size < 2) {
        if (buf && size)
            buf[0] = 0;
        return 0;
    }
    ini_load(&ini, file);
    s = section ? find_section(&ini, section, &end) : -1;
    if (key == NULL) {
        for (int i = s + 1; s >= 0 && i < end; i++) {
            if (!entry(ini.line[i], &name, &len))
                continue;
            if (n + len + 1 > size - 1) {
                n += copy_out(buf + n, size - 1 - n, name, len);
                break;
            }
            memcpy(buf + n, name, len);
            n += len;
            buf[n++] = 0;
        }
        buf[n] = 0;
    } else {
        int k = s >= 0 ? find_key(&ini, s + 1, end, key) : -1;
        if (k >= 0) {
            const char *v = strchr(ini.line[k], '=') + 1;
            v = trimmed(v, strlen(v), &len);
            if (len >= 2 && (v[0] == '"' || v[0] == '\'') && v[len - 1] == v[0])
                v++, len -= 2;
            n = copy_out(buf, size, v, len);
        } else if (def) {
            n = copy_out(buf, size, def, strlen(def));
        } else {
            buf[0] = 0;
        }
    }
    ini_free(&ini);
    return n;
}

static char *key_line(const char *key, const char *value)
{
    char *line = malloc(strlen(key) + strlen(value) + 2);
    sprintf(line, "%s=%s", key, value);
    return line;
}

/* Sets a value; a NULL value deletes the key, a NULL key the whole section. */
EXPORT BOOL WritePrivateProfileString(const char *section, const char *key, const char *value,
                                      const char *file)
{
    ini_t ini;
    int end, s, k;
    BOOL res;
    if (section == NULL || file == NULL)
        return FALSE;
    ini_load(&ini, file);
    s = find_section(&ini, section, &end);
    if (key == NULL) {
        if (s >= 0)
            ini_remove(&ini, s, end);
    } else if (value == NULL) {
        k = s >= 0 ? find_key(&ini, s + 1, end, key) : -1;
        if (k >= 0)
            ini_remove(&ini, k, k + 1);
    } else {
        if (s < 0) {
            char *head = malloc(strlen(section) + 3);
            sprintf(head, "[%s]", section);
            ini_add(&ini, ini.count, head);
            s = ini.count - 1;
            end = ini.count;
        }
        k = find_key(&ini, s + 1, end, key);
        if (k >= 0) {
            free(ini.line[k]);
            ini.line[k] = key_line(key, value);
        } else {
            while (end > s + 1 && ini.line[end - 1][0] == 0)
                end--;
            ini_add(&ini, end, key_line(key, value));
        }
    }
    res = ini_save(&ini, file);
    ini_free(&ini);
    return res;
}

static size_t wlen(const WCHAR *s)
{
    size_t n = 0;
    while (s[n])
        n++;
    return n;
}

/* Replaces the section's lines by the "key=value" strings of lines (each ended by NUL, the list
 * by one more NUL); the section is made when missing. Declared with CharSet.Unicode, so these
 * strings come as UTF-16 and the NULs inside a .NET string reach here. */
EXPORT BOOL WritePrivateProfileSection(const WCHAR *wsection, const WCHAR *wlines, const WCHAR *wfile)
{
    ini_t ini;
    int end, s;
    BOOL res;
    size_t n = 0;
    if (wsection == NULL || wlines == NULL || wfile == NULL)
        return FALSE;
    while (wlines[n])
        n += wlen(wlines + n) + 1;
    char *section = utf16_to_utf8((const unsigned char *)wsection, wlen(wsection) * 2);
    char *lines = utf16_to_utf8((const unsigned char *)wlines, n * 2);
    char *file = utf16_to_utf8((const unsigned char *)wfile, wlen(wfile) * 2);
    ini_load(&ini, file);
    s = find_section(&ini, section, &end);
    if (s < 0) {
        char *head = malloc(strlen(section) + 3);
        sprintf(head, "[%s]", section);
        ini_add(&ini, ini.count, head);
        s = ini.count - 1;
    } else {
        ini_remove(&ini, s + 1, end);
    }
    for (const char *p = lines; p < lines + n && *p; p += strlen(p) + 1)
        ini_add(&ini, ++s, strdup(p));
    res = ini_save(&ini, file);
    ini_free(&ini);
    free(section);
    free(lines);
    free(file);
    return res;
}
