// Stand-in for the native form-definition worker (Drarivan.FormDirector.Common.6.0.0.467.ssm) of
// 002_About, built for Linux and loaded by Mono under that file name.
//
// Form set and form definition files are a plain XML of this stand-in's own (version 2.0). A parse
// calls the callbacks the managed readers registered, in file order; the writer calls build the
// same XML and store it through the locked file when the file ends. Template images are kept as
// zlib-compressed packed DIBs; bitmaps are libgdiplus bitmaps (Mono's HBITMAP) and HDIBs global
// memory handles of the Win32 stand-in.
//
// Documents and files are handed out as pointers. No lock is held across a callback: a managed
// exception thrown there unwinds through these frames.
#include "../workers.h"

#include <algorithm>
#include <atomic>
#include <cerrno>
#include <cmath>
#include <cstdint>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <fcntl.h>
#include <set>
#include <string>
#include <sys/file.h>
#include <sys/stat.h>
#include <unistd.h>
#include <vector>
#include <zlib.h>

#define WORKER_API extern "C" __attribute__((visibility("default")))

// Status codes the managed ErrorChecker knows; thrown as int inside an entry point.
constexpr int Ok = 0;
constexpr int InvalidParameter = 18001;
constexpr int InvalidBitmap = 18005;
constexpr int FileNotFound = 18040;
constexpr int PathNotFound = 18041;
constexpr int FileAlreadyLocked = 18042;
constexpr int ReadError = 18043;
constexpr int WriteError = 18044;
constexpr int FileNotLocked = 18047;
constexpr int InvalidFilename = 18048;
constexpr int InvalidFileFormat = 18050;
constexpr int ImageNull = 18056;
constexpr int ZeroDataLength = 18058;
constexpr int UnsupportedImageFormat = 18060;

// The Win32 stand-in's global memory.
extern "C" uintptr_t GlobalAlloc(unsigned flags, size_t size);
extern "C" void *GlobalLock(uintptr_t handle);
extern "C" int GlobalUnlock(uintptr_t handle);
extern "C" size_t GlobalSize(uintptr_t handle);

// libgdiplus, beside what workers.h shares.
extern "C" {
int GdipGetImagePixelFormat(GpBitmap *image, int *format);
int GdipGetImagePaletteSize(GpBitmap *image, int *size);
int GdipGetImagePalette(GpBitmap *image, GpPalette *palette, int size);
}
enum { Format1bpp = 0x00030101, Format8bpp = 0x00030803, Format24bpp = 0x00021808, Format32bppRgb = 0x00022009, Format32bppArgb = 0x0026200A };

typedef std::u16string wstring16;

// ---- XML ----

static std::string attribute(const char *name, const char16_t *value)
{
    return std::string(" ") + name + "=\"" + xmlEscaped(toUtf8(value)) + "\"";
}

static std::string attribute(const char *name, double value)
{
    char text[64];
    snprintf(text, sizeof text, "%.9g", value);
    return std::string(" ") + name + "=\"" + text + "\"";
}

struct Element {
    std::string name;
    std::vector<std::pair<std::string, wstring16>> attributes;
    std::vector<Element> children;

    const wstring16 &get(const char *key) const
    {
        for (auto &a : attributes)
            if (a.first == key)
                return a.second;
        throw InvalidFileFormat;
    }
    double number(const char *key) const
    {
        std::string text = toUtf8(get(key).c_str());
        char *end;
        double value = strtod(text.c_str(), &end);
        if (text.empty() || *end)
            throw InvalidFileFormat;
        return value;
    }
};

static std::string unescape(const std::string &s)
{
    std::string out;
    for (size_t i = 0; i < s.size(); i++) {
        if (s[i] != '&') {
            out += s[i];
            continue;
        }
        size_t end = s.find(';', i);
        if (end == std::string::npos)
            throw InvalidFileFormat;
        std::string entity = s.substr(i + 1, end - i - 1);
        if (entity == "amp") out += '&';
        else if (entity == "lt") out += '<';
        else if (entity == "gt") out += '>';
        else if (entity == "quot") out += '"';
        else if (entity == "apos") out += '\'';
        else if (entity.size() > 1 && entity[0] == '#') {
            unsigned long c = entity[1] == 'x' ? strtoul(entity.c_str() + 2, nullptr, 16) : strtoul(entity.c_str() + 1, nullptr, 10);
            if (c < 0x80)
                out += (char)c;
            else {
                char16_t unit[3] = {0, 0, 0};
                if (c >= 0x10000) {
                    unit[0] = (char16_t)(0xD800 + ((c - 0x10000) >> 10));
                    unit[1] = (char16_t)(0xDC00 + ((c - 0x10000) & 0x3FF));
                } else
                    unit[0] = (char16_t)c;
                out += toUtf8(unit);
            }
        } else
            throw InvalidFileFormat;
        i = end;
    }
    return out;
}

