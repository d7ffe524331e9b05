/* Stand-in for Windows' ole32 (CoCreateInstance) and for Word's automation objects, so that
 * WordHelper.GetWordDocumentText runs under Mono on Linux, where there is no COM and no Word.
 * Not Word: it reads a .docx's text from word/document.xml through `unzip -p`.
 * Build: gcc -shared -fPIC -o stubs/libole32.so stubs/ole32.c; Mono finds it through LD_LIBRARY_PATH. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { uint16_t vt, r1, r2, r3; void *p; void *p2; } VARIANT;
typedef struct { void **vtbl; long refs; uint32_t iid; WCHAR *text; size_t len; } Obj;

#define S_OK 0L
#define E_NOTIMPL ((long)0x80004001)
#define E_NOINTERFACE ((long)0x80004002)
#define E_FAIL ((long)0x80004005)
#define REGDB_E_CLASSNOTREG ((long)0x80040154)
#define VT_BSTR 8

/* Word's ids all read xxxxxxxx-0000-0000-C000-000000000046; IUnknown is 0, IDispatch 00020400. */
static int word_id(const GUID *g, uint32_t d1)
{
    static const uint8_t tail[8] = { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };
    return g->d1 == d1 && g->d2 == 0 && g->d3 == 0 && memcmp(g->d4, tail, 8) == 0;
}

static long QueryInterface(Obj *o, const GUID *iid, void **out)
{
    if (!word_id(iid, 0) && !word_id(iid, 0x00020400) && !word_id(iid, o->iid)) {
        *out = NULL;
        return E_NOINTERFACE;
    }
    o->refs++;
    *out = o;
    return S_OK;
}

static long AddRef(Obj *o) { return ++o->refs; }

static long Release(Obj *o)
{
    long refs = --o->refs;
    if (refs == 0) {
        free(o->text);
        free(o);
    }
    return refs;
}

static long NotImplemented(void) { return E_NOTIMPL; }
static long Succeed(void) { return S_OK; }

static Obj *New(void **vtbl, uint32_t iid, const WCHAR *text, size_t len)
{
    Obj *o = calloc(1, sizeof(Obj));
    o->vtbl = vtbl;
    o->refs = 1;
    o->iid = iid;
    o->len = len;
    if (text) {
        o->text = malloc(len * sizeof(WCHAR) + 1);
        memcpy(o->text, text, len * sizeof(WCHAR));
    }
    return o;
}

#define UNKNOWN_DISPATCH (void *)QueryInterface, (void *)AddRef, (void *)Release, \
    (void *)NotImplemented, (void *)NotImplemented, (void *)NotImplemented, (void *)NotImplemented

/* Range: Text getter, Text setter. The text is handed on as a BSTR as Mono frees it:
 * a 4-byte length in bytes, then the characters and a zero, in one malloc'd block. */
static long Range_get_Text(Obj *o, WCHAR **out)
{
    uint32_t bytes = (uint32_t)(o->len * sizeof(WCHAR));
    char *block = malloc(4 + bytes + sizeof(WCHAR));
    memcpy(block, &bytes, 4);
    memcpy(block + 4, o->text, bytes);
    memset(block + 4 + bytes, 0, sizeof(WCHAR));
    *out = (WCHAR *)(block + 4);
    return S_OK;
}
static void *range_vtbl[] = { UNKNOWN_DISPATCH, (void *)Range_get_Text, (void *)NotImplemented };

/* _Document: Content getter, Close. */
static long Document_get_Content(Obj *o, Obj **out)
{
    *out = New(range_vtbl, 0x0002095E, o->text, o->len);
    return S_OK;
}
static void *document_vtbl[] = { UNKNOWN_DISPATCH, (void *)Document_get_Content, (void *)Succeed };

static void append(WCHAR **text, size_t *len, size_t *cap, uint32_t c)
{
    if (*len + 2 > *cap) {
        *cap = *cap * 2 + 64;
        *text = realloc(*text, *cap * sizeof(WCHAR));
    }
    if (c >= 0x10000) {
        c -= 0x10000;
        (*text)[(*len)++] = (WCHAR)(0xD800 + (c >> 10));
        c = 0xDC00 + (c & 0x3FF);
    }
    (*text)[(*len)++] = (WCHAR)c;
}

