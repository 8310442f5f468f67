// What the two native worker stand-ins share: the libgdiplus calls both make on bitmaps, starting
// libgdiplus, UTF-8/UTF-16 conversion and XML escaping.
#pragma once

#include <cstdint>
#include <string>

struct GpBitmap;
struct GpRect { int X, Y, Width, Height; };
// libgdiplus fills more than the Windows fields (palette, properties, resolution, ...): room for them.
struct GpBitmapData { unsigned Width, Height; int Stride; int PixelFormat; void *Scan0; uintptr_t Reserved; uint8_t libgdiplusFields[128]; };
struct GpPalette { unsigned Flags, Count; uint32_t Entries[256]; };
extern "C" {
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, uint8_t *scan0, GpBitmap **bitmap);
int GdipBitmapLockBits(GpBitmap *bitmap, const GpRect *rect, unsigned flags, int format, GpBitmapData *data);
int GdipBitmapUnlockBits(GpBitmap *bitmap, GpBitmapData *data);
int GdipDisposeImage(GpBitmap *image);
int GdipGetImageWidth(GpBitmap *image, unsigned *width);
int GdipGetImageHeight(GpBitmap *image, unsigned *height);
int GdipGetImageHorizontalResolution(GpBitmap *image, float *resolution);
int GdipGetImageVerticalResolution(GpBitmap *image, float *resolution);
int GdipSetImagePalette(GpBitmap *image, const GpPalette *palette);
int GdipBitmapSetResolution(GpBitmap *bitmap, float x, float y);
struct GdiplusStartupInput { unsigned version; void *debugCallback; int suppressBackgroundThread, suppressExternalCodecs; };
int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
}

// libgdiplus makes bitmaps only once started; Mono starts it when System.Drawing is first used,
// which may come after a worker's first bitmap.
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

inline std::string toUtf8(const char16_t *s)
{
    std::string out;
    for (; s && *s; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80)
            out += (char)c;
        else if (c < 0x800)
            out += {(char)(0xC0 | (c >> 6)), (char)(0x80 | (c & 0x3F))};
        else if (c < 0x10000)
            out += {(char)(0xE0 | (c >> 12)), (char)(0x80 | ((c >> 6) & 0x3F)), (char)(0x80 | (c & 0x3F))};
        else
            out += {(char)(0xF0 | (c >> 18)), (char)(0x80 | ((c >> 12) & 0x3F)), (char)(0x80 | ((c >> 6) & 0x3F)), (char)(0x80 | (c & 0x3F))};
    }
    return out;
}

inline std::u16string toUtf16(const std::string &s)
{
    std::u16string out;
    for (size_t i = 0; i < s.size();) {
        unsigned char b = s[i];
        int extra = b < 0x80 ? 0 : b < 0xE0 ? 1 : b < 0xF0 ? 2 : 3;
        uint32_t c = extra == 0 ? b : extra == 1 ? (b & 0x1F) : extra == 2 ? (b & 0x0F) : (b & 0x07);
        for (int k = 1; k <= extra && i + k < s.size(); k++)
            c = (c << 6) | (s[i + k] & 0x3F);
        i += extra + 1;
        if (c >= 0x10000) {
            c -= 0x10000;
            out += (char16_t)(0xD800 + (c >> 10));
            out += (char16_t)(0xDC00 + (c & 0x3FF));
        } else
            out += (char16_t)c;
    }
    return out;
}

// Text as XML attribute values and element content hold it.
inline std::string xmlEscaped(const std::string &s)
{
    std::string out;
    for (unsigned char c : s) {
        if (c == '&') out += "&amp;";
        else if (c == '<') out += "&lt;";
        else if (c == '>') out += "&gt;";
        else if (c == '"') out += "&quot;";
        else if (c < 0x20) out += "&#" + std::to_string(c) + ";";
        else out += (char)c;
    }
    return out;
}
