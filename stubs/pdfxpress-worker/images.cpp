// Images of the PDF worker stand-in: adding them to a page (from caller's data, kept in its own
// compression, or from an image file decoded by libgdiplus), page thumbnails, and extracting the
// images of a page (qpdf decodes what it can).
#include "document.h"

#include <cmath>
#include <cstring>
#include <qpdf/Buffer.hh>
#include <qpdf/QPDFPageObjectHelper.hh>
#include <unistd.h>

// libgdiplus, to decode image files, beside what workers.h shares.
struct GpGuid { uint32_t a; uint16_t b, c; uint8_t d[8]; };
extern "C" {
int GdipLoadImageFromFile(const char16_t *file, GpBitmap **image);
int GdipImageGetFrameCount(GpBitmap *image, const GpGuid *dimension, unsigned *count);
int GdipImageSelectActiveFrame(GpBitmap *image, const GpGuid *dimension, unsigned index);
}
enum { Format24bppRgb = 0x00021808 };
static const GpGuid FrameDimensionPage = {0x7462dc86, 0x6180, 0x4c7e, {0x8e, 0x3f, 0xee, 0x73, 0x33, 0xa7, 0xa4, 0x83}};

enum Source { UserData, File, Memory, Handle };
enum Format { Raw = 1, Ccitt, Jbig2, Lzw, Flate, Rle, Jpeg, Jpeg2000 };
enum Space { Gray = 1, Rgb, Cmyk, ZeroRgb, RgbZero, Bgr, ZeroBgr, BgrZero, Kymc, Palette = 32 };

struct ImagePlacementOptions : Object {
    double rect[4] = {0, 0, 0, 0};
    int fit = 0;
};

struct ImageDataOptions : Object {
    int source = UserData, format = Raw, width = 0, height = 0, space = Rgb, bpc = 8, stride = 0, page = 0;
    std::string data, palette, globals, file;
    int paletteLength = 0, paletteSpace = Rgb, paletteBpc = 8;
    bool decodeSet[4] = {};
    double decode[4][2] = {};
    int predictor = 1, colors = 1, predictorBpc = 8, columns = 1, earlyChange = 1;
    int ccittK = 0, byteAlign = 0, endOfBlock = 1, blackIs1 = 0, colorTransform = -1;
    uintptr_t handle = 0;
};

struct ImageManipOptions : Object {
    int xres = 0, yres = 0, clip[4] = {0, 0, 0, 0};
    bool mirrorVertical = false, mirrorHorizontal = false, rotateLeft = false;
};

CREATE_RELEASE(ImagePlacementOptions)
CREATE_RELEASE(ImageDataOptions)
CREATE_RELEASE(ImageManipOptions)

WORKER_API BOOL WorkerSetImagePlacementOptionsLocation(int workspace, int ref, double x, double y, double w, double h, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImagePlacementOptionsLocation", err, [&] {
        double *r = getObject<ImagePlacementOptions>(ref)->rect;
        r[0] = x;
        r[1] = y;
        r[2] = w;
        r[3] = h;
    });
}

WORKER_API BOOL WorkerSetImagePlacementOptionsFit(int workspace, int ref, int fit, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImagePlacementOptionsFit", err, [&] { getObject<ImagePlacementOptions>(ref)->fit = fit; });
}

WORKER_API BOOL WorkerSetImageDataOptionsSource(int workspace, int ref, int source, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageDataOptionsSource", err, [&] { getObject<ImageDataOptions>(ref)->source = source; });
}

WORKER_API BOOL WorkerSetImageDataOptionsSourceFile(int workspace, int ref, const char *path, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageDataOptionsSourceFile", err, [&] { getObject<ImageDataOptions>(ref)->file = path ? path : ""; });
}

// Memory is copied at once: the caller does not keep it pinned.
WORKER_API BOOL WorkerSetImageDataOptionsSourceMemory(int workspace, int ref, const char *memory, int size, int copy, int fixInPlace, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageDataOptionsSourceMemory", err, [&] { getObject<ImageDataOptions>(ref)->data.assign(memory, memory ? size : 0); });
}

WORKER_API BOOL WorkerSetImageDataOptionsSourceHandle(int workspace, int ref, uintptr_t handle, int copy, int fixInPlace, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageDataOptionsSourceHandle", err, [&] {
        auto options = getObject<ImageDataOptions>(ref);
        const char *p = (const char *)GlobalLock(handle);
        if (!p)
            fail(SourceWorker, ParamOutOfRange, "invalid global memory handle");
        options->data.assign(p, GlobalSize(handle));
        GlobalUnlock(handle);
    });
}

