/* Stand-in for the Windows calls the add-in's forms make through DllImport, built as
 * libuser32.dll.so and libGdi32.dll.so beside the assemblies (Mono probes lib<name>.so).
 * There is no window system menu here: GetSystemMenu hands back the window, EnableMenuItem
 * changes nothing. CreateRoundRectRgn builds a libgdiplus region, the handle that
 * Region.FromHrgn takes (and copies) under Mono; DeleteObject frees it. */
#include <stdint.h>
#include <stddef.h>

typedef void GpPath;
typedef void GpRegion;
extern int GdipCreatePath(int fillMode, GpPath **path);
extern int GdipAddPathArcI(GpPath *path, int x, int y, int width, int height, float startAngle, float sweepAngle);
extern int GdipClosePathFigure(GpPath *path);
extern int GdipCreateRegionPath(GpPath *path, GpRegion **region);
extern int GdipDeletePath(GpPath *path);
extern int GdipDeleteRegion(GpRegion *region);

void *GetSystemMenu(void *hWnd, int bRevert) { return hWnd; }

int EnableMenuItem(void *hMenu, unsigned int uIDEnableItem, unsigned int uEnable) { return 0; }

void *CreateRoundRectRgn(int left, int top, int right, int bottom, int widthEllipse, int heightEllipse)
{
    GpPath *path = NULL;
    GpRegion *region = NULL;
    int w = widthEllipse, h = heightEllipse;
    if (GdipCreatePath(0, &path) != 0) return NULL;
    GdipAddPathArcI(path, left, top, w, h, 180, 90);
    GdipAddPathArcI(path, right - w, top, w, h, 270, 90);
    GdipAddPathArcI(path, right - w, bottom - h, w, h, 0, 90);
    GdipAddPathArcI(path, left, bottom - h, w, h, 90, 90);
    GdipClosePathFigure(path);
    GdipCreateRegionPath(path, &region);
    GdipDeletePath(path);
    return region;
}

int DeleteObject(void *object) { return GdipDeleteRegion(object) == 0; }
