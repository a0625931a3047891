/* Stand-in for the Windows shell's SHGetFileInfo (shell32.dll), which Mono lacks: every file gets
   a blank 16x16 GDI+ bitmap as its icon, which Icon.FromHandle takes on Mono. */
#include <stdint.h>

extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);

#define PixelFormat32bppARGB 0x26200A

typedef struct {
    void *hIcon;
    intptr_t iIcon;
    uint32_t dwAttributes;
} SHFILEINFO_HEAD;

void *SHGetFileInfo(const void *path, uint32_t attributes, SHFILEINFO_HEAD *info, uint32_t size, uint32_t flags)
{
    void *bitmap = 0;
    if (GdipCreateBitmapFromScan0(16, 16, 0, PixelFormat32bppARGB, 0, &bitmap) != 0)
        return 0;
    info->hIcon = bitmap;
    return (void *)1;
}
