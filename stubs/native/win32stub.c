/* Stand-in for the Windows system DLLs that Mono lacks (kernel32 debug output): the entry points the
   program calls through DllImport. Built by build.sh, mapped by stubs/dllmap.config. */
#include <stdio.h>
#include <stdint.h>

int OutputDebugStringA(const char *text)
{
    fprintf(stderr, "%s\n", text ? text : "");
    return 0;
}

int OutputDebugString(const char *text)
{
    return OutputDebugStringA(text);
}

int OutputDebugStringW(const uint16_t *text)
{
    for (; text && *text; text++)
        fputc(*text < 0x80 ? (int)*text : '?', stderr);
    fputc('\n', stderr);
    return 0;
}

/* kernel32 SetThreadExecutionState: keeps the requested execution state and returns the previous one
   (there is no sleep timer to hold off here). */
uint32_t SetThreadExecutionState(uint32_t flags)
{
    static uint32_t state = 0x80000000u;
    uint32_t previous = state;
    state = flags;
    return previous;
}
