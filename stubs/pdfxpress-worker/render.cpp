// Rendering of the PDF worker stand-in: poppler-cpp renders the page; the result goes out as a
// libgdiplus bitmap (Mono's HBITMAP, for a DIB section), a packed DIB in global memory, raw RGB or
// 1-bit data, EPS, or is drawn on a libgdiplus graphics (Mono's HDC).
#include "document.h"

#include <cmath>
#include <cstring>
#include <poppler-document.h>
#include <poppler-image.h>
#include <poppler-page-renderer.h>
#include <poppler-page.h>

// libgdiplus, beside what workers.h shares.
struct GpGraphics;
extern "C" {
int GdipDrawImageRectRectI(GpGraphics *graphics, GpBitmap *image, int dx, int dy, int dw, int dh, int sx, int sy, int sw, int sh, int unit, void *attributes, void *callback, void *data);
int GdipGetVisibleClipBoundsI(GpGraphics *graphics, GpRect *rect);
int GdipGetDC(GpGraphics *graphics, void **hdc);
int GdipReleaseDC(GpGraphics *graphics, void *hdc);
}
enum { Format1bpp = 0x00030101, Format32bppArgb = 0x0026200A, UnitPixel = 2 };

// A rendered page: rows top-down of 4-byte pixels B, G, R, A.
struct Raster {
    int width = 0, height = 0;
    std::vector<uint8_t> pixels;
    uint8_t *row(int y) { return &pixels[(size_t)y * width * 4]; }
};

// Renders a page at the resolution given; a selection (x, y, width, height, in points from the
// page's top left corner) of no size is the whole page.
static Raster render(Page &page, double xres, double yres, const double *selection, bool annotations)
{
    const std::string &bytes = page.document->bytes(annotations);
    std::unique_ptr<poppler::document> doc(poppler::document::load_from_raw_data(bytes.data(), (int)bytes.size()));
    if (!doc)
        fail(SourceLibrary, 1, "the page cannot be rendered");
    std::unique_ptr<poppler::page> p(doc->create_page(page.index));
    if (!p)
        fail(SourceWorker, PageOutOfRange, "page " + std::to_string(page.index) + " is out of range");
    poppler::page_renderer renderer;
    renderer.set_render_hint(poppler::page_renderer::antialiasing, true);
    renderer.set_render_hint(poppler::page_renderer::text_antialiasing, true);
    renderer.set_image_format(poppler::image::format_argb32);
    int x = -1, y = -1, w = -1, h = -1;
    if (selection && selection[2] > 0 && selection[3] > 0) {
        x = (int)lround(selection[0] * xres / 72);
        y = (int)lround(selection[1] * yres / 72);
        w = (int)lround(selection[2] * xres / 72);
        h = (int)lround(selection[3] * yres / 72);
    }
    poppler::image image = renderer.render_page(p.get(), xres, yres, x, y, w, h);
    if (!image.is_valid())
        fail(SourceLibrary, 1, "the page cannot be rendered");
    Raster r;
    r.width = image.width();
    r.height = image.height();
    r.pixels.resize((size_t)r.width * r.height * 4);
    for (int row = 0; row < r.height; row++)
        memcpy(r.row(row), image.const_data() + (size_t)row * image.bytes_per_row(), (size_t)r.width * 4);
    return r;
}

static bool dark(const uint8_t *bgra)
{
    return (299 * bgra[2] + 587 * bgra[1] + 114 * bgra[0]) / 1000 < 128;
}

// One bit a pixel, most significant first, 1 for white; rows padded to the stride.
static std::vector<uint8_t> bitonal(Raster &r, int stride)
{
    std::vector<uint8_t> bits((size_t)stride * r.height, 0);
    for (int y = 0; y < r.height; y++)
        for (int x = 0; x < r.width; x++)
            if (!dark(r.row(y) + x * 4))
                bits[(size_t)y * stride + x / 8] |= (uint8_t)(0x80 >> (x % 8));
    return bits;
}