// Parses the elements of this format: tags with attributes, no text content.
static Element parseElement(const std::string &text, size_t &pos)
{
    auto skip = [&] { while (pos < text.size() && isspace((unsigned char)text[pos])) pos++; };
    skip();
    while (text.compare(pos, 2, "<?") == 0 || text.compare(pos, 4, "<!--") == 0) {
        size_t end = text.find(text[pos + 1] == '?' ? "?>" : "-->", pos);
        if (end == std::string::npos)
            throw InvalidFileFormat;
        pos = end + (text[pos + 1] == '?' ? 2 : 3);
        skip();
    }
    if (pos >= text.size() || text[pos] != '<')
        throw InvalidFileFormat;
    Element element;
    pos++;
    while (pos < text.size() && (isalnum((unsigned char)text[pos]) || text[pos] == '_'))
        element.name += text[pos++];
    for (;;) {
        skip();
        if (pos >= text.size())
            throw InvalidFileFormat;
        if (text.compare(pos, 2, "/>") == 0) {
            pos += 2;
            return element;
        }
        if (text[pos] == '>') {
            pos++;
            break;
        }
        std::string key;
        while (pos < text.size() && (isalnum((unsigned char)text[pos]) || text[pos] == '_'))
            key += text[pos++];
        skip();
        if (key.empty() || pos >= text.size() || text[pos] != '=')
            throw InvalidFileFormat;
        pos++;
        skip();
        if (pos >= text.size() || text[pos] != '"')
            throw InvalidFileFormat;
        size_t end = text.find('"', pos + 1);
        if (end == std::string::npos)
            throw InvalidFileFormat;
        element.attributes.push_back({key, toUtf16(unescape(text.substr(pos + 1, end - pos - 1)))});
        pos = end + 1;
    }
    for (;;) {
        skip();
        if (text.compare(pos, 2, "</") == 0) {
            size_t end = text.find('>', pos);
            if (end == std::string::npos || text.substr(pos + 2, end - pos - 2) != element.name)
                throw InvalidFileFormat;
            pos = end + 1;
            return element;
        }
        element.children.push_back(parseElement(text, pos));
    }
}

// ---- images ----

// A raster with rows top-down, each stride bytes; the palette as RGBQUAD values (0x00RRGGBB).
struct Raster {
    int width = 0, height = 0, bpp = 0, stride = 0;
    float xdpi = 0, ydpi = 0;
    std::vector<uint32_t> palette;
    std::vector<uint8_t> bits;

    void allocate(int w, int h, int bitsPerPixel)
    {
        width = w;
        height = h;
        bpp = bitsPerPixel;
        stride = ((w * bpp + 31) / 32) * 4;
        bits.assign((size_t)stride * h, 0);
    }

    // An image that carries no resolution is taken at 96 dpi, as a new bitmap is on Windows.
    void resolution(float x, float y)
    {
        xdpi = x > 0 ? x : 96;
        ydpi = y > 0 ? y : 96;
    }
};

static int checkBpp(int bpp)
{
    if (bpp != 1 && bpp != 8 && bpp != 24 && bpp != 32)
        throw UnsupportedImageFormat;
    return bpp;
}

// The packed DIB: BITMAPINFOHEADER, the palette, the rows bottom-up.
static std::vector<uint8_t> toDib(const Raster &r)
{
    std::vector<uint8_t> dib(40 + r.palette.size() * 4 + r.bits.size());
    auto put32 = [&](size_t at, uint32_t v) { memcpy(&dib[at], &v, 4); };
    put32(0, 40);
    put32(4, (uint32_t)r.width);
    put32(8, (uint32_t)r.height);
    uint16_t planes = 1, bpp = (uint16_t)r.bpp;
    memcpy(&dib[12], &planes, 2);
    memcpy(&dib[14], &bpp, 2);
    put32(16, 0);
    put32(20, (uint32_t)r.bits.size());
    put32(24, (uint32_t)lround(r.xdpi / 0.0254));
    put32(28, (uint32_t)lround(r.ydpi / 0.0254));
    put32(32, (uint32_t)r.palette.size());
    put32(36, 0);
    memcpy(&dib[40], r.palette.data(), r.palette.size() * 4);
    size_t rows = 40 + r.palette.size() * 4;
    for (int y = 0; y < r.height; y++)
        memcpy(&dib[rows + (size_t)(r.height - 1 - y) * r.stride], &r.bits[(size_t)y * r.stride], r.stride);
    return dib;
}