WORKER_API BOOL WorkerSetImageDataOptionsSourcePageNumber(int workspace, int ref, int page, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageDataOptionsSourcePageNumber", err, [&] { getObject<ImageDataOptions>(ref)->page = page; });
}

WORKER_API BOOL WorkerSetImageDataOptionsData(int workspace, int ref, const char *data, int size, int copy, int fixInPlace, int format, int width, int height, int space, int bpc, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageDataOptionsData", err, [&] {
        auto o = getObject<ImageDataOptions>(ref);
        o->data.assign(data, data ? size : 0);
        o->format = format;
        o->width = width;
        o->height = height;
        o->space = space;
        o->bpc = bpc;
    });
}

WORKER_API BOOL WorkerSetImageDataOptionsDecodeMatrix(int workspace, int ref, int component, double dark, double light, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageDataOptionsDecodeMatrix", err, [&] {
        if (component < 0 || component > 3)
            fail(SourceWorker, ParamOutOfRange, "unknown colour component");
        auto o = getObject<ImageDataOptions>(ref);
        o->decodeSet[component] = true;
        o->decode[component][0] = dark;
        o->decode[component][1] = light;
    });
}

WORKER_API BOOL WorkerSetImageDataOptionsPalette(int workspace, int ref, const char *palette, int length, int copy, int space, int bpc, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageDataOptionsPalette", err, [&] {
        auto o = getObject<ImageDataOptions>(ref);
        int components = space == Cmyk ? 4 : space == Gray ? 1 : 3;
        o->palette.assign(palette, palette ? (size_t)length * components * bpc / 8 : 0);
        o->paletteLength = length;
        o->paletteSpace = space;
        o->paletteBpc = bpc;
    });
}

WORKER_API BOOL WorkerSetImageDataOptionsUncompressed(int workspace, int ref, int stride, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageDataOptionsUncompressed", err, [&] { getObject<ImageDataOptions>(ref)->stride = stride; });
}

WORKER_API BOOL WorkerSetImageDataOptionsLZW(int workspace, int ref, int predictor, int colors, int bpc, int columns, int earlyChange, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageDataOptionsLZW", err, [&] {
        auto o = getObject<ImageDataOptions>(ref);
        o->predictor = predictor;
        o->colors = colors;
        o->predictorBpc = bpc;
        o->columns = columns;
        o->earlyChange = earlyChange;
    });
}

WORKER_API BOOL WorkerSetImageDataOptionsFlate(int workspace, int ref, int predictor, int colors, int bpc, int columns, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageDataOptionsFlate", err, [&] {
        auto o = getObject<ImageDataOptions>(ref);
        o->predictor = predictor;
        o->colors = colors;
        o->predictorBpc = bpc;
        o->columns = columns;
    });
}

WORKER_API BOOL WorkerSetImageDataOptionsCCITT(int workspace, int ref, int k, int byteAlign, int endOfBlock, int blackIs1, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageDataOptionsCCITT", err, [&] {
        auto o = getObject<ImageDataOptions>(ref);
        o->ccittK = k;
        o->byteAlign = byteAlign;
        o->endOfBlock = endOfBlock;
        o->blackIs1 = blackIs1;
    });
}

WORKER_API BOOL WorkerSetImageDataOptionsJPEG(int workspace, int ref, int colorTransform, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageDataOptionsJPEG", err, [&] { getObject<ImageDataOptions>(ref)->colorTransform = colorTransform; });
}

WORKER_API BOOL WorkerSetImageDataOptionsJBIG2(int workspace, int ref, const char *globals, int size, int copy, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageDataOptionsJBIG2", err, [&] { getObject<ImageDataOptions>(ref)->globals.assign(globals, globals ? size : 0); });
}

WORKER_API BOOL WorkerSetImageManipOptionsResolution(int workspace, int ref, int x, int y, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageManipOptionsResolution", err, [&] {
        auto o = getObject<ImageManipOptions>(ref);
        o->xres = x;
        o->yres = y;
    });
}