static GpBitmap *toBitmap(Raster &r, bool oneBit, double xres, double yres)
{
    GpBitmap *bitmap = nullptr;
    int format = oneBit ? Format1bpp : Format32bppArgb;
    startGdiplus();
    if (GdipCreateBitmapFromScan0(r.width, r.height, 0, format, nullptr, &bitmap) != 0)
        fail(SourceLibrary, 1, "cannot create a bitmap");
    GpRect rect = {0, 0, r.width, r.height};
    GpBitmapData data;
    GdipBitmapLockBits(bitmap, &rect, 2, format, &data);
    if (oneBit) {
        std::vector<uint8_t> bits = bitonal(r, data.Stride);
        memcpy(data.Scan0, bits.data(), bits.size());
    } else
        for (int y = 0; y < r.height; y++)
            memcpy((uint8_t *)data.Scan0 + (size_t)y * data.Stride, r.row(y), (size_t)r.width * 4);
    GdipBitmapUnlockBits(bitmap, &data);
    if (oneBit) {
        GpPalette palette = {0, 2, {0xFF000000u, 0xFFFFFFFFu}};
        GdipSetImagePalette(bitmap, &palette);
    }
    GdipBitmapSetResolution(bitmap, (float)xres, (float)yres);
    return bitmap;
}

// A packed DIB (24-bit, or 1-bit with a black and white palette) in global memory.
static uintptr_t toDib(Raster &r, bool oneBit, double xres, double yres)
{
    int bpp = oneBit ? 1 : 24;
    int stride = ((r.width * bpp + 31) / 32) * 4;
    int colors = oneBit ? 2 : 0;
    size_t size = 40 + colors * 4 + (size_t)stride * r.height;
    uintptr_t handle = GlobalAlloc(0x42, size);
    uint8_t *dib = (uint8_t *)GlobalLock(handle);
    int32_t header[10] = {40, r.width, r.height, 0, 0, (int32_t)((size_t)stride * r.height), (int32_t)lround(xres / 0.0254), (int32_t)lround(yres / 0.0254), colors, 0};
    memcpy(dib, header, 40);
    uint16_t planes = 1, bits = (uint16_t)bpp;
    memcpy(dib + 12, &planes, 2);
    memcpy(dib + 14, &bits, 2);
    uint32_t palette[2] = {0x000000, 0xFFFFFF};
    memcpy(dib + 40, palette, colors * 4);
    uint8_t *rows = dib + 40 + colors * 4;
    std::vector<uint8_t> mono = oneBit ? bitonal(r, stride) : std::vector<uint8_t>();
    for (int y = 0; y < r.height; y++) {
        uint8_t *out = rows + (size_t)(r.height - 1 - y) * stride;
        if (oneBit)
            memcpy(out, &mono[(size_t)y * stride], stride);
        else
            for (int x = 0; x < r.width; x++)
                memcpy(out + x * 3, r.row(y) + x * 4, 3);
    }
    GlobalUnlock(handle);
    return handle;
}

// ---- options and results ----

struct RenderOptions : Object {
    double selection[4] = {0, 0, 0, 0};
    double xres = 96, yres = 96;
    bool annotations = false, bitonal = false, dibSection = true, externalOwner = false;
};

struct RenderInfo : Object {
    int width = 0, height = 0, stride = 0;
    std::string data;
    uintptr_t bitmap = 0;
    bool dibSection = false, owned = false;
    ~RenderInfo()
    {
        if (owned && bitmap) {
            if (dibSection)
                GdipDisposeImage((GpBitmap *)bitmap);
            else
                GlobalFree(bitmap);
        }
    }
};

CREATE_RELEASE(RenderOptions)

WORKER_API BOOL WorkerSetRenderOptionsSelection(int workspace, int ref, double x, double y, double w, double h, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetRenderOptionsSelection", err, [&] {
        double *s = getObject<RenderOptions>(ref)->selection;
        s[0] = x;
        s[1] = y;
        s[2] = w;
        s[3] = h;
    });
}

