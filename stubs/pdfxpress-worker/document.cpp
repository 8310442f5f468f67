// Documents of the PDF worker stand-in: options, open, create, save, queries, pages, metadata.
#include "document.h"

#include <qpdf/Buffer.hh>
#include <qpdf/QPDFExc.hh>
#include <qpdf/QPDFPageObjectHelper.hh>
#include <qpdf/QPDFWriter.hh>
#include <qpdf/QUtil.hh>
#include <sys/stat.h>
#include <tuple>

QPDFObjectHandle Document::page(int index)
{
    std::vector<QPDFObjectHandle> all = pages();
    if (index < 0 || index >= (int)all.size())
        fail(SourceWorker, PageOutOfRange, "page " + std::to_string(index) + " is out of range");
    return all[index];
}

std::string serialize(QPDF &pdf, bool preserveEncryption)
{
    QPDFWriter writer(pdf);
    writer.setOutputMemory();
    writer.setPreserveEncryption(preserveEncryption);
    writer.write();
    std::shared_ptr<Buffer> buffer = writer.getBufferSharedPointer();
    return std::string((const char *)buffer->getBuffer(), buffer->getSize());
}

const std::string &Document::bytes(bool withAnnotations)
{
    int k = withAnnotations ? 1 : 0;
    if (renderRevision[k] != revision) {
        std::string plain = serialize(*pdf, false);
        if (!withAnnotations) {
            QPDF copy;
            copy.setSuppressWarnings(true);
            copy.processMemoryFile("render", plain.data(), plain.size());
            for (QPDFObjectHandle p : copy.getAllPages())
                if (p.hasKey("/Annots"))
                    p.removeKey("/Annots");
            plain = serialize(copy, false);
        }
        renderBytes[k] = plain;
        renderRevision[k] = revision;
    }
    return renderBytes[k];
}

QPDFObjectHandle pageResources(QPDFObjectHandle page)
{
    QPDFObjectHandle resources = QPDFPageObjectHelper(page).getAttribute("/Resources", true);
    if (!resources.isDictionary()) {
        resources = QPDFObjectHandle::newDictionary();
        page.replaceKey("/Resources", resources);
    }
    return resources;
}

static std::shared_ptr<Document> documentFor(int ref) { return getObject<Document>(ref); }

// ---- options ----

WORKER_API BOOL WorkerCreateDocumentOptions(int workspace, int *docOptRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerCreateDocumentOptions", err, [&] {
        workspaceFor(workspace, true);
        *docOptRef = addObject(std::make_shared<DocumentOptions>());
    });
}

WORKER_API BOOL WorkerReleaseDocumentOptions(int workspace, int docOptRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerReleaseDocumentOptions", err, [&] { releaseObject(docOptRef); });
}

#define OPTION(name, type, field) \
    WORKER_API BOOL Worker##name(int workspace, int ref, type value, ErrorInfo *err) \
    { \
        return guarded(workspace, "Worker" #name, err, [&] { getObject<DocumentOptions>(ref)->field = value; }); \
    }
OPTION(SetDocumentOptionsOpenRepair, int, repair)
OPTION(SetDocumentOptionsSaveLinearize, int, linearize)
OPTION(SetDocumentOptionsSaveOverwrite, int, overwrite)
OPTION(SetDocumentOptionsSaveCompress, int, compress)
OPTION(SetDocumentOptionsFileStorageMode, int, storage)
OPTION(SetDocumentOptionsFileMemoryHandle, uintptr_t, handle)

WORKER_API BOOL WorkerSetDocumentOptionsFilename(int workspace, int ref, const char16_t *filename, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetDocumentOptionsFilename", err, [&] {
        auto options = getObject<DocumentOptions>(ref);
        options->hasFilename = filename != nullptr;
        options->filename = filename ? filename : u"";
    });
}

WORKER_API BOOL WorkerSetDocumentOptionsPassword(int workspace, int ref, const char *password, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetDocumentOptionsPassword", err, [&] {
        getObject<DocumentOptions>(ref)->password = password ? password : "";
    });
}

