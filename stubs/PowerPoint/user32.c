/* Stand-in for Windows' user32 (built into libuser32.so), not the real library: Mono has none.
   A stand-in PowerPoint window's handle is the id of the POWERPNT process that owns it. */
#include <stdint.h>

intptr_t GetWindowThreadProcessId(intptr_t hwnd, int *id)
{
    *id = (int)hwnd;
    /* The thread id: a process's main thread has the process's id. */
    return hwnd;
}