WORKER_API BOOL WorkerSetImageManipOptionsClip(int workspace, int ref, int x, int y, int w, int h, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageManipOptionsClip", err, [&] {
        int *c = getObject<ImageManipOptions>(ref)->clip;
        c[0] = x;
        c[1] = y;
        c[2] = w;
        c[3] = h;
    });
}

WORKER_API BOOL WorkerSetImageManipOptionsOrient(int workspace, int ref, int mirrorVertical, int mirrorHorizontal, int rotateLeft, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetImageManipOptionsOrient", err, [&] {
        auto o = getObject<ImageManipOptions>(ref);
        o->mirrorVertical = mirrorVertical;
        o->mirrorHorizontal = mirrorHorizontal;
        o->rotateLeft = rotateLeft;
    });
}

// ---- the image stream ----

struct Image {
    QPDFObjectHandle stream;
    int width, height;
    double xdpi = 0, ydpi = 0;
};

static QPDFObjectHandle deviceSpace(int space)
{
    return QPDFObjectHandle::newName(space == Gray ? "/DeviceGray" : space == Cmyk || space == Kymc ? "/DeviceCMYK" : "/DeviceRGB");
}

// Decodes an image file (a page of it for multi-page files) into 8-bit RGB rows.
static Image decodeFile(QPDF &pdf, const std::string &path, int page, std::string &rgb)
{
    startGdiplus();
    GpBitmap *bitmap = nullptr;
    std::u16string wide = toUtf16(path);
    if (GdipLoadImageFromFile(wide.c_str(), &bitmap) != 0 || !bitmap)
        fail(SourceLibrary, 1, "the image file cannot be read");
    unsigned frames = 1;
    if (GdipImageGetFrameCount(bitmap, &FrameDimensionPage, &frames) == 0 && page > 0) {
        if ((unsigned)page >= frames || GdipImageSelectActiveFrame(bitmap, &FrameDimensionPage, page) != 0) {
            GdipDisposeImage(bitmap);
            fail(SourceWorker, ParamOutOfRange, "the image file has no page " + std::to_string(page));
        }
    }
    Image image;
    unsigned w, h;
    float xdpi, ydpi;
    GdipGetImageWidth(bitmap, &w);
    GdipGetImageHeight(bitmap, &h);
    GdipGetImageHorizontalResolution(bitmap, &xdpi);
    GdipGetImageVerticalResolution(bitmap, &ydpi);
    image.width = (int)w;
    image.height = (int)h;
    image.xdpi = xdpi;
    image.ydpi = ydpi;
    GpRect rect = {0, 0, (int)w, (int)h};
    GpBitmapData data;
    if (GdipBitmapLockBits(bitmap, &rect, 1, Format24bppRgb, &data) != 0) {
        GdipDisposeImage(bitmap);
        fail(SourceLibrary, 1, "the image file cannot be decoded");
    }
    rgb.resize((size_t)w * h * 3);
    for (unsigned y = 0; y < h; y++)
        for (unsigned x = 0; x < w; x++) {
            const uint8_t *px = (const uint8_t *)data.Scan0 + (size_t)y * data.Stride + x * 3;
            char *out = &rgb[((size_t)y * w + x) * 3];
            out[0] = (char)px[2];
            out[1] = (char)px[1];
            out[2] = (char)px[0];
        }
    GdipBitmapUnlockBits(bitmap, &data);
    GdipDisposeImage(bitmap);
    return image;
}

// Raw pixels in one of the managed layouts, as rows of the plain components of their PDF colour
// space.
static std::string plainPixels(const ImageDataOptions &o, int &components)
{
    int in = o.space == Gray || o.space == Palette ? 1 : o.space == Rgb || o.space == Bgr ? 3 : 4;
    components = o.space == Gray || o.space == Palette ? 1 : o.space == Cmyk || o.space == Kymc ? 4 : 3;
    int rowBits = o.width * in * o.bpc;
    int stride = o.stride > 0 ? o.stride : (rowBits + 7) / 8;
    if ((size_t)stride * o.height > o.data.size())
        fail(SourceWorker, ParamOutOfRange, "the image data is shorter than its size says");
    std::string out;
    for (int y = 0; y < o.height; y++) {
        const unsigned char *row = (const unsigned char *)o.data.data() + (size_t)y * stride;
        if (o.bpc != 8 || o.space == Gray || o.space == Palette || o.space == Rgb || o.space == Cmyk) {
            out.append((const char *)row, (rowBits + 7) / 8);
            continue;
        }
        for (int x = 0; x < o.width; x++) {
            const unsigned char *p = row + x * in;
            switch (o.space) {
            case ZeroRgb: out += {(char)p[1], (char)p[2], (char)p[3]}; break;
            case RgbZero: out += {(char)p[0], (char)p[1], (char)p[2]}; break;
            case Bgr: out += {(char)p[2], (char)p[1], (char)p[0]}; break;
            case ZeroBgr: out += {(char)p[3], (char)p[2], (char)p[1]}; break;
            case BgrZero: out += {(char)p[2], (char)p[1], (char)p[0]}; break;
            case Kymc: out += {(char)p[3], (char)p[2], (char)p[1], (char)p[0]}; break;
            }
        }
    }
    return out;
}