// The buffer is copied at once: the caller does not keep it pinned.
WORKER_API BOOL WorkerSetDocumentOptionsFileMemoryBuffer(int workspace, int ref, const char *buffer, int size, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetDocumentOptionsFileMemoryBuffer", err, [&] {
        getObject<DocumentOptions>(ref)->buffer.assign(buffer, buffer ? size : 0);
    });
}

// ---- open, create, release ----

static std::string readFile(const std::string &path)
{
    FILE *f = fopen(path.c_str(), "rb");
    if (!f)
        fail(SourceLibrary, 1, "cannot open " + path);
    std::string data;
    char chunk[65536];
    size_t n;
    while ((n = fread(chunk, 1, sizeof chunk, f)) > 0)
        data.append(chunk, n);
    fclose(f);
    return data;
}

WORKER_API BOOL WorkerOpenDocument(int workspace, int *docInfoRef, int docOptRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerOpenDocument", err, [&] {
        workspaceFor(workspace, true);
        auto options = getObject<DocumentOptions>(docOptRef);
        auto doc = std::make_shared<Document>();
        if (options->storage == StorageBuffer)
            doc->source = options->buffer;
        else if (options->storage == StorageHandle) {
            const char *p = (const char *)GlobalLock(options->handle);
            if (!p)
                fail(SourceWorker, ParamOutOfRange, "invalid global memory handle");
            doc->source.assign(p, GlobalSize(options->handle));
            GlobalUnlock(options->handle);
        } else {
            doc->openedPath = toUtf8(options->filename.c_str());
            doc->source = readFile(doc->openedPath);
        }
        doc->password = options->password;
        doc->pdf = QPDF::create();
        doc->pdf->setSuppressWarnings(true);
        // Without repair a damaged file is refused; with it qpdf rebuilds what it can.
        doc->pdf->setAttemptRecovery(options->repair);
        try {
            doc->pdf->processMemoryFile(doc->openedPath.c_str(), doc->source.data(), doc->source.size(), options->password.c_str());
            doc->pdf->getAllPages();
        } catch (const QPDFExc &e) {
            if (e.getErrorCode() == qpdf_e_password)
                fail(SourcePDDoc, PDDocInvalidPassword, e.what());
            if (options->repair)
                fail(SourceCos, CosFileRepairFailed, e.what());
            fail(SourcePDDoc, PDDocDamagedFile, e.what());
        } catch (const std::exception &e) {
            if (options->repair)
                fail(SourceCos, CosFileRepairFailed, e.what());
            fail(SourcePDDoc, PDDocDamagedFile, e.what());
        }
        *docInfoRef = addObject(doc);
    });
}

WORKER_API BOOL WorkerCreateDocument(int workspace, int *docInfoRef, int docOptRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerCreateDocument", err, [&] {
        workspaceFor(workspace, true);
        getObject<DocumentOptions>(docOptRef);
        auto doc = std::make_shared<Document>();
        doc->pdf = QPDF::create();
        doc->pdf->emptyPDF();
        *docInfoRef = addObject(doc);
    });
}

WORKER_API BOOL WorkerReleaseDocumentInfo(int workspace, int docInfoRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerReleaseDocumentInfo", err, [&] { releaseObject(docInfoRef); });
}

// ---- queries ----

WORKER_API BOOL WorkerGetDocumentInfoPageCount(int workspace, int docInfoRef, int *count, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetDocumentInfoPageCount", err, [&] { *count = (int)documentFor(docInfoRef)->pages().size(); });
}

WORKER_API BOOL WorkerGetDocumentInfoLinearized(int workspace, int docInfoRef, int *linearized, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetDocumentInfoLinearized", err, [&] { *linearized = documentFor(docInfoRef)->pdf->isLinearized(); });
}

struct VersionInfo : Object {
    std::string text;
};

WORKER_API BOOL WorkerCreateDocumentVersionInfo(int workspace, int *ref, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerCreateDocumentVersionInfo", err, [&] { *ref = addObject(std::make_shared<VersionInfo>()); });
}

WORKER_API BOOL WorkerReleaseDocumentVersionInfo(int workspace, int ref, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerReleaseDocumentVersionInfo", err, [&] { releaseObject(ref); });
}

WORKER_API BOOL WorkerGetDocumentVersion(int workspace, int docInfoRef, int ref, const char **text, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetDocumentVersion", err, [&] {
        auto info = getObject<VersionInfo>(ref);
        info->text = documentFor(docInfoRef)->pdf->getPDFVersion();
        *text = info->text.c_str();
    });
}