static Raster fromDib(const uint8_t *dib, size_t size)
{
    if (!dib || size < 40)
        throw InvalidBitmap;
    int32_t width, height, xppm, yppm;
    uint16_t bpp;
    uint32_t headerSize, compression, used;
    memcpy(&headerSize, dib, 4);
    memcpy(&width, dib + 4, 4);
    memcpy(&height, dib + 8, 4);
    memcpy(&bpp, dib + 14, 2);
    memcpy(&compression, dib + 16, 4);
    memcpy(&xppm, dib + 24, 4);
    memcpy(&yppm, dib + 28, 4);
    memcpy(&used, dib + 32, 4);
    if (compression != 0 && compression != 3)
        throw UnsupportedImageFormat;
    Raster r;
    r.allocate(width, height < 0 ? -height : height, checkBpp(bpp));
    r.resolution(xppm * 0.0254f, yppm * 0.0254f);
    size_t colors = bpp <= 8 ? (used ? used : 1u << bpp) : 0;
    size_t rows = headerSize + colors * 4 + (compression == 3 ? 12 : 0);
    if (rows + r.bits.size() > size)
        throw InvalidBitmap;
    r.palette.resize(colors);
    memcpy(r.palette.data(), dib + headerSize, colors * 4);
    for (int y = 0; y < r.height; y++)
        memcpy(&r.bits[(size_t)y * r.stride], dib + rows + (size_t)(height > 0 ? r.height - 1 - y : y) * r.stride, r.stride);
    return r;
}

static std::vector<uint8_t> compress(const Raster &r)
{
    std::vector<uint8_t> dib = toDib(r);
    uLongf size = compressBound(dib.size());
    std::vector<uint8_t> out(size);
    if (compress2(out.data(), &size, dib.data(), dib.size(), Z_BEST_SPEED) != Z_OK)
        throw InvalidBitmap;
    out.resize(size);
    return out;
}

static Raster decompress(const uint8_t *data, int length)
{
    if (!data)
        throw ImageNull;
    if (length <= 0)
        throw ZeroDataLength;
    std::vector<uint8_t> dib;
    z_stream z = {};
    if (inflateInit(&z) != Z_OK)
        throw InvalidBitmap;
    z.next_in = (Bytef *)data;
    z.avail_in = (uInt)length;
    int status;
    do {
        uint8_t chunk[65536];
        z.next_out = chunk;
        z.avail_out = sizeof chunk;
        status = inflate(&z, Z_NO_FLUSH);
        dib.insert(dib.end(), chunk, chunk + (sizeof chunk - z.avail_out));
    } while (status == Z_OK);
    inflateEnd(&z);
    if (status != Z_STREAM_END)
        throw InvalidBitmap;
    return fromDib(dib.data(), dib.size());
}

static Raster crop(const Raster &r, int x, int y, int w, int h)
{
    // The area is cut to the image.
    int right = std::min(r.width, x + w), bottom = std::min(r.height, y + h);
    if (x < 0 || y < 0 || x >= right || y >= bottom)
        throw InvalidParameter;
    Raster out;
    out.allocate(right - x, bottom - y, r.bpp);
    out.xdpi = r.xdpi;
    out.ydpi = r.ydpi;
    out.palette = r.palette;
    for (int row = 0; row < out.height; row++) {
        const uint8_t *src = &r.bits[(size_t)(y + row) * r.stride];
        uint8_t *dst = &out.bits[(size_t)row * out.stride];
        if (r.bpp >= 8)
            memcpy(dst, src + (size_t)x * (r.bpp / 8), (size_t)out.width * (r.bpp / 8));
        else
            for (int col = 0; col < out.width; col++)
                if (src[(x + col) >> 3] & (0x80 >> ((x + col) & 7)))
                    dst[col >> 3] |= (uint8_t)(0x80 >> (col & 7));
    }
    return out;
}

static uintptr_t toHdib(const Raster &r)
{
    std::vector<uint8_t> dib = toDib(r);
    uintptr_t h = GlobalAlloc(0x42, dib.size());
    void *p = h ? GlobalLock(h) : nullptr;
    if (!p)
        throw InvalidBitmap;
    memcpy(p, dib.data(), dib.size());
    GlobalUnlock(h);
    return h;
}

static Raster fromHdib(uintptr_t h)
{
    const uint8_t *p = (const uint8_t *)GlobalLock(h);
    if (!p)
        throw InvalidBitmap;
    Raster r = fromDib(p, GlobalSize(h));
    GlobalUnlock(h);
    return r;
}

static int gdiplusFormat(int bpp)
{
    return bpp == 1 ? Format1bpp : bpp == 8 ? Format8bpp : bpp == 24 ? Format24bpp : Format32bppArgb;
}