// The image stream of data options: the caller's data in its own compression, or a decoded file.
static Image makeImage(QPDF &pdf, ImageDataOptions &o)
{
    Image image;
    QPDFObjectHandle dict = QPDFObjectHandle::newDictionary();
    std::string data;
    if (o.source != UserData) {
        std::string path = o.file;
        bool temporary = o.source != File;
        if (temporary) {
            char name[] = "/tmp/pdf-worker-image-XXXXXX";
            int fd = mkstemp(name);
            if (fd < 0 || write(fd, o.data.data(), o.data.size()) != (ssize_t)o.data.size())
                fail(SourceLibrary, 1, "the image cannot be read");
            close(fd);
            path = name;
        }
        try {
            image = decodeFile(pdf, path, o.page, data);
        } catch (...) {
            if (temporary)
                unlink(path.c_str());
            throw;
        }
        if (temporary)
            unlink(path.c_str());
        dict.replaceKey("/ColorSpace", QPDFObjectHandle::newName("/DeviceRGB"));
        dict.replaceKey("/BitsPerComponent", QPDFObjectHandle::newInteger(8));
    } else {
        image.width = o.width;
        image.height = o.height;
        int components = 0;
        data = o.format == Raw ? plainPixels(o, components) : o.data;
        if (o.space == Palette) {
            std::string lookup = o.palette;
            dict.replaceKey("/ColorSpace", QPDFObjectHandle::parse("[/Indexed " + deviceSpace(o.paletteSpace).unparse() + " " +
                                                                   std::to_string(std::max(0, o.paletteLength - 1)) + " " +
                                                                   QPDFObjectHandle::newString(lookup).unparseBinary() + "]"));
        } else if (o.format != Jpeg2000)
            dict.replaceKey("/ColorSpace", deviceSpace(o.space));
        dict.replaceKey("/BitsPerComponent", QPDFObjectHandle::newInteger(o.format == Ccitt ? 1 : o.bpc));
        QPDFObjectHandle parms = QPDFObjectHandle::newDictionary();
        const char *filter = nullptr;
        switch (o.format) {
        case Lzw:
        case Flate:
            filter = o.format == Lzw ? "/LZWDecode" : "/FlateDecode";
            parms.replaceKey("/Predictor", QPDFObjectHandle::newInteger(o.predictor));
            parms.replaceKey("/Colors", QPDFObjectHandle::newInteger(o.colors));
            parms.replaceKey("/BitsPerComponent", QPDFObjectHandle::newInteger(o.predictorBpc));
            parms.replaceKey("/Columns", QPDFObjectHandle::newInteger(o.columns));
            if (o.format == Lzw)
                parms.replaceKey("/EarlyChange", QPDFObjectHandle::newInteger(o.earlyChange ? 1 : 0));
            break;
        case Ccitt:
            filter = "/CCITTFaxDecode";
            parms.replaceKey("/K", QPDFObjectHandle::newInteger(o.ccittK));
            parms.replaceKey("/Columns", QPDFObjectHandle::newInteger(o.width));
            parms.replaceKey("/Rows", QPDFObjectHandle::newInteger(o.height));
            parms.replaceKey("/EncodedByteAlign", QPDFObjectHandle::newBool(o.byteAlign));
            parms.replaceKey("/EndOfBlock", QPDFObjectHandle::newBool(o.endOfBlock));
            parms.replaceKey("/BlackIs1", QPDFObjectHandle::newBool(o.blackIs1));
            break;
        case Jbig2:
            filter = "/JBIG2Decode";
            if (!o.globals.empty())
                parms.replaceKey("/JBIG2Globals", QPDFObjectHandle::newStream(&pdf, o.globals));
            break;
        case Jpeg:
            filter = "/DCTDecode";
            // The transform concerns YCCK and CMYK data: 1 turns YCCK into CMYK; 0 and 2 leave
            // the data as it is (removing K is beyond the DCT filter).
            if (o.space == Cmyk || o.space == Kymc)
                parms.replaceKey("/ColorTransform", QPDFObjectHandle::newInteger(o.colorTransform == 1 ? 1 : 0));
            break;
        case Rle:
            filter = "/RunLengthDecode";
            break;
        case Jpeg2000:
            filter = "/JPXDecode";
            break;
        }
        image.stream = QPDFObjectHandle::newStream(&pdf);
        image.stream.replaceStreamData(data, filter ? QPDFObjectHandle::newName(filter) : QPDFObjectHandle::newNull(),
                                       parms.getKeys().empty() ? QPDFObjectHandle::newNull() : parms);
        QPDFObjectHandle decode = QPDFObjectHandle::newArray();
        for (int c = 0; c < 4; c++)
            if (o.decodeSet[c] && c < (o.space == Gray || o.space == Palette || o.format == Ccitt ? 1 : o.space == Cmyk || o.space == Kymc ? 4 : 3)) {
                decode.appendItem(QPDFObjectHandle::newReal(o.decode[c][0], 4));
                decode.appendItem(QPDFObjectHandle::newReal(o.decode[c][1], 4));
            }
        if (decode.getArrayNItems() > 0)
            dict.replaceKey("/Decode", decode);
    }
    if (!image.stream.isInitialized()) {
        image.stream = QPDFObjectHandle::newStream(&pdf);
        image.stream.replaceStreamData(data, QPDFObjectHandle::newNull(), QPDFObjectHandle::newNull());
    }
    dict.replaceKey("/Width", QPDFObjectHandle::newInteger(image.width));
    dict.replaceKey("/Height", QPDFObjectHandle::newInteger(image.height));
    for (const std::string &key : dict.getKeys())
        image.stream.getDict().replaceKey(key, dict.getKey(key));
    return image;
}