// A portfolio's catalog holds a /Collection.
WORKER_API BOOL WorkerIsDocumentAPortfolio(int workspace, int docInfoRef, int *portfolio, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerIsDocumentAPortfolio", err, [&] { *portfolio = documentFor(docInfoRef)->pdf->getRoot().hasKey("/Collection"); });
}

// ---- save ----

struct CompressOptions : Object {
    bool removeMetadata = false, removeThumbnails = false;
};

struct SaveInfo : Object {
    std::string output;
    uintptr_t handle = 0;
};

CREATE_RELEASE(CompressOptions)

// Image recompression (JPEG, JBIG2, JPEG 2000, down-sampling) and font unembedding are beyond
// qpdf: those settings are taken and have no effect.
#define COMPRESS_SETTING(name, type) \
    WORKER_API BOOL Worker##name(int workspace, int ref, type, ErrorInfo *err) \
    { \
        return guarded(workspace, "Worker" #name, err, [&] { getObject<CompressOptions>(ref); }); \
    }
COMPRESS_SETTING(SetCompressOptionsFilenameOpened, const char *)
COMPRESS_SETTING(SetCompressOptionsJpegCompressionLevel, int)
COMPRESS_SETTING(SetCompressOptionsJbig2CompressionLevel, int)
COMPRESS_SETTING(SetCompressOptionsJPEG2000CompressionLevel, int)
COMPRESS_SETTING(SetCompressOptionsCompressWithJPEG2000, int)
COMPRESS_SETTING(SetCompressOptionsShouldDownSample, int)
COMPRESS_SETTING(SetCompressOptionsShouldUnembedStandardFonts, int)

WORKER_API BOOL WorkerSetCompressOptionsRemoveMetadata(int workspace, int ref, int value, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetCompressOptionsRemoveMetadata", err, [&] { getObject<CompressOptions>(ref)->removeMetadata = value; });
}

WORKER_API BOOL WorkerSetCompressOptionsRemoveThumbnails(int workspace, int ref, int value, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetCompressOptionsRemoveThumbnails", err, [&] { getObject<CompressOptions>(ref)->removeThumbnails = value; });
}

// Writes the document as the options ask: compressed streams and object streams, without
// metadata or thumbnails, linearized; a PDF/A document as its version, with no object streams.
// What is left out of the file is put back in the open document once it is written.
static std::string saveBytes(Document &doc, DocumentOptions &options, CompressOptions *compress)
{
    struct LeftOut {
        std::vector<std::tuple<QPDFObjectHandle, std::string, QPDFObjectHandle>> keys;
        void take(QPDFObjectHandle owner, const std::string &key)
        {
            if (owner.hasKey(key))
                keys.emplace_back(owner, key, owner.getKey(key));
            owner.removeKey(key);
        }
        ~LeftOut()
        {
            for (auto &k : keys)
                std::get<0>(k).replaceKey(std::get<1>(k), std::get<2>(k));
        }
    } leftOut;
    if (compress && options.compress) {
        if (compress->removeMetadata) {
            leftOut.take(doc.pdf->getTrailer(), "/Info");
            leftOut.take(doc.pdf->getRoot(), "/Metadata");
        }
        if (compress->removeThumbnails)
            for (QPDFObjectHandle p : doc.pages())
                leftOut.take(p, "/Thumb");
    }
    QPDFWriter writer(*doc.pdf);
    writer.setOutputMemory();
    if (options.compress) {
        writer.setCompressStreams(true);
        writer.setObjectStreamMode(qpdf_o_generate);
    }
    writer.setLinearization(options.linearize);
    if (!doc.version.empty()) {
        writer.setObjectStreamMode(qpdf_o_disable);
        writer.forcePDFVersion(doc.version);
    }
    applySecurity(doc, writer);
    writer.write();
    std::shared_ptr<Buffer> buffer = writer.getBufferSharedPointer();
    return std::string((const char *)buffer->getBuffer(), buffer->getSize());
}

WORKER_API BOOL WorkerSaveDocument(int workspace, int docInfoRef, int docOptRef, int compressOptRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSaveDocument", err, [&] {
        auto doc = documentFor(docInfoRef);
        auto options = getObject<DocumentOptions>(docOptRef);
        auto compress = compressOptRef ? getObject<CompressOptions>(compressOptRef) : nullptr;
        // No file name saves back to the file the document was opened from.
        std::string path = options->hasFilename ? toUtf8(options->filename.c_str()) : doc->openedPath;
        if (path.empty())
            fail(SourceWorker, ParamOutOfRange, "no file name to save to");
        struct stat st;
        if (!options->overwrite && stat(path.c_str(), &st) == 0)
            fail(SourceLibrary, 1, "the file " + path + " exists and may not be overwritten");
        std::string output = saveBytes(*doc, *options, compress.get());
        FILE *f = fopen(path.c_str(), "wb");
        if (!f || fwrite(output.data(), 1, output.size(), f) != output.size()) {
            if (f)
                fclose(f);
            fail(SourceLibrary, 1, "cannot write " + path);
        }
        fclose(f);
    });
}

