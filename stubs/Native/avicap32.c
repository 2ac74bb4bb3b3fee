/*
 * Stands in for avicap32.dll (Video for Windows capture) and its capture driver, as the client's
 * recoreder/VideoCapturer.cs uses them: one capture driver, a camera that gives a plain frame (each
 * pixel the same grey) in the video format set on the window. capCreateCaptureWindowA makes a capture
 * window: there are no Win32 windows here, so the handle is a record of this library. The WM_CAP_*
 * messages that the client sends to it with user32's SendMessage, and DestroyWindow, reach
 * StandInWindowProc through the user32 stand-in (user32.c). The preview shows nothing.
 * Mapped by <dllmap dll="avicap32.dll" target="libavicap32.so" />.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define WM_DESTROY 0x0002
#define WM_USER 0x0400
#define WM_CAP_DRIVER_CONNECT (WM_USER + 10)
#define WM_CAP_DRIVER_DISCONNECT (WM_USER + 11)
#define WM_CAP_FILE_SAVEDIBA (WM_USER + 25)
#define WM_CAP_SET_VIDEOFORMAT (WM_USER + 45)
#define WM_CAP_SET_PREVIEW (WM_USER + 50)
#define WM_CAP_SET_PREVIEWRATE (WM_USER + 52)
#define WM_CAP_SET_SCALE (WM_USER + 53)
#define WM_CAP_GRAB_FRAME_NOSTOP (WM_USER + 61)

/* The grey of the plain frame. */
#define FRAME_GREY 0xC0

static const char DriverName[] = "Stand-in Video Capture Driver";
static const char DriverVersion[] = "Version: 1.0";

#pragma pack(push, 1)
typedef struct
{
    uint32_t biSize;
    int32_t biWidth;
    int32_t biHeight;
    uint16_t biPlanes;
    uint16_t biBitCount;
    uint32_t biCompression;
    uint32_t biSizeImage;
    int32_t biXPelsPerMeter;
    int32_t biYPelsPerMeter;
    uint32_t biClrUsed;
    uint32_t biClrImportant;
} BITMAPINFOHEADER;

typedef struct
{
    uint16_t bfType;
    uint32_t bfSize;
    uint16_t bfReserved1;
    uint16_t bfReserved2;
    uint32_t bfOffBits;
} BITMAPFILEHEADER;
#pragma pack(pop)

typedef struct CaptureWindow
{
    struct CaptureWindow *next;
    int connected;
    int grabbed;
    BITMAPINFOHEADER format;
} CaptureWindow;

static CaptureWindow *windows;

static void SetFormat(CaptureWindow *window, int width, int height, int bits)
{
    memset(&window->format, 0, sizeof window->format);
    window->format.biSize = sizeof window->format;
    window->format.biWidth = width;
    window->format.biHeight = height;
    window->format.biPlanes = 1;
    window->format.biBitCount = bits;
    window->format.biSizeImage = (uint32_t)(((width * bits + 31) / 32) * 4 * height);
}

/* The driver's name and version; only index 0 has a driver. */
int capGetDriverDescriptionA(unsigned short index, char *name, int nameSize, char *version, int versionSize)
{
    if (index != 0)
        return 0;
    if (name && nameSize > 0)
        snprintf(name, (size_t)nameSize, "%s", DriverName);
    if (version && versionSize > 0)
        snprintf(version, (size_t)versionSize, "%s", DriverVersion);
    return 1;
}

/* A capture window, not yet connected to the driver; its format is the driver's default. */
void *capCreateCaptureWindowA(const char *title, unsigned int style, int x, int y, int width, int height, void *parent, int id)
{
    CaptureWindow *window = calloc(1, sizeof *window);
    if (!window)
        return NULL;
    SetFormat(window, 640, 480, 24);
    window->next = windows;
    windows = window;
    return window;
}

/* Writes the grabbed frame as a bottom-up BMP file in the window's format (24 or 32 bits). */
static int SaveFrame(CaptureWindow *window, const char *path)
{
    int width = window->format.biWidth, height = window->format.biHeight < 0 ? -window->format.biHeight : window->format.biHeight;
    int bits = window->format.biBitCount == 32 ? 32 : 24;
    int stride = ((width * bits + 31) / 32) * 4;
    BITMAPFILEHEADER file;
    BITMAPINFOHEADER info;
    unsigned char *row;
    FILE *out;
    int y;

    if (!path || width <= 0 || height <= 0 || !(row = malloc((size_t)stride)))
        return 0;
    memset(row, FRAME_GREY, (size_t)stride);
    SetFormat(window, width, height, bits);
    info = window->format;
    file.bfType = 0x4D42;
    file.bfOffBits = sizeof file + sizeof info;
    file.bfSize = file.bfOffBits + (uint32_t)(stride * height);
    file.bfReserved1 = file.bfReserved2 = 0;
    out = fopen(path, "wb");
    if (!out)
    {
        free(row);
        return 0;
    }
    fwrite(&file, sizeof file, 1, out);
    fwrite(&info, sizeof info, 1, out);
    for (y = 0; y < height; y++)
        fwrite(row, (size_t)stride, 1, out);
    free(row);
    return fclose(out) == 0;
}

/*
 * The window procedure of the capture windows, called by the user32 stand-in for every
 * SendMessage and DestroyWindow: returns 1 with the message's result if the handle is a capture
 * window, else 0 (the handle is never read unless it is one of this library's records).
 */
int StandInWindowProc(void *handle, unsigned int message, intptr_t wParam, intptr_t lParam, intptr_t *result)
{
    CaptureWindow **link, *window;

    for (link = &windows; *link && *link != handle; link = &(*link)->next)
        ;
    if (!(window = *link))
        return 0;
    *result = 0;
    switch (message)
    {
    case WM_DESTROY:
        *link = window->next;
        free(window);
        break;
    case WM_CAP_DRIVER_CONNECT:
        window->connected = wParam == 0;
        *result = window->connected;
        break;
    case WM_CAP_DRIVER_DISCONNECT:
        *result = window->connected;
        window->connected = window->grabbed = 0;
        break;
    case WM_CAP_SET_VIDEOFORMAT:
    {
        const BITMAPINFOHEADER *format = (const BITMAPINFOHEADER *)lParam;
        if (window->connected && format && (size_t)wParam >= sizeof *format && format->biWidth > 0 && format->biHeight != 0
            && (format->biBitCount == 24 || format->biBitCount == 32) && format->biCompression == 0)
        {
            SetFormat(window, format->biWidth, format->biHeight, format->biBitCount);
            *result = 1;
        }
        break;
    }
    case WM_CAP_SET_PREVIEW:
    case WM_CAP_SET_PREVIEWRATE:
    case WM_CAP_SET_SCALE:
        *result = window->connected;
        break;
    case WM_CAP_GRAB_FRAME_NOSTOP:
        window->grabbed = window->connected;
        *result = window->grabbed;
        break;
    case WM_CAP_FILE_SAVEDIBA:
        *result = window->grabbed && SaveFrame(window, (const char *)lParam);
        break;
    }
    return 1;
}