static std::string number(double value)
{
    char text[32];
    snprintf(text, sizeof text, "%.4f", value);
    return text;
}

// Places the image's clip (in pixels from its top left; a width or height of 0 runs to the image's
// edge) in the rectangle (x, y, width, height; origin at the page's bottom left): at its own size
// (its pixels at its resolution, 72 dpi when it has none), stretched to the rectangle, or shrunk or
// grown into it keeping its proportions, as the fit asks; centred unless a gravity says otherwise;
// cut to the rectangle.
WORKER_API BOOL WorkerAddImage(int workspace, int pageRef, int placementRef, int dataRef, int manipRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerAddImage", err, [&] {
        auto page = getObject<Page>(pageRef);
        auto placement = getObject<ImagePlacementOptions>(placementRef);
        auto data = getObject<ImageDataOptions>(dataRef);
        auto manip = getObject<ImageManipOptions>(manipRef);
        QPDF &pdf = *page->document->pdf;
        Image image = makeImage(pdf, *data);
        double xdpi = manip->xres > 0 ? manip->xres : image.xdpi > 0 ? image.xdpi : 72;
        double ydpi = manip->yres > 0 ? manip->yres : image.ydpi > 0 ? image.ydpi : 72;
        bool turned = manip->rotateLeft;
        const int *k = manip->clip;
        double clipW = k[2] > 0 ? k[2] : image.width - k[0], clipH = k[3] > 0 ? k[3] : image.height - k[1];
        double naturalW = (turned ? clipH / ydpi : clipW / xdpi) * 72;
        double naturalH = (turned ? clipW / xdpi : clipH / ydpi) * 72;
        const double *r = placement->rect;
        double w = naturalW, h = naturalH;
        int fit = placement->fit;
        double scale = std::min(r[2] / naturalW, r[3] / naturalH);
        if (fit & 1) {
            w = r[2];
            h = r[3];
        } else if (((fit & 2) && scale < 1) || ((fit & 4) && scale > 1)) {
            w = naturalW * scale;
            h = naturalH * scale;
        }
        double x = (fit & 8) ? r[0] : (fit & 0x20) ? r[0] + r[2] - w : r[0] + (r[2] - w) / 2;
        double y = (fit & 0x40) ? r[1] : (fit & 0x10) ? r[1] + r[3] - h : r[1] + (r[3] - h) / 2;

        // The unit square of the clip, turned and mirrored as asked, onto (x, y, w, h).
        double a = w, b = 0, c = 0, d = h, e = x, f = y;
        if (turned) {
            a = 0;
            b = h;
            c = -w;
            d = 0;
            e = x + w;
        }
        if (manip->mirrorHorizontal) {
            e += a;
            f += b;
            a = -a;
            b = -b;
        }
        if (manip->mirrorVertical) {
            e += c;
            f += d;
            c = -c;
            d = -d;
        }
        QPDFObjectHandle stream = image.stream;
        stream.getDict().replaceKey("/Type", QPDFObjectHandle::newName("/XObject"));
        stream.getDict().replaceKey("/Subtype", QPDFObjectHandle::newName("/Image"));
        QPDFObjectHandle resources = pageResources(page->object());
        if (!resources.hasKey("/XObject"))
            resources.replaceKey("/XObject", QPDFObjectHandle::newDictionary());
        int suffix = 0;
        std::string name = resources.getUniqueResourceName("/Img", suffix);
        resources.getKey("/XObject").replaceKey(name, stream);
        std::string content = "Q\nq " + number(r[0]) + " " + number(r[1]) + " " + number(r[2]) + " " + number(r[3]) + " re W n " + number(a) + " " + number(b) + " " +
                              number(c) + " " + number(d) + " " + number(e) + " " + number(f) + " cm 0 0 1 1 re W n " + number(image.width / clipW) + " 0 0 " +
                              number(image.height / clipH) + " " + number(-k[0] / clipW) + " " + number((k[1] + clipH - image.height) / clipH) + " cm " + name + " Do Q\n";
        QPDFPageObjectHelper helper(page->object());
        helper.addPageContents(QPDFObjectHandle::newStream(&pdf, "q\n"), true);
        helper.addPageContents(QPDFObjectHandle::newStream(&pdf, content), false);
        page->document->edited();
    });
}