WORKER_API BOOL WorkerSaveDocumentEx(int workspace, int docInfoRef, int docOptRef, int compressOptRef, int *saveInfoRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSaveDocumentEx", err, [&] {
        auto doc = documentFor(docInfoRef);
        auto options = getObject<DocumentOptions>(docOptRef);
        auto compress = compressOptRef ? getObject<CompressOptions>(compressOptRef) : nullptr;
        auto info = std::make_shared<SaveInfo>();
        info->output = saveBytes(*doc, *options, compress.get());
        if (options->storage == StorageHandle) {
            // The handle belongs to the caller, and outlives the save info.
            info->handle = GlobalAlloc(0x42, info->output.size());
            memcpy(GlobalLock(info->handle), info->output.data(), info->output.size());
            GlobalUnlock(info->handle);
        }
        *saveInfoRef = addObject(info);
    });
}

WORKER_API BOOL WorkerReleaseSaveDocumentInfo(int workspace, int ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerReleaseSaveDocumentInfo", err, [&] { releaseObject(ref); });
}

WORKER_API BOOL WorkerGetSaveDocumentInfoOutputMemoryBuffer(int workspace, int ref, const char **buffer, int *size, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetSaveDocumentInfoOutputMemoryBuffer", err, [&] {
        auto info = getObject<SaveInfo>(ref);
        *buffer = info->output.data();
        *size = (int)info->output.size();
    });
}

WORKER_API BOOL WorkerGetSaveDocumentInfoOutputMemoryHandle(int workspace, int ref, uintptr_t *handle, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetSaveDocumentInfoOutputMemoryHandle", err, [&] { *handle = getObject<SaveInfo>(ref)->handle; });
}

// ---- pages ----

struct PageOptions : Object {
    double media[4] = {0, 0, 612, 792};
    double clip[4] = {0, 0, 0, 0};
};

CREATE_RELEASE(PageOptions)

WORKER_API BOOL WorkerSetPageOptionsMediaRect(int workspace, int ref, double x, double y, double w, double h, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetPageOptionsMediaRect", err, [&] {
        auto options = getObject<PageOptions>(ref);
        double r[4] = {x, y, w, h};
        std::copy(r, r + 4, options->media);
    });
}

WORKER_API BOOL WorkerSetPageOptionsClipRect(int workspace, int ref, double x, double y, double w, double h, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetPageOptionsClipRect", err, [&] {
        auto options = getObject<PageOptions>(ref);
        double r[4] = {x, y, w, h};
        std::copy(r, r + 4, options->clip);
    });
}

static int openPage(int docInfoRef, int index, bool rotatedCropped)
{
    auto page = std::make_shared<Page>();
    page->document = documentFor(docInfoRef);
    page->document->page(index);
    page->index = index;
    page->rotatedCropped = rotatedCropped;
    return addObject(page);
}

WORKER_API BOOL WorkerOpenPage(int workspace, int docInfoRef, int index, int pageOptRef, int *pageRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerOpenPage", err, [&] { *pageRef = openPage(docInfoRef, index, false); });
}

WORKER_API BOOL WorkerOpenPageEx(int workspace, int docInfoRef, int index, int coordinateSystem, int *pageRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerOpenPageEx", err, [&] { *pageRef = openPage(docInfoRef, index, coordinateSystem == 1); });
}

