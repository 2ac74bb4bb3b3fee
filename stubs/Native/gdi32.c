/*
 * Stands in for gdi32.dll: the two calls of the client (003) listed in ../shared/notes/gaps.md §6.
 * Mapped by <dllmap dll="i:gdi32.dll" target="libgdi32.so" /> (Mono's own config maps gdi32.dll
 * to libgdiplus, which has neither call).
 */
#include <stddef.h>

typedef struct
{
    int left, top, right, bottom;
} RECT;

/* ListViewEx/OwnerDrawListView.cs, on WM_ERASEBKGND. No clipping of the DC is known here: the
   clip box is the whole coordinate range (2 = SIMPLEREGION), and the Graphics that the caller
   draws with clips to the control. */
int GetClipBox(void *dc, RECT *box)
{
    box->left = box->top = 0;
    box->right = box->bottom = 32767;
    return 2;
}

/* Seal/SealFactory.cs asks for DEFAULT_GUI_FONT (17) and gives it to Font.FromHfont. There are
   no GDI fonts here: NULL, for which Mono's Font.FromHfont gives its default font (libgdiplus
   would take any other value for a font object of its own). */
void *GetStockObject(int index)
{
    return NULL;
}