static GpBitmap *toBitmap(const Raster &r)
{
    GpBitmap *bitmap = nullptr;
    int format = gdiplusFormat(r.bpp);
    startGdiplus();
    if (GdipCreateBitmapFromScan0(r.width, r.height, 0, format, nullptr, &bitmap) != 0)
        throw InvalidBitmap;
    GpRect rect = {0, 0, r.width, r.height};
    GpBitmapData data;
    if (GdipBitmapLockBits(bitmap, &rect, 2, format, &data) != 0)
        throw InvalidBitmap;
    for (int y = 0; y < r.height; y++)
        memcpy((uint8_t *)data.Scan0 + (size_t)y * data.Stride, &r.bits[(size_t)y * r.stride], std::min(r.stride, data.Stride));
    GdipBitmapUnlockBits(bitmap, &data);
    if (!r.palette.empty()) {
        GpPalette palette = {};
        palette.Count = (unsigned)std::min<size_t>(r.palette.size(), 256);
        for (unsigned i = 0; i < palette.Count; i++)
            palette.Entries[i] = 0xFF000000u | (r.palette[i] & 0xFFFFFF);
        GdipSetImagePalette(bitmap, &palette);
    }
    if (r.xdpi > 0 && r.ydpi > 0)
        GdipBitmapSetResolution(bitmap, r.xdpi, r.ydpi);
    return bitmap;
}

static Raster fromBitmap(GpBitmap *bitmap)
{
    if (!bitmap)
        throw ImageNull;
    unsigned width, height;
    int format;
    GdipGetImageWidth(bitmap, &width);
    GdipGetImageHeight(bitmap, &height);
    GdipGetImagePixelFormat(bitmap, &format);
    int bpp = format == Format1bpp ? 1 : format == Format8bpp ? 8 : format == Format24bpp ? 24 : 32;
    Raster r;
    r.allocate((int)width, (int)height, bpp);
    GdipGetImageHorizontalResolution(bitmap, &r.xdpi);
    GdipGetImageVerticalResolution(bitmap, &r.ydpi);
    r.resolution(r.xdpi, r.ydpi);
    GpRect rect = {0, 0, (int)width, (int)height};
    GpBitmapData data;
    if (GdipBitmapLockBits(bitmap, &rect, 1, gdiplusFormat(bpp), &data) != 0)
        throw InvalidBitmap;
    for (int y = 0; y < r.height; y++)
        memcpy(&r.bits[(size_t)y * r.stride], (uint8_t *)data.Scan0 + (size_t)y * data.Stride, std::min(r.stride, data.Stride));
    GdipBitmapUnlockBits(bitmap, &data);
    if (bpp <= 8) {
        GpPalette palette = {};
        int size = 0;
        GdipGetImagePaletteSize(bitmap, &size);
        if (size > 0 && size <= (int)sizeof palette && GdipGetImagePalette(bitmap, &palette, size) == 0)
            for (unsigned i = 0; i < palette.Count; i++)
                r.palette.push_back(palette.Entries[i] & 0xFFFFFF);
    }
    return r;
}

// The managed PageInfo of a locked System.Drawing.Bitmap.
struct PageInfo {
    int bpp, planes, stride;
    float xdpi, ydpi;
    int width, height, inverted;
    const uint8_t *scan0;
    int paletteCount;
};

static Raster fromPageInfo(const PageInfo *info, const uint32_t *palette)
{
    if (!info || !info->scan0)
        throw ImageNull;
    Raster r;
    r.allocate(info->width, info->height, checkBpp(info->bpp));
    r.resolution(info->xdpi, info->ydpi);
    for (int y = 0; y < r.height; y++)
        memcpy(&r.bits[(size_t)y * r.stride], info->scan0 + (size_t)y * info->stride, std::min(r.stride, std::abs(info->stride)));
    if (palette)
        r.palette.assign(palette, palette + info->paletteCount);
    else if (r.bpp == 1)
        r.palette = info->inverted ? std::vector<uint32_t>{0xFFFFFF, 0} : std::vector<uint32_t>{0, 0xFFFFFF};
    return r;
}

// ---- documents and files ----

// A form set's header is its file type, name and version; a form definition's its version, name and comments.
typedef void (*HeaderCallback)(void *, const char16_t *, const char16_t *, const char16_t *);
typedef void (*NameCallback)(void *, const char16_t *);
typedef void (*ItemCallback)(void *, const char16_t *, const char16_t *);
typedef void (*FieldCallback)(void *, const char16_t *, int, int, int, int, int *);
typedef void (*FieldItemCallback)(void *, int, const char16_t *, const char16_t *);
typedef void (*ImageCallback)(void *, const char16_t *, const uint8_t *, int, int, int, float, float);

enum Event {
    FormSet, FormSetFormDefinition, FormSetOperation, FormSetIdentification, FormSetOtherDataItem,
    FormDef, FormDefField, FieldConstruction, FieldOperation, FieldOtherDataItem, FormDefTemplateImage,
    FormDefOperation, FormDefOtherDataItem, EventCount
};

struct File {
    std::string path;
    int fd;
    bool locked;
};

struct Document {
    std::atomic<int> references{0};
    int debug = 0;
    int errorLevel = 0;
    int evalMode = 0;
    wstring16 logFile;
    void *callbacks[EventCount] = {};
    void *userData[EventCount] = {};
    Element parsed;
    File *writer = nullptr;
    std::string out;
    std::set<std::string> newNames;
    wstring16 newName;