WORKER_API BOOL WorkerReleasePageInfo(int workspace, int ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerReleasePageInfo", err, [&] { releaseObject(ref); });
}

// A new empty page at the index given, with the media box (x, y, width, height) of the options
// and their clip box when it has a size.
WORKER_API BOOL WorkerCreatePage(int workspace, int docInfoRef, int index, int pageOptRef, int *pageRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerCreatePage", err, [&] {
        auto doc = documentFor(docInfoRef);
        auto options = getObject<PageOptions>(pageOptRef);
        std::vector<QPDFObjectHandle> pages = doc->pages();
        if (index < 0 || index > (int)pages.size())
            fail(SourceWorker, PageOutOfRange, "page " + std::to_string(index) + " is out of range");
        auto box = [](const double *r) {
            return QPDFObjectHandle::newFromRectangle(QPDFObjectHandle::Rectangle(r[0], r[1], r[0] + r[2], r[1] + r[3]));
        };
        QPDFObjectHandle page = QPDFObjectHandle::newDictionary();
        page.replaceKey("/Type", QPDFObjectHandle::newName("/Page"));
        page.replaceKey("/MediaBox", box(options->media));
        if (options->clip[2] > 0 && options->clip[3] > 0)
            page.replaceKey("/CropBox", box(options->clip));
        page.replaceKey("/Resources", QPDFObjectHandle::newDictionary());
        page.replaceKey("/Contents", QPDFObjectHandle::newStream(doc->pdf.get(), ""));
        page = doc->pdf->makeIndirectObject(page);
        if (index == (int)pages.size())
            doc->pdf->addPage(page, false);
        else
            doc->pdf->addPageAt(page, true, pages[index]);
        doc->edited();
        *pageRef = openPage(docInfoRef, index, false);
    });
}

WORKER_API BOOL WorkerDeletePage(int workspace, int docInfoRef, int index, ErrorInfo *err)
{
    return guarded(workspace, "WorkerDeletePage", err, [&] {
        auto doc = documentFor(docInfoRef);
        doc->pdf->removePage(doc->page(index));
        doc->edited();
    });
}

struct MovePagesOptions : Object {
    int document = 0, page = 0, after = -1;
};

CREATE_RELEASE(MovePagesOptions)

WORKER_API BOOL WorkerSetMovePageOptionsSourceDocument(int workspace, int ref, int value, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetMovePageOptionsSourceDocument", err, [&] { getObject<MovePagesOptions>(ref)->document = value; });
}

WORKER_API BOOL WorkerSetMovePageOptionsPageNumber(int workspace, int ref, int value, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetMovePageOptionsPageNumber", err, [&] { getObject<MovePagesOptions>(ref)->page = value; });
}

WORKER_API BOOL WorkerSetMovePageOptionsMoveToAfterPage(int workspace, int ref, int value, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetMovePageOptionsMoveToAfterPage", err, [&] { getObject<MovePagesOptions>(ref)->after = value; });
}

// Moves a page so that it follows the page "after" of the order without it (-1: to the front),
// which puts it at index after + 1.
WORKER_API BOOL WorkerMovePage(int workspace, int ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerMovePage", err, [&] {
        auto options = getObject<MovePagesOptions>(ref);
        auto doc = documentFor(options->document);
        QPDFObjectHandle page = doc->page(options->page);
        int count = (int)doc->pages().size();
        if (options->after < -1 || options->after >= count - 1)
            fail(SourceWorker, PageOutOfRange, "page " + std::to_string(options->after) + " is out of range");
        doc->pdf->removePage(page);
        if (options->after < 0)
            doc->pdf->addPage(page, true);
        else
            doc->pdf->addPageAt(page, false, doc->page(options->after));
        doc->edited();
    });
}

// ---- page info ----

static double userUnit(QPDFObjectHandle page)
{
    QPDFObjectHandle unit = page.getKey("/UserUnit");
    return unit.isNumber() ? unit.getNumericValue() : 1.0;
}

static int rotation(QPDFObjectHandle page)
{
    QPDFObjectHandle rotate = QPDFPageObjectHelper(page).getAttribute("/Rotate", false);
    int angle = rotate.isInteger() ? (int)rotate.getIntValue() : 0;
    return ((angle % 360) + 360) % 360;
}