WORKER_API BOOL WorkerSetRenderOptionsResolution(int workspace, int ref, double x, double y, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetRenderOptionsResolution", err, [&] {
        if (x <= 0 || y <= 0)
            fail(SourceWorker, ParamOutOfRange, "the resolution must be above 0");
        auto options = getObject<RenderOptions>(ref);
        options->xres = x;
        options->yres = y;
    });
}

#define RENDER_FLAG(name, field) \
    WORKER_API BOOL Worker##name(int workspace, int ref, int value, ErrorInfo *err) \
    { \
        return guarded(workspace, "Worker" #name, err, [&] { getObject<RenderOptions>(ref)->field = value != 0; }); \
    }
RENDER_FLAG(SetRenderOptionsRenderAnnotations, annotations)
RENDER_FLAG(SetRenderOptionsRenderBitonal, bitonal)
RENDER_FLAG(SetRenderOptionsProduceDIBSection, dibSection)
RENDER_FLAG(SetRenderOptionsExternalOwner, externalOwner)

WORKER_API BOOL WorkerReleaseRenderInfo(int workspace, int ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerReleaseRenderInfo", err, [&] { releaseObject(ref); });
}

// A DIB section (libgdiplus bitmap) or a packed DIB; the caller owns it with ExternalOwner.
WORKER_API BOOL WorkerRenderBitmap(int workspace, int pageRef, int optionsRef, int *infoRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerRenderBitmap", err, [&] {
        auto options = getObject<RenderOptions>(optionsRef);
        Raster r = render(*getObject<Page>(pageRef), options->xres, options->yres, options->selection, options->annotations);
        auto info = std::make_shared<RenderInfo>();
        info->width = r.width;
        info->height = r.height;
        info->dibSection = options->dibSection;
        info->owned = !options->externalOwner;
        info->bitmap = options->dibSection ? (uintptr_t)toBitmap(r, options->bitonal, options->xres, options->yres)
                                           : toDib(r, options->bitonal, options->xres, options->yres);
        *infoRef = addObject(info);
    });
}

// Interleaved 8-bit R, G, B rows, or 1 bit a pixel (1 for white) when bitonal.
WORKER_API BOOL WorkerRenderImageData(int workspace, int pageRef, int optionsRef, int *infoRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerRenderImageData", err, [&] {
        auto options = getObject<RenderOptions>(optionsRef);
        Raster r = render(*getObject<Page>(pageRef), options->xres, options->yres, options->selection, options->annotations);
        auto info = std::make_shared<RenderInfo>();
        info->width = r.width;
        info->height = r.height;
        if (options->bitonal) {
            info->stride = (r.width + 7) / 8;
            std::vector<uint8_t> bits = bitonal(r, info->stride);
            info->data.assign((const char *)bits.data(), bits.size());
        } else {
            info->stride = r.width * 3;
            info->data.resize((size_t)info->stride * r.height);
            for (int y = 0; y < r.height; y++)
                for (int x = 0; x < r.width; x++) {
                    uint8_t *px = r.row(y) + x * 4;
                    char *out = &info->data[(size_t)y * info->stride + x * 3];
                    out[0] = (char)px[2];
                    out[1] = (char)px[1];
                    out[2] = (char)px[0];
                }
        }
        *infoRef = addObject(info);
    });
}

// An EPS file showing the page as an image at 150 dpi, scaled to the page's size in points.
WORKER_API BOOL WorkerRenderEPSData(int workspace, int pageRef, int optionsRef, int *infoRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerRenderEPSData", err, [&] {
        auto options = getObject<RenderOptions>(optionsRef);
        const double dpi = 150;
        Raster r = render(*getObject<Page>(pageRef), dpi, dpi, nullptr, options->annotations);
        long w = lround(r.width * 72 / dpi), h = lround(r.height * 72 / dpi);
        std::string eps = "%!PS-Adobe-3.0 EPSF-3.0\n%%BoundingBox: 0 0 " + std::to_string(w) + " " + std::to_string(h) +
            "\n%%Pages: 1\n%%EndComments\ngsave\n" + std::to_string(w) + " " + std::to_string(h) + " scale\n/line " +
            std::to_string(r.width * 3) + " string def\n" + std::to_string(r.width) + " " + std::to_string(r.height) + " 8 [" +
            std::to_string(r.width) + " 0 0 -" + std::to_string(r.height) + " 0 " + std::to_string(r.height) +
            "]\n{currentfile line readhexstring pop} false 3 colorimage\n";
        static const char digits[] = "0123456789abcdef";
        for (int y = 0; y < r.height; y++) {
            for (int x = 0; x < r.width; x++) {
                uint8_t *px = r.row(y) + x * 4;
                for (int c : {2, 1, 0})
                    eps += {digits[px[c] >> 4], digits[px[c] & 15]};
            }
            eps += "\n";
        }
        eps += "grestore\nshowpage\n%%EOF\n";
        auto info = std::make_shared<RenderInfo>();
        info->width = r.width;
        info->height = r.height;
        info->data = eps;
        *infoRef = addObject(info);
    });
}