    void log(const char *function)
    {
        if (!debug || logFile.empty())
            return;
        FILE *f = fopen(toUtf8(logFile.c_str()).c_str(), "a");
        if (f) {
            fprintf(f, "FormDirector worker: %s\n", function);
            fclose(f);
        }
    }
};

static std::atomic<int> documentCount{0};
static const char *FileVersion = "2.0";

// Runs an entry point: its status code, 0 on success.
template <class F> static int run(Document *doc, const char *function, F body)
{
    if (!doc)
        return InvalidParameter;
    doc->log(function);
    try {
        body();
        return Ok;
    } catch (int status) {
        return status;
    } catch (const std::exception &) {
        return InvalidParameter;
    }
}

WORKER_API int WorkerInitialize(Document **doc, const char16_t *name, const char16_t *info, void *abortCheck, void *userData)
{
    *doc = new Document();
    documentCount++;
    // No key is valid for this stand-in: it always runs unlicensed.
    fprintf(stderr, "FormDirector worker stand-in: unlicensed, running in evaluation mode.\n");
    return Ok;
}

WORKER_API int WorkerAddReference(Document *doc) { return ++doc->references; }
WORKER_API int WorkerDeleteReference(Document *doc) { return --doc->references; }

WORKER_API int WorkerDestroy(Document *doc)
{
    if (!doc)
        return InvalidParameter;
    delete doc;
    documentCount--;
    return Ok;
}

WORKER_API int WorkerCanDestroy() { return documentCount == 0 ? 1 : 0; }

WORKER_API int WorkerGetDebug(Document *doc, int *value) { return run(doc, "GetDebug", [&] { *value = doc->debug; }); }
WORKER_API int WorkerSetDebug(Document *doc, int value) { return run(doc, "SetDebug", [&] { doc->debug = value; }); }
WORKER_API int WorkerGetErrorLevel(Document *doc, int *value) { return run(doc, "GetErrorLevel", [&] { *value = doc->errorLevel; }); }
WORKER_API int WorkerSetErrorLevel(Document *doc, int value) { return run(doc, "SetErrorLevel", [&] { doc->errorLevel = value; }); }

// BSTRs: the byte count before the characters.
WORKER_API int WorkerGetDebugLogFile(Document *doc, char16_t **file)
{
    return run(doc, "GetDebugLogFile", [&] {
        *file = nullptr;
        if (doc->logFile.empty())
            return;
        uint32_t bytes = (uint32_t)(doc->logFile.size() * 2);
        uint8_t *bstr = (uint8_t *)malloc(4 + bytes + 2);
        memcpy(bstr, &bytes, 4);
        memcpy(bstr + 4, doc->logFile.c_str(), bytes + 2);
        *file = (char16_t *)(bstr + 4);
    });
}

WORKER_API int WorkerSetDebugLogFile(Document *doc, const char16_t *file)
{
    return run(doc, "SetDebugLogFile", [&] { doc->logFile = file ? file : u""; });
}

// Licensing: the key setters are accepted and change nothing, since no key is valid here.
WORKER_API int WorkerGetEvalMode(Document *doc, int *mode) { return run(doc, "GetEvalMode", [&] { *mode = doc->evalMode; }); }
WORKER_API int WorkerSetEvalMode(Document *doc, int mode) { return run(doc, "SetEvalMode", [&] { doc->evalMode = mode; }); }
WORKER_API int WorkerSetOEMLicenseKey(Document *doc, const char16_t *) { return run(doc, "SetOEMLicenseKey", [] {}); }
WORKER_API int WorkerSetSolutionName(Document *doc, const char16_t *) { return run(doc, "SetSolutionName", [] {}); }
WORKER_API int WorkerSetSolutionKey(Document *doc, uint32_t, uint32_t, uint32_t, uint32_t) { return run(doc, "SetSolutionKey", [] {}); }

#define EVENT(name, index) \
    WORKER_API void Worker##name##Event(Document *doc, void *callback, void *userData) \
    { \
        doc->callbacks[index] = callback; \
        doc->userData[index] = userData; \
    }
EVENT(SetFormSet, FormSet)
EVENT(SetFormSetFormDefinition, FormSetFormDefinition)
EVENT(SetFormSetOperation, FormSetOperation)
EVENT(SetFormSetIdentification, FormSetIdentification)
EVENT(SetFormSetOtherDataItem, FormSetOtherDataItem)
EVENT(SetFormDef, FormDef)
EVENT(SetFormDefField, FormDefField)
EVENT(SetFormDefFieldConstruction, FieldConstruction)
EVENT(SetFormDefFieldOperation, FieldOperation)
EVENT(SetFormDefFieldOtherDataItem, FieldOtherDataItem)
EVENT(SetFormDefTemplateImage, FormDefTemplateImage)
EVENT(SetFormDefOperation, FormDefOperation)
EVENT(SetFormDefOtherDataItem, FormDefOtherDataItem)