// ---- thumbnails ----

WORKER_API BOOL WorkerCreateThumbnail(int workspace, int pageRef, int dataRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerCreateThumbnail", err, [&] {
        auto page = getObject<Page>(pageRef);
        Image image = makeImage(*page->document->pdf, *getObject<ImageDataOptions>(dataRef));
        page->object().replaceKey("/Thumb", image.stream);
        page->document->edited();
    });
}

WORKER_API BOOL WorkerDeleteThumbnail(int workspace, int pageRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerDeleteThumbnail", err, [&] {
        auto page = getObject<Page>(pageRef);
        page->object().removeKey("/Thumb");
        page->document->edited();
    });
}

// ---- extraction ----

struct ExtractImageOptions : Object {
    bool masks = false, forms = false;
};

// An image found on a page, with the matrix it is drawn with (none for masks and thumbnails).
struct FoundImage {
    QPDFObjectHandle stream;
    bool placed = false;
    double m[6] = {1, 0, 0, 1, 0, 0};
};

struct ExtractedImages : Object {
    std::shared_ptr<Document> document;
    int page;
    std::vector<FoundImage> images;
};

struct ExtractedImage : Object {
    int width = 0, height = 0, bpc = 0, bpp = 0;
    double xres = 72, yres = 72, rotation = 0;
    bool hmirror = false, vmirror = false, mask = false;
    std::string colorSpace, data;
};

CREATE_RELEASE(ExtractImageOptions, void *)

WORKER_API BOOL WorkerSetExtractImageOptionsIncludeMasks(int workspace, int ref, int value, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetExtractImageOptionsIncludeMasks", err, [&] { getObject<ExtractImageOptions>(ref)->masks = value; });
}

WORKER_API BOOL WorkerSetExtractImageOptionsIncludeImagesFromForms(int workspace, int ref, int value, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetExtractImageOptionsIncludeImagesFromForms", err, [&] { getObject<ExtractImageOptions>(ref)->forms = value; });
}

WORKER_API BOOL WorkerReleaseExtractedImagesInfo(int workspace, int ref, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerReleaseExtractedImagesInfo", err, [&] { releaseObject(ref); });
}

WORKER_API BOOL WorkerReleaseExtractedImageInfo(int workspace, int ref, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerReleaseExtractedImageInfo", err, [&] { releaseObject(ref); });
}