// A box as x, y, width, height; in the rotated cropped user space it is taken relative to the
// crop box, turned with the page and scaled by /UserUnit.
static void pageBox(Page &page, bool media, double *x, double *y, double *w, double *h)
{
    QPDFObjectHandle p = page.object();
    QPDFPageObjectHelper helper(p);
    QPDFObjectHandle::Rectangle r = (media ? helper.getMediaBox() : helper.getCropBox()).getArrayAsRectangle();
    *x = r.llx;
    *y = r.lly;
    *w = r.urx - r.llx;
    *h = r.ury - r.lly;
    if (!page.rotatedCropped)
        return;
    QPDFObjectHandle::Rectangle crop = helper.getCropBox().getArrayAsRectangle();
    double unit = userUnit(p);
    *x = (*x - crop.llx) * unit;
    *y = (*y - crop.lly) * unit;
    *w *= unit;
    *h *= unit;
    double cw = (crop.urx - crop.llx) * unit, ch = (crop.ury - crop.lly) * unit;
    double nx = *x, ny = *y, nw = *w, nh = *h;
    switch (rotation(p)) {
    case 90: nx = *y; ny = cw - *x - *w; nw = *h; nh = *w; break;
    case 180: nx = cw - *x - *w; ny = ch - *y - *h; break;
    case 270: nx = ch - *y - *h; ny = *x; nw = *h; nh = *w; break;
    }
    *x = nx;
    *y = ny;
    *w = nw;
    *h = nh;
}

WORKER_API BOOL WorkerGetPageInfoMediaRect(int workspace, int ref, double *x, double *y, double *w, double *h, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetPageInfoMediaRect", err, [&] { pageBox(*getObject<Page>(ref), true, x, y, w, h); });
}

WORKER_API BOOL WorkerGetPageInfoClipRect(int workspace, int ref, double *x, double *y, double *w, double *h, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetPageInfoClipRect", err, [&] { pageBox(*getObject<Page>(ref), false, x, y, w, h); });
}

// 0, 90, 180 or 270; -1 for any other angle.
WORKER_API BOOL WorkerGetPageInfoRotated(int workspace, int ref, int *angle, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetPageInfoRotated", err, [&] {
        int a = rotation(getObject<Page>(ref)->object());
        *angle = a % 90 == 0 ? a : -1;
    });
}

// Units per inch: 72 divided by /UserUnit in the page's own space, 72 once /UserUnit is applied.
WORKER_API BOOL WorkerGetPageInfoUserSpaceResolution(int workspace, int ref, double *dpi, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetPageInfoUserSpaceResolution", err, [&] {
        auto page = getObject<Page>(ref);
        *dpi = page->rotatedCropped ? 72.0 : 72.0 / userUnit(page->object());
    });
}

WORKER_API BOOL WorkerRotatePage(int workspace, int ref, int angle, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerRotatePage", err, [&] {
        auto page = getObject<Page>(ref);
        QPDFPageObjectHelper(page->object()).rotatePage(angle, false);
        page->document->edited();
    });
}

// True when the page paints in DeviceGray only: no colour operator or colour space of another
// space in its content, and no image of another colour space.
struct GrayCheck : QPDFObjectHandle::ParserCallbacks {
    bool gray = true;
    std::vector<QPDFObjectHandle> operands;

    void handleObject(QPDFObjectHandle object) override
    {
        if (!object.isOperator()) {
            operands.push_back(object);
            return;
        }
        std::string op = object.getOperatorValue();
        if (op == "rg" || op == "RG" || op == "k" || op == "K")
            gray = false;
        else if ((op == "cs" || op == "CS") && !(operands.size() == 1 && operands[0].isName() && operands[0].getName() == "/DeviceGray"))
            gray = false;
        operands.clear();
    }
    void handleEOF() override {}
};