static void checkPath(const std::string &path)
{
    if (path.empty() || path.back() == '/')
        throw InvalidFilename;
    size_t slash = path.rfind('/');
    struct stat st;
    if (slash != std::string::npos && slash > 0 && (stat(path.substr(0, slash).c_str(), &st) != 0 || !S_ISDIR(st.st_mode)))
        throw PathNotFound;
}

WORKER_API int WorkerOpenFileForRead(Document *doc, const char16_t *name, File **file, int flags, int kind)
{
    return run(doc, "OpenFileForRead", [&] {
        std::string path = toUtf8(name);
        checkPath(path);
        int fd = open(path.c_str(), O_RDONLY);
        if (fd < 0)
            throw errno == ENOENT ? FileNotFound : ReadError;
        *file = new File{path, fd, false};
    });
}

// Opens a file for writing, created if need be, under an exclusive lock that no other handle, in
// this process or another, can take at the same time.
WORKER_API int WorkerOpenFileForReadWrite(Document *doc, const char16_t *name, File **file, int flags, int kind)
{
    return run(doc, "OpenFileForReadWrite", [&] {
        std::string path = toUtf8(name);
        checkPath(path);
        int fd = open(path.c_str(), O_RDWR | O_CREAT, 0644);
        if (fd < 0)
            throw WriteError;
        if (flock(fd, LOCK_EX | LOCK_NB) != 0) {
            close(fd);
            throw FileAlreadyLocked;
        }
        *file = new File{path, fd, true};
    });
}

WORKER_API int WorkerCloseFile(Document *doc, File *file)
{
    return run(doc, "CloseFile", [&] {
        if (!file)
            throw InvalidParameter;
        close(file->fd);
        if (doc->writer == file)
            doc->writer = nullptr;
        delete file;
    });
}

static std::string readAll(File *file)
{
    if (!file)
        throw InvalidParameter;
    std::string text;
    char buffer[65536];
    off_t at = 0;
    ssize_t n;
    while ((n = pread(file->fd, buffer, sizeof buffer, at)) > 0) {
        text.append(buffer, n);
        at += n;
    }
    if (n < 0)
        throw ReadError;
    return text;
}

static Element parseFile(File *file, const char *root)
{
    std::string text = readAll(file);
    size_t pos = 0;
    Element element = parseElement(text, pos);
    if (element.name != root)
        throw InvalidFileFormat;
    return element;
}

WORKER_API int WorkerParseFormSetFile(Document *doc, File *file)
{
    return run(doc, "ParseFormSetFile", [&] {
        doc->parsed = parseFile(file, "FormSet");
        const Element &set = doc->parsed;
        ((HeaderCallback)doc->callbacks[FormSet])(doc->userData[FormSet], u"FormSet", set.get("name").c_str(), set.get("version").c_str());
        for (const Element &e : set.children) {
            if (e.name == "FormDefinition")
                ((NameCallback)doc->callbacks[FormSetFormDefinition])(doc->userData[FormSetFormDefinition], e.get("file").c_str());
            else {
                Event event = e.name == "Operation" ? FormSetOperation : e.name == "Identification" ? FormSetIdentification : FormSetOtherDataItem;
                ((ItemCallback)doc->callbacks[event])(doc->userData[event], e.get("type").c_str(), e.get("content").c_str());
            }
        }
    });
}

WORKER_API int WorkerParseFormDefinitionFile(Document *doc, File *file)
{
    return run(doc, "ParseFormDefinitionFile", [&] {
        doc->parsed = parseFile(file, "FormDefinition");
        const Element &form = doc->parsed;
        ((HeaderCallback)doc->callbacks[FormDef])(doc->userData[FormDef], form.get("version").c_str(), form.get("name").c_str(), u"");
        for (const Element &e : form.children) {
            if (e.name == "Field") {
                int id = -1;
                ((FieldCallback)doc->callbacks[FormDefField])(doc->userData[FormDefField], e.get("name").c_str(),
                    (int)e.number("x"), (int)e.number("y"), (int)e.number("width"), (int)e.number("height"), &id);
                for (const Element &item : e.children) {
                    Event event = item.name == "Construction" ? FieldConstruction : item.name == "Operation" ? FieldOperation : FieldOtherDataItem;
                    ((FieldItemCallback)doc->callbacks[event])(doc->userData[event], id, item.get("type").c_str(), item.get("content").c_str());
                }
            } else if (e.name == "TemplateImage") {
                std::string encoded = toUtf8(e.get("data").c_str());
                std::vector<uint8_t> data;
                for (size_t i = 0; i + 1 < encoded.size(); i += 2)
                    data.push_back((uint8_t)strtoul(encoded.substr(i, 2).c_str(), nullptr, 16));
                ((ImageCallback)doc->callbacks[FormDefTemplateImage])(doc->userData[FormDefTemplateImage], e.get("type").c_str(),
                    data.data(), (int)data.size(), (int)e.number("width"), (int)e.number("height"), (float)e.number("xdpi"), (float)e.number("ydpi"));
            } else {
                Event event = e.name == "Operation" ? FormDefOperation : FormDefOtherDataItem;
                ((ItemCallback)doc->callbacks[event])(doc->userData[event], e.get("type").c_str(), e.get("content").c_str());
            }
        }
    });
}

