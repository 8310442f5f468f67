// The libgdiplus calls the PDF worker stand-in shares: bitmaps to read and write pixels of, and
// starting the library.
#pragma once

#include <cstdint>

struct GpBitmap;
struct GpRect { int X, Y, Width, Height; };
// libgdiplus fills more than the Windows fields (palette, properties, resolution, ...): room for them.
struct GpBitmapData { unsigned Width, Height; int Stride; int PixelFormat; void *Scan0; uintptr_t Reserved; uint8_t libgdiplusFields[128]; };
extern "C" {
int GdipBitmapLockBits(GpBitmap *bitmap, const GpRect *rect, unsigned flags, int format, GpBitmapData *data);
int GdipBitmapUnlockBits(GpBitmap *bitmap, GpBitmapData *data);
int GdipDisposeImage(GpBitmap *image);
struct GdiplusStartupInput { unsigned version; void *debugCallback; int suppressBackgroundThread, suppressExternalCodecs; };
int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
}

// libgdiplus makes bitmaps only once started; Mono starts it when System.Drawing is first used,
// which may come after this worker's first bitmap.
inline void startGdiplus()
{
    static bool started = false;
    if (!started) {
        uintptr_t token;
        GdiplusStartupInput input = {1, nullptr, 0, 0};
        GdiplusStartup(&token, &input, nullptr);
        started = true;
    }
}