WORKER_API BOOL WorkerIsStrictlyDeviceGray(int workspace, int ref, int *gray, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerIsStrictlyDeviceGray", err, [&] {
        QPDFPageObjectHelper page(getObject<Page>(ref)->object());
        GrayCheck check;
        page.parseContents(&check);
        for (auto &image : page.getImages()) {
            QPDFObjectHandle dict = image.second.getDict();
            QPDFObjectHandle space = dict.getKey("/ColorSpace");
            if (!dict.getKey("/ImageMask").isBool() && !(space.isName() && space.getName() == "/DeviceGray"))
                check.gray = false;
        }
        *gray = check.gray;
    });
}

// ---- metadata (the document information dictionary) ----

struct Metadata : Object {
    std::shared_ptr<Document> document;
    std::vector<std::u16string> keys;
    std::u16string value;
};

WORKER_API BOOL WorkerCreateMetadataInfoContent(int workspace, int *ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerCreateMetadataInfoContent", err, [&] { *ref = addObject(std::make_shared<Metadata>()); });
}

WORKER_API BOOL WorkerReleaseMetadataInfoContent(int workspace, int ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerReleaseMetadataInfoContent", err, [&] { releaseObject(ref); });
}

WORKER_API BOOL WorkerSetMetadataInfoDocument(int workspace, int ref, int docInfoRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetMetadataInfoDocument", err, [&] { getObject<Metadata>(ref)->document = documentFor(docInfoRef); });
}

static QPDFObjectHandle info(Metadata &m)
{
    if (!m.document)
        fail(SourceWorker, ParamOutOfRange, "the metadata has no document");
    return m.document->pdf->getTrailer().getKey("/Info");
}

// Takes the keys the information dictionary holds now.
WORKER_API BOOL WorkerInitializeMetadataInfoContent(int workspace, int ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerInitializeMetadataInfoContent", err, [&] {
        auto m = getObject<Metadata>(ref);
        m->keys.clear();
        QPDFObjectHandle dict = info(*m);
        if (dict.isDictionary())
            for (const std::string &key : dict.getKeys())
                m->keys.push_back(toUtf16(key.substr(1)));
    });
}

WORKER_API BOOL WorkerGetMetadataInfoItemCount(int workspace, int ref, int *count, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetMetadataInfoItemCount", err, [&] { *count = (int)getObject<Metadata>(ref)->keys.size(); });
}

WORKER_API BOOL WorkerGetMetadataInfoItemName(int workspace, int ref, int index, const char16_t **name, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetMetadataInfoItemName", err, [&] {
        auto m = getObject<Metadata>(ref);
        if (index < 0 || index >= (int)m->keys.size())
            fail(SourceWorker, ParamOutOfRange, "no metadata item " + std::to_string(index));
        *name = m->keys[index].c_str();
    });
}

// A key the dictionary lacks gives null, or an error when asked for.
WORKER_API BOOL WorkerGetMetadataInfoItemValue(int workspace, int ref, const char16_t *key, const char16_t **value, int errorOnInvalidKey, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetMetadataInfoItemValue", err, [&] {
        auto m = getObject<Metadata>(ref);
        QPDFObjectHandle dict = info(*m);
        std::string name = "/" + toUtf8(key);
        *value = nullptr;
        if (!dict.isDictionary() || !dict.hasKey(name)) {
            if (errorOnInvalidKey)
                fail(SourceWorker, ParamOutOfRange, "no metadata item " + name);
            return;
        }
        QPDFObjectHandle item = dict.getKey(name);
        m->value = toUtf16(item.isString() ? item.getUTF8Value() : item.isName() ? item.getName().substr(1) : item.unparse());
        *value = m->value.c_str();
    });
}

WORKER_API BOOL WorkerSetMetadataInfoItemValue(int workspace, int ref, const char16_t *key, const char16_t *value, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetMetadataInfoItemValue", err, [&] {
        auto m = getObject<Metadata>(ref);
        QPDF &pdf = *m->document->pdf;
        QPDFObjectHandle dict = pdf.getTrailer().getKey("/Info");
        if (!dict.isDictionary()) {
            dict = pdf.makeIndirectObject(QPDFObjectHandle::newDictionary());
            pdf.getTrailer().replaceKey("/Info", dict);
        }
        std::string name = "/" + toUtf8(key);
        if (value)
            dict.replaceKey(name, QPDFObjectHandle::newUnicodeString(toUtf8(value)));
        else
            dict.removeKey(name);
        m->document->edited();
    });
}