// ---- writing ----

WORKER_API int WorkerSetWriterFileHandle(Document *doc, File *file)
{
    return run(doc, "SetWriterFileHandle", [&] {
        if (!file)
            throw InvalidParameter;
        if (!file->locked)
            throw FileNotLocked;
        doc->writer = file;
        doc->out.clear();
    });
}

static void append(Document *doc, const std::string &text)
{
    if (!doc->writer)
        throw FileNotLocked;
    doc->out += text;
}

// Replaces the file's content with what was written since SetWriterFileHandle.
static void store(Document *doc)
{
    if (!doc->writer)
        throw FileNotLocked;
    int fd = doc->writer->fd;
    if (ftruncate(fd, 0) != 0 || pwrite(fd, doc->out.data(), doc->out.size(), 0) != (ssize_t)doc->out.size())
        throw WriteError;
    fsync(fd);
}

static std::string item(const char *element, const char16_t *type, const char16_t *content)
{
    return std::string("<") + element + attribute("type", type) + attribute("content", content) + "/>\n";
}

#define WRITE(name, text) \
    WORKER_API int Worker##name(Document *doc) { return run(doc, #name, [&] { append(doc, text); }); }
#define WRITE_ITEM(name, element) \
    WORKER_API int Worker##name(Document *doc, const char16_t *type, const char16_t *content) \
    { \
        return run(doc, #name, [&] { append(doc, item(element, type, content)); }); \
    }

WORKER_API int WorkerBeginFormSetFile(Document *doc, const char16_t *name)
{
    return run(doc, "BeginFormSetFile", [&] {
        append(doc, std::string("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<FormSet version=\"") + FileVersion + "\"" + attribute("name", name) + ">\n");
    });
}

WORKER_API int WorkerEndFormSetFile(Document *doc)
{
    return run(doc, "EndFormSetFile", [&] {
        append(doc, "</FormSet>\n");
        store(doc);
    });
}

WRITE(BeginFormSetFormDefinitionCollection, "")
WRITE(EndFormSetFormDefinitionCollection, "")
WRITE(BeginFormSetOperationCollection, "")
WRITE(EndFormSetOperationCollection, "")
WRITE(BeginFormSetOtherDataItemCollection, "")
WRITE(EndFormSetOtherDataItemCollection, "")
WRITE_ITEM(WriteFormSetOperation, "Operation")
WRITE_ITEM(WriteFormSetIdentification, "Identification")
WRITE_ITEM(WriteFormSetOtherDataItem, "OtherDataItem")

WORKER_API int WorkerWriteFormSetFormDefinition(Document *doc, const char16_t *file)
{
    return run(doc, "WriteFormSetFormDefinition", [&] { append(doc, "<FormDefinition" + attribute("file", file) + "/>\n"); });
}

WORKER_API int WorkerBeginFormFile(Document *doc, const char16_t *name)
{
    return run(doc, "BeginFormFile", [&] {
        append(doc, std::string("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<FormDefinition version=\"") + FileVersion + "\"" + attribute("name", name) + ">\n");
    });
}

WORKER_API int WorkerEndFormFile(Document *doc)
{
    return run(doc, "EndFormFile", [&] {
        append(doc, "</FormDefinition>\n");
        store(doc);
    });
}

WORKER_API int WorkerBeginFormField(Document *doc, const char16_t *name, int x, int y, int width, int height)
{
    return run(doc, "BeginFormField", [&] {
        append(doc, "<Field" + attribute("name", name) + attribute("x", x) + attribute("y", y) + attribute("width", width) + attribute("height", height) + ">\n");
    });
}

WRITE(EndFormField, "</Field>\n")
WRITE(BeginFormFieldCollection, "")
WRITE(EndFormFieldCollection, "")
WRITE(BeginFormFieldOperationCollection, "")
WRITE(EndFormFieldOperationCollection, "")
WRITE(BeginFormFieldOtherDataItemCollection, "")
WRITE(EndFormFieldOtherDataItemCollection, "")
WRITE(BeginFormTemplateImageCollection, "")
WRITE(EndFormTemplateImageCollection, "")
WRITE(BeginFormOperationCollection, "")
WRITE(EndFormOperationCollection, "")
WRITE(BeginFormOtherDataItemCollection, "")
WRITE(EndFormOtherDataItemCollection, "")
WRITE_ITEM(WriteFormFieldConstruction, "Construction")
WRITE_ITEM(WriteFormFieldOperation, "Operation")
WRITE_ITEM(WriteFormFieldOtherDataItem, "OtherDataItem")
WRITE_ITEM(WriteFormOperation, "Operation")
WRITE_ITEM(WriteFormOtherDataItem, "OtherDataItem")

// The image bytes are kept as hex digits.
WORKER_API int WorkerWriteFormTemplateImage(Document *doc, const char16_t *type, const uint8_t *data, int length, int width, int height, float xdpi, float ydpi)
{
    return run(doc, "WriteFormTemplateImage", [&] {
        std::string hex;
        static const char digits[] = "0123456789abcdef";
        for (int i = 0; i < length; i++)
            hex += {digits[data[i] >> 4], digits[data[i] & 15]};
        append(doc, "<TemplateImage" + attribute("type", type) + attribute("width", width) + attribute("height", height) +
            attribute("xdpi", xdpi) + attribute("ydpi", ydpi) + " data=\"" + hex + "\"/>\n");
    });
}

// A name for a new form definition file beside the form set: prefix, a number, suffix, neither
// present on disk nor handed out before. The name stays owned by the document.
WORKER_API int WorkerCreateNewFormDefinitionFile(Document *doc, const char16_t *setFile, const char16_t *prefix, const char16_t *suffix, const char16_t **name)
{
    return run(doc, "CreateNewFormDefinitionFile", [&] {
        std::string set = toUtf8(setFile);
        size_t slash = set.rfind('/');
        std::string folder = slash == std::string::npos ? std::string() : set.substr(0, slash + 1);
        for (int n = 1;; n++) {
            std::string candidate = toUtf8(prefix) + std::to_string(n) + toUtf8(suffix);
            if (access((folder + candidate).c_str(), F_OK) != 0 && doc->newNames.insert(candidate).second) {
                doc->newName = toUtf16(candidate);
                *name = doc->newName.c_str();
                return;
            }
        }
    });
}

// ---- template images ----

static void exportImport(const Raster &r, uint8_t **data, int *length, int *width, int *height, float *xdpi, float *ydpi)
{
    std::vector<uint8_t> compressed = compress(r);
    *data = (uint8_t *)malloc(compressed.size());
    memcpy(*data, compressed.data(), compressed.size());
    *length = (int)compressed.size();
    *width = r.width;
    *height = r.height;
    *xdpi = r.xdpi;
    *ydpi = r.ydpi;
}

WORKER_API int WorkerImportFromImage(Document *doc, uint8_t **data, int *length, int *width, int *height, float *xdpi, float *ydpi, const PageInfo *info, const uint32_t *palette)
{
    return run(doc, "ImportFromImage", [&] { exportImport(fromPageInfo(info, palette), data, length, width, height, xdpi, ydpi); });
}

WORKER_API int WorkerImportFromHbitmap(Document *doc, uint8_t **data, int *length, int *width, int *height, float *xdpi, float *ydpi, GpBitmap *bitmap)
{
    return run(doc, "ImportFromHbitmap", [&] { exportImport(fromBitmap(bitmap), data, length, width, height, xdpi, ydpi); });
}

WORKER_API int WorkerImportFromHdib(Document *doc, uint8_t **data, int *length, int *width, int *height, float *xdpi, float *ydpi, uintptr_t hdib)
{
    return run(doc, "ImportFromHdib", [&] { exportImport(fromHdib(hdib), data, length, width, height, xdpi, ydpi); });
}

WORKER_API void WorkerDeleteNativeMemory(Document *doc, uint8_t *data) { free(data); }

WORKER_API int WorkerExportToHbitmap(Document *doc, const uint8_t *data, int length, GpBitmap **bitmap)
{
    return run(doc, "ExportToHbitmap", [&] { *bitmap = toBitmap(decompress(data, length)); });
}

WORKER_API int WorkerExportToHdib(Document *doc, const uint8_t *data, int length, uintptr_t *hdib)
{
    return run(doc, "ExportToHdib", [&] { *hdib = toHdib(decompress(data, length)); });
}

WORKER_API int WorkerGetCropRectangleFromImage(Document *doc, const PageInfo *info, const uint32_t *palette, GpBitmap **out, int x, int y, int width, int height)
{
    return run(doc, "GetCropRectangleFromImage", [&] { *out = toBitmap(crop(fromPageInfo(info, palette), x, y, width, height)); });
}

WORKER_API int WorkerGetCropRectangleFromHbitmap(Document *doc, GpBitmap *bitmap, GpBitmap **out, int x, int y, int width, int height)
{
    return run(doc, "GetCropRectangleFromHbitmap", [&] { *out = toBitmap(crop(fromBitmap(bitmap), x, y, width, height)); });
}

WORKER_API int WorkerGetCropRectangleFromHdib(Document *doc, uintptr_t hdib, uintptr_t *out, int x, int y, int width, int height)
{
    return run(doc, "GetCropRectangleFromHdib", [&] { *out = toHdib(crop(fromHdib(hdib), x, y, width, height)); });
}
