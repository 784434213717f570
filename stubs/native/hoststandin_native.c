/* Host stand-in (not the real host): the few Windows DLL functions the plug-in imports from shlwapi and
 * user32, built as libhoststandin_native.so and reached through Mono's dllmap (src/DataExtractionWizard.dll.config).
 * PathIsRelative and PathGetCharType follow the Windows path rules; the window functions have no window
 * system behind them here and answer as Windows does when nothing changes. */
#include <stdint.h>

/* The character classes of PathGetCharType (the values of the plug-in's DXCommandLine.CharTypeFlags). */
#define GCT_INVALID   0x0
#define GCT_LFNCHAR   0x1
#define GCT_SHORTCHAR 0x2
#define GCT_WILD      0x4
#define GCT_SEPARATOR 0x8

/* A path is absolute when it starts with a slash or backslash (root or UNC) or with a drive letter and colon. */
int PathIsRelative(const char *path)
{
    if (path == 0 || path[0] == 0)
        return 1;
    if (path[0] == '\\' || path[0] == '/')
        return 0;
    if (((path[0] >= 'A' && path[0] <= 'Z') || (path[0] >= 'a' && path[0] <= 'z')) && path[1] == ':')
        return 0;
    return 1;
}

/* The marshaller hands the character over as one ANSI byte. */
unsigned int PathGetCharType(unsigned char ch)
{
    const char *p;
    if (ch < 0x20 || ch == '"' || ch == '<' || ch == '>' || ch == '|')
        return GCT_INVALID;
    if (ch == '*' || ch == '?')
        return GCT_WILD;
    if (ch == '\\' || ch == '/' || ch == ':')
        return GCT_SEPARATOR;
    /* Long names also allow space and + , ; = [ ]; every other printable character is allowed in 8.3 names too. */
    for (p = " +,;=[]"; *p; p++)
        if (ch == (unsigned char)*p)
            return GCT_LFNCHAR;
    return GCT_LFNCHAR | GCT_SHORTCHAR;
}

/* No window system: the window is left as it is and reported as not disabled before (0). */
int EnableWindow(void *hwnd, int enable)
{
    return 0;
}

/* No keyboard state is kept: no key is down or toggled (0). Returned as int: some callers declare short, some int. */
int GetKeyState(int virtualKey)
{
    return 0;
}

/* No window procedure receives the message; nothing is handled (0). */
intptr_t SendMessage(void *hwnd, int msg, intptr_t wParam, void *lParam)
{
    return 0;
}
