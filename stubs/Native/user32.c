/*
 * Stands in for user32.dll: the calls of the client (003) listed in notes/gaps.md §6 and the
 * launcher's (004) SendMessage. Windows Forms under Mono has no Win32 windows to act on, so each
 * call does nothing and answers as Windows does when nothing happens. Mapped by
 * <dllmap dll="i:user32.dll" target="libuser32.so" /> and the same for "i:user32".
 * GetDC and ReleaseDC are declared in ListViewEx/OwnerDrawListView.cs but never called.
 */
#include <stdint.h>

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
   LVM_GETITEMSTATE (OwnerDrawListView.cs): no window handles the message, so the result is 0. */
intptr_t SendMessage(void *window, int message, intptr_t wParam, intptr_t lParam)
{
    return 0;
}
