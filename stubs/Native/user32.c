/*
 * Stands in for user32.dll: the calls of the client (003) listed in ../shared/notes/gaps.md §6 and the
 * launcher's (004) SendMessage. Windows Forms under Mono has no Win32 windows to act on, so each
 * call does nothing and answers as Windows does when nothing happens; but the windows of the other
 * stand-ins (the capture windows of avicap32.c, recoreder/VideoCapturer.cs) get their messages. Mapped
 * by <dllmap dll="i:user32.dll" target="libuser32.so" /> and the same for "i:user32".
 * GetDC and ReleaseDC are declared in ListViewEx/OwnerDrawListView.cs but never called.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define WM_DESTROY 0x0002

typedef int (*WindowProc)(void *window, unsigned int message, intptr_t wParam, intptr_t lParam, intptr_t *result);

/* The window procedure of the capture windows: StandInWindowProc of libavicap32.so beside this
   library (found once; null if it is not there). */
static WindowProc CaptureWindowProc(void)
{
    static WindowProc proc;
    static int looked;
    Dl_info self;
    char path[4096];
    char *slash;
    void *library;

    if (looked)
        return proc;
    looked = 1;
    if (!dladdr((void *)CaptureWindowProc, &self) || !self.dli_fname)
        return NULL;
    snprintf(path, sizeof path, "%s", self.dli_fname);
    slash = strrchr(path, '/');
    snprintf(slash ? slash + 1 : path, sizeof path - (size_t)(slash ? slash + 1 - path : 0), "libavicap32.so");
    library = dlopen(path, RTLD_LAZY);
    if (library)
        proc = (WindowProc)dlsym(library, "StandInWindowProc");
    return proc;
}

/* ChatRoom/ChatRoomForm.cs: the window was not active before. */
int FlashWindow(void *window, int invert)
{
    return 0;
}

/* UI/WebContainerForm.cs, UI/WebContainerControl.cs: the key is up. */
short GetAsyncKeyState(int key)
{
    return 0;
}

/* WM_SETREDRAW (MainForm.cs, BusinessManagerWeb.cs, 004 SelectUpdateServerForm.cs) and
   LVM_GETITEMSTATE (OwnerDrawListView.cs): no window handles the message, so the result is 0.
   The WM_CAP_* messages of recoreder/VideoCapturer.cs go to its capture window. */
intptr_t SendMessage(void *window, int message, intptr_t wParam, intptr_t lParam)
{
    intptr_t result = 0;
    WindowProc proc = message >= 0x0400 ? CaptureWindowProc() : NULL;
    if (proc)
        proc(window, (unsigned int)message, wParam, lParam, &result);
    return result;
}

/* recoreder/VideoCapturer.cs: its capture window is destroyed. */
int DestroyWindow(void *window)
{
    intptr_t result = 0;
    WindowProc proc = CaptureWindowProc();
    return proc && proc(window, WM_DESTROY, 0, 0, &result);
}
