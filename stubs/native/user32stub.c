/* Stand-in for the user32 window calls (FindWindow, ShowWindow, SetForegroundWindow, SetWindowText) that
   the tray agent makes to bring the main window to the front. Under Mono on X11 no program owns a Win32
   window handle, so no window is found and each call on a handle reports failure, as user32 does for a
   handle that names no window. Built by build.sh, mapped by stubs/dllmap.config. */
#include <stddef.h>

void *FindWindow(const void *className, const void *windowName) { return NULL; }
void *FindWindowA(const void *className, const void *windowName) { return NULL; }
void *FindWindowW(const void *className, const void *windowName) { return NULL; }

int ShowWindow(void *hWnd, unsigned int nCmdShow) { return 0; }
int SetForegroundWindow(void *hWnd) { return 0; }

int SetWindowText(void *hWnd, const void *text) { return 0; }
int SetWindowTextA(void *hWnd, const void *text) { return 0; }
int SetWindowTextW(void *hWnd, const void *text) { return 0; }