/* The character data of each w:t and m:t in order, a carriage return ending each w:p. */
static void document_text(const char *xml, WCHAR **text, size_t *len)
{
    static const char *entities[][2] = { { "&lt;", "<" }, { "&gt;", ">" }, { "&amp;", "&" },
                                         { "&quot;", "\"" }, { "&apos;", "'" } };
    size_t cap = 0;
    int in_text = 0;
    const char *p = xml;
    *text = NULL;
    *len = 0;
    while (*p) {
        if (*p == '<') {
            const char *end = strchr(p, '>');
            int closing = p[1] == '/', empty = end && end[-1] == '/';
            const char *n = p + 1 + closing;
            size_t name = strcspn(n, " \t\r\n/>");
            if (!end)
                break;
            if (name == 3 && (!strncmp(n, "w:t", 3) || !strncmp(n, "m:t", 3)))
                in_text = !closing && !empty;
            else if (name == 3 && !strncmp(n, "w:p", 3) && (closing || empty))
                append(text, len, &cap, '\r');
            p = end + 1;
        } else if (!in_text) {
            p++;
        } else if (*p == '&') {
            size_t i;
            for (i = 0; i < 5 && strncmp(p, entities[i][0], strlen(entities[i][0])); i++)
                ;
            append(text, len, &cap, i < 5 ? (uint8_t)entities[i][1][0] : '&');
            p += i < 5 ? strlen(entities[i][0]) : 1;
        } else {
            const uint8_t *u = (const uint8_t *)p;
            int extra = u[0] >= 0xF0 ? 3 : u[0] >= 0xE0 ? 2 : u[0] >= 0xC0 ? 1 : 0;
            uint32_t c = extra ? u[0] & (0x3F >> extra) : u[0];
            p++;
            while (extra-- > 0 && *p)
                c = (c << 6) | (*(const uint8_t *)p++ & 0x3F);
            append(text, len, &cap, c);
        }
    }
}

/* Documents: Open, with FileName (a VT_BSTR VARIANT) first and the document last. */
static long Documents_Open(Obj *o, VARIANT *fileName, void *a2, void *a3, void *a4, void *a5,
                           void *a6, void *a7, void *a8, void *a9, void *a10, void *a11, void *a12,
                           void *a13, void *a14, void *a15, void *a16, Obj **out)
{
    const WCHAR *w = fileName->p;
    char *command, *xml = NULL, *q;
    size_t size = 0, used = 0, n, len;
    WCHAR *text;
    FILE *pipe;
    if (fileName->vt != VT_BSTR || !w)
        return E_FAIL;
    /* The path as UTF-8, each ' quoted for the shell, at most 6 bytes a character. */
    command = malloc(64 + 6 * (((const uint32_t *)w)[-1] / 2));
    q = command + sprintf(command, "unzip -p -- '");
    for (; *w; w++) {
        uint32_t c = *w;
        if (c >= 0xD800 && c < 0xDC00 && w[1] >= 0xDC00 && w[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++w - 0xDC00);
        if (c == '\'')
            q += sprintf(q, "'\\''");
        else if (c < 0x80)
            *q++ = (char)c;
        else if (c < 0x800)
            q += sprintf(q, "%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
        else if (c < 0x10000)
            q += sprintf(q, "%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
        else
            q += sprintf(q, "%c%c%c%c", 0xF0 | c >> 18, 0x80 | (c >> 12 & 0x3F),
                         0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
    }
    strcpy(q, "' word/document.xml 2>/dev/null");
    pipe = popen(command, "r");
    free(command);
    if (!pipe)
        return E_FAIL;
    do {
        if (used + 4097 > size)
            xml = realloc(xml, size = size * 2 + 8192);
        n = fread(xml + used, 1, 4096, pipe);
        used += n;
    } while (n > 0);
    xml[used] = 0;
    if (pclose(pipe) != 0 || used == 0) {
        free(xml);
        return E_FAIL;
    }
    document_text(xml, &text, &len);
    free(xml);
    *out = New(document_vtbl, 0x0002096B, text, len);
    free(text);
    return S_OK;
}
static void *documents_vtbl[] = { UNKNOWN_DISPATCH, (void *)Documents_Open };

/* _Application: Documents getter, Quit. */
static long Application_get_Documents(Obj *o, Obj **out)
{
    *out = New(documents_vtbl, 0x0002096C, NULL, 0);
    return S_OK;
}
static void *application_vtbl[] = { UNKNOWN_DISPATCH, (void *)Application_get_Documents, (void *)Succeed };

long CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **out)
{
    Obj *application;
    long hr;
    if (!word_id(clsid, 0x000209FF)) {
        *out = NULL;
        return REGDB_E_CLASSNOTREG;
    }
    application = New(application_vtbl, 0x00020970, NULL, 0);
    hr = QueryInterface(application, iid, out);
    Release(application);
    return hr;
}