WORKER_API BOOL WorkerGetRenderInfoDimensions(int workspace, int ref, int *width, int *height, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetRenderInfoDimensions", err, [&] {
        auto info = getObject<RenderInfo>(ref);
        *width = info->width;
        *height = info->height;
    });
}

WORKER_API BOOL WorkerGetRenderInfoStride(int workspace, int ref, int *stride, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetRenderInfoStride", err, [&] { *stride = getObject<RenderInfo>(ref)->stride; });
}

WORKER_API BOOL WorkerGetRenderInfoDataSize(int workspace, int ref, int *size, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetRenderInfoDataSize", err, [&] { *size = (int)getObject<RenderInfo>(ref)->data.size(); });
}

WORKER_API BOOL WorkerGetRenderInfoData(int workspace, int ref, const char **data, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetRenderInfoData", err, [&] { *data = getObject<RenderInfo>(ref)->data.data(); });
}

WORKER_API BOOL WorkerGetRenderInfoBitmap(int workspace, int ref, uintptr_t *bitmap, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetRenderInfoBitmap", err, [&] { *bitmap = getObject<RenderInfo>(ref)->bitmap; });
}

// ---- device context ----

struct RenderDcOptions : Object {
    GpGraphics *graphics = nullptr;
    int destination[4] = {0, 0, 0, 0};
    double location[2] = {0, 0};
    double xres = 0, yres = 0, rotate = 0;
    bool flip = false, mirror = false, annotations = false;
};

CREATE_RELEASE(RenderDcOptions, void *)

WORKER_API BOOL WorkerSetRenderDcOptionsDc(int workspace, int ref, GpGraphics *graphics, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetRenderDcOptionsDc", err, [&] { getObject<RenderDcOptions>(ref)->graphics = graphics; });
}

WORKER_API BOOL WorkerSetRenderDcOptionsDestination(int workspace, int ref, int x, int y, int w, int h, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetRenderDcOptionsDestination", err, [&] {
        int *d = getObject<RenderDcOptions>(ref)->destination;
        d[0] = x;
        d[1] = y;
        d[2] = w;
        d[3] = h;
    });
}

WORKER_API BOOL WorkerSetRenderDcOptionsLocation(int workspace, int ref, double x, double y, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetRenderDcOptionsLocation", err, [&] {
        auto options = getObject<RenderDcOptions>(ref);
        options->location[0] = x;
        options->location[1] = y;
    });
}

WORKER_API BOOL WorkerSetRenderDcOptionsResolution(int workspace, int ref, double x, double y, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetRenderDcOptionsResolution", err, [&] {
        auto options = getObject<RenderDcOptions>(ref);
        options->xres = x;
        options->yres = y;
    });
}

WORKER_API BOOL WorkerSetRenderDcOptionsRotate(int workspace, int ref, double angle, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetRenderDcOptionsRotate", err, [&] { getObject<RenderDcOptions>(ref)->rotate = angle; });
}