// Follows the content of a page or form: the current matrix through q, Q and cm, and each image it
// draws with Do (and those of forms, when asked).
struct ImageWalker : QPDFObjectHandle::ParserCallbacks {
    ExtractedImages &found;
    const ExtractImageOptions &options;
    QPDFObjectHandle xobjects;
    std::vector<std::array<double, 6>> stack;
    std::array<double, 6> ctm;
    std::vector<QPDFObjectHandle> operands;

    ImageWalker(ExtractedImages &found, const ExtractImageOptions &options, QPDFObjectHandle resources, std::array<double, 6> start)
        : found(found), options(options), xobjects(resources.isDictionary() ? resources.getKey("/XObject") : QPDFObjectHandle::newNull()), ctm(start)
    {
    }

    void add(QPDFObjectHandle stream, bool placed)
    {
        FoundImage image;
        image.stream = stream;
        image.placed = placed;
        std::copy(ctm.begin(), ctm.end(), image.m);
        found.images.push_back(image);
    }

    void handleObject(QPDFObjectHandle object) override
    {
        if (!object.isOperator()) {
            operands.push_back(object);
            return;
        }
        std::string op = object.getOperatorValue();
        if (op == "q")
            stack.push_back(ctm);
        else if (op == "Q" && !stack.empty()) {
            ctm = stack.back();
            stack.pop_back();
        } else if (op == "cm" && operands.size() == 6) {
            double m[6];
            for (int i = 0; i < 6; i++)
                m[i] = operands[i].getNumericValue();
            ctm = {m[0] * ctm[0] + m[1] * ctm[2], m[0] * ctm[1] + m[1] * ctm[3], m[2] * ctm[0] + m[3] * ctm[2], m[2] * ctm[1] + m[3] * ctm[3],
                   m[4] * ctm[0] + m[5] * ctm[2] + ctm[4], m[4] * ctm[1] + m[5] * ctm[3] + ctm[5]};
        } else if (op == "Do" && operands.size() == 1 && operands[0].isName() && xobjects.isDictionary()) {
            QPDFObjectHandle x = xobjects.getKey(operands[0].getName());
            if (x.isStream() && x.getDict().getKey("/Subtype").isNameAndEquals("/Image")) {
                add(x, true);
                for (const char *key : {"/SMask", "/Mask"})
                    if (options.masks && x.getDict().getKey(key).isStream())
                        add(x.getDict().getKey(key), false);
            } else if (x.isStream() && x.getDict().getKey("/Subtype").isNameAndEquals("/Form") && options.forms) {
                ImageWalker inner(found, options, x.getDict().getKey("/Resources"), ctm);
                QPDFObjectHandle::parseContentStream(x, &inner);
            }
        }
        operands.clear();
    }
    void handleEOF() override {}
};

WORKER_API BOOL WorkerExtractImages(int workspace, int pageRef, int optionsRef, int *collectionRef, int *count, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerExtractImages", err, [&] {
        auto page = getObject<Page>(pageRef);
        auto options = getObject<ExtractImageOptions>(optionsRef);
        auto found = std::make_shared<ExtractedImages>();
        found->document = page->document;
        found->page = page->index;
        QPDFPageObjectHelper helper(page->object());
        ImageWalker walker(*found, *options, helper.getAttribute("/Resources", false), {1, 0, 0, 1, 0, 0});
        helper.parseContents(&walker);
        *count = (int)found->images.size();
        *collectionRef = addObject(found);
    });
}

