/*
 * Stand-in for FindWindow of Windows' user32.dll, so that the launcher runs under Mono on Linux.
 * The build puts it beside the launcher's exe as libuser32.so (not on Windows, which has the real one).
 * There is no Windows desktop here, so no window of any class or title is ever found.
 */
#include <stddef.h>

void *FindWindow(const char *lpClassName, const char *lpWindowName)
{
    (void)lpClassName;
    (void)lpWindowName;
    return NULL;
}