#define DC_FLAG(name, field) \
    WORKER_API BOOL Worker##name(int workspace, int ref, int value, ErrorInfo *err, void *) \
    { \
        return guarded(workspace, "Worker" #name, err, [&] { getObject<RenderDcOptions>(ref)->field = value != 0; }); \
    }
DC_FLAG(SetRenderDcOptionsFlip, flip)
DC_FLAG(SetRenderDcOptionsMirror, mirror)
DC_FLAG(SetRenderDcOptionsRenderAnnotations, annotations)

// Printer and display are both rendered in colour.
WORKER_API BOOL WorkerSetRenderDcOptionsTechnology(int workspace, int ref, int technology, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetRenderDcOptionsTechnology", err, [&] { getObject<RenderDcOptions>(ref); });
}

// Turns a raster a quarter turn clockwise.
static Raster turned(Raster &r)
{
    Raster out;
    out.width = r.height;
    out.height = r.width;
    out.pixels.resize(r.pixels.size());
    for (int y = 0; y < r.height; y++)
        for (int x = 0; x < r.width; x++)
            memcpy(out.row(x) + (r.height - 1 - y) * 4, r.row(y) + x * 4, 4);
    return out;
}

// Draws the page on the graphics: at the resolution given, or fitted to the destination (the
// visible area when no destination is set) at resolution 0; turned, flipped and mirrored as asked,
// its part from the location on filling the destination.
WORKER_API BOOL WorkerRenderToDeviceContext(int workspace, int pageRef, int optionsRef, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerRenderToDeviceContext", err, [&] {
        auto options = getObject<RenderDcOptions>(optionsRef);
        auto page = getObject<Page>(pageRef);
        if (!options->graphics)
            fail(SourceWorker, ParamOutOfRange, "no device context");
        // The HDC is the graphics itself, which libgdiplus keeps busy while the HDC is out: it is
        // handed back while the visible area is read and the page drawn, and taken again for the
        // caller however this ends.
        void *hdc = options->graphics;
        GdipReleaseDC(options->graphics, hdc);
        struct Retake {
            GpGraphics *graphics;
            ~Retake() { void *hdc; GdipGetDC(graphics, &hdc); }
        } retake = {options->graphics};
        GpRect dest = {options->destination[0], options->destination[1], options->destination[2], options->destination[3]};
        if ((dest.Width <= 0 || dest.Height <= 0) && GdipGetVisibleClipBoundsI(options->graphics, &dest) != 0)
            fail(SourceLibrary, 1, "the visible area of the device context cannot be read");
        int quarter = (((int)lround(options->rotate / 90)) % 4 + 4) % 4;
        double xres = options->xres, yres = options->yres;
        if (xres <= 0 || yres <= 0) {
            Raster probe = render(*page, 72, 72, nullptr, false);
            double pw = quarter % 2 ? probe.height : probe.width, ph = quarter % 2 ? probe.width : probe.height;
            xres = yres = std::min(dest.Width * 72.0 / pw, dest.Height * 72.0 / ph);
        }
        Raster r = render(*page, xres, yres, nullptr, options->annotations);
        for (int q = 0; q < quarter; q++)
            r = turned(r);
        if (options->flip)
            for (int y = 0; y < r.height / 2; y++)
                std::swap_ranges(r.row(y), r.row(y) + r.width * 4, r.row(r.height - 1 - y));
        if (options->mirror)
            for (int y = 0; y < r.height; y++)
                for (int x = 0; x < r.width / 2; x++)
                    std::swap_ranges(r.row(y) + x * 4, r.row(y) + x * 4 + 4, r.row(y) + (r.width - 1 - x) * 4);
        GpBitmap *bitmap = toBitmap(r, false, xres, yres);
        int sx = (int)lround(options->location[0]), sy = (int)lround(options->location[1]);
        int w = std::min(dest.Width, r.width - sx), h = std::min(dest.Height, r.height - sy);
        int status = w > 0 && h > 0 ? GdipDrawImageRectRectI(options->graphics, bitmap, dest.X, dest.Y, w, h, sx, sy, w, h, UnitPixel, nullptr, nullptr, nullptr) : 0;
        GdipDisposeImage(bitmap);
        if (status != 0)
            fail(SourceLibrary, 1, "the page cannot be drawn on the device context");
    });
}