static std::shared_ptr<ExtractedImage> describe(FoundImage found)
{
    auto image = std::make_shared<ExtractedImage>();
    QPDFObjectHandle dict = found.stream.getDict();
    image->width = dict.getKey("/Width").isInteger() ? (int)dict.getKey("/Width").getIntValue() : 0;
    image->height = dict.getKey("/Height").isInteger() ? (int)dict.getKey("/Height").getIntValue() : 0;
    image->mask = dict.getKey("/ImageMask").isBool() && dict.getKey("/ImageMask").getBoolValue();
    image->bpc = image->mask ? 1 : dict.getKey("/BitsPerComponent").isInteger() ? (int)dict.getKey("/BitsPerComponent").getIntValue() : 8;
    QPDFObjectHandle space = dict.getKey("/ColorSpace");
    QPDFObjectHandle family = space.isArray() && space.getArrayNItems() > 0 ? space.getArrayItem(0) : space;
    image->colorSpace = family.isName() ? family.getName().substr(1) : image->mask || found.stream.isStream() ? "DeviceGray" : "";
    int components = 1;
    if (image->colorSpace == "DeviceRGB" || image->colorSpace == "CalRGB" || image->colorSpace == "Lab")
        components = 3;
    else if (image->colorSpace == "DeviceCMYK")
        components = 4;
    else if (image->colorSpace == "ICCBased" && space.getArrayItem(1).isStream())
        components = (int)space.getArrayItem(1).getDict().getKey("/N").getIntValue();
    image->bpp = image->bpc * components;
    // Decoded where qpdf can (Flate, LZW, DCT, ...); CCITT, JBIG2 and JPX data are left encoded.
    std::shared_ptr<Buffer> data;
    try {
        data = found.stream.getStreamData(qpdf_dl_all);
    } catch (const std::exception &) {
        data = found.stream.getRawStreamData();
    }
    image->data.assign((const char *)data->getBuffer(), data->getSize());
    if (found.placed) {
        const double *m = found.m;
        double wide = std::hypot(m[0], m[1]), high = std::hypot(m[2], m[3]);
        image->xres = wide > 0 ? image->width * 72 / wide : 72;
        image->yres = high > 0 ? image->height * 72 / high : 72;
        image->rotation = std::atan2(m[1], m[0]) * 180 / M_PI;
        double det = m[0] * m[3] - m[1] * m[2];
        image->vmirror = det < 0;
    }
    return image;
}

WORKER_API BOOL WorkerGetExtractedImageByIndex(int workspace, int pageRef, int index, int count, int *imageRef, int collectionRef, const char *filename, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetExtractedImageByIndex", err, [&] {
        auto page = getObject<Page>(pageRef);
        auto found = std::dynamic_pointer_cast<ExtractedImages>(findObject(collectionRef));
        if (!found || found->document != page->document || found->page != page->index)
            fail(SourceWorker, ImageHasNotBeenExtracted, "the images of this page have not been extracted");
        if (index < 0 || index >= (int)found->images.size())
            fail(SourceWorker, ExtractedImageIndexInvalid, "no extracted image " + std::to_string(index));
        *imageRef = addObject(describe(found->images[index]));
    });
}

WORKER_API BOOL WorkerExtractThumbnail(int workspace, int pageRef, int *imageRef, int *exists, const char *filename, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerExtractThumbnail", err, [&] {
        QPDFObjectHandle thumb = getObject<Page>(pageRef)->object().getKey("/Thumb");
        *exists = thumb.isStream();
        if (thumb.isStream()) {
            FoundImage found;
            found.stream = thumb;
            *imageRef = addObject(describe(found));
        }
    });
}

#define EXTRACTED(name, type, field) \
    WORKER_API BOOL Worker##name(int workspace, int ref, type *value, ErrorInfo *err, void *) \
    { \
        return guarded(workspace, "Worker" #name, err, [&] { *value = getObject<ExtractedImage>(ref)->field; }); \
    }
EXTRACTED(GetExtractedImageBitsPerComponent, int, bpc)
EXTRACTED(GetExtractedImageBitsPerPixel, int, bpp)
EXTRACTED(GetExtractedImageWidth, int, width)
EXTRACTED(GetExtractedImageHeight, int, height)
EXTRACTED(GetExtractedImageResolutionX, double, xres)
EXTRACTED(GetExtractedImageResolutionY, double, yres)
EXTRACTED(GetExtractedImageRotation, double, rotation)
EXTRACTED(GetExtractedImageHorizontalMirror, int, hmirror)
EXTRACTED(GetExtractedImageVerticalMirror, int, vmirror)
EXTRACTED(GetExtractedImageIsMask, int, mask)

WORKER_API BOOL WorkerGetExtractedImageColorSpace(int workspace, int ref, const char **space, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetExtractedImageColorSpace", err, [&] { *space = getObject<ExtractedImage>(ref)->colorSpace.c_str(); });
}

WORKER_API BOOL WorkerGetExtractedImageBitmapData(int workspace, int ref, const char **data, int *length, int *offset, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetExtractedImageBitmapData", err, [&] {
        auto image = getObject<ExtractedImage>(ref);
        *data = image->data.data();
        *length = (int)image->data.size();
        *offset = 0;
    });
}
