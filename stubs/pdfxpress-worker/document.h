// Documents and pages of the PDF worker stand-in, shared by the parts that work on them.
#pragma once

#include "worker.h"

#include <qpdf/QPDF.hh>
#include <qpdf/QPDFObjectHandle.hh>
#include <vector>

// The Win32 stand-in's global memory.
extern "C" uintptr_t GlobalAlloc(unsigned flags, size_t size);
extern "C" void *GlobalLock(uintptr_t handle);
extern "C" int GlobalUnlock(uintptr_t handle);
extern "C" size_t GlobalSize(uintptr_t handle);
extern "C" uintptr_t GlobalFree(uintptr_t handle);

enum StorageMode { StorageFile, StorageBuffer, StorageHandle };

// Security to give a document's next save: passwords, encryption method (0 RC4 40-bit, 1 and 2
// RC4 128-bit, 3 AES 128-bit, 4 AES 256-bit) and the permission bits of /P.
struct SecuritySettings {
    std::string owner, user;
    int method = 0;
    int permissions = -4;
};

struct Document : Object {
    std::shared_ptr<QPDF> pdf;
    // The bytes qpdf reads from, kept for the document's life since qpdf reads them lazily.
    std::string source;
    std::string openedPath;
    std::string password;
    // Raised by every edit, so that what was derived from the content (a render) is made again.
    int revision = 0;
    std::string renderBytes[2];
    int renderRevision[2] = {-1, -1};

    // Set by AddSecurity or a change of the security read: the next save encrypts so. Cleared by
    // RemoveSecurity, after which saves are plain.
    std::shared_ptr<SecuritySettings> newSecurity;
    bool securityRemoved = false;
    // The PDF version a save writes, when one is needed (PDF/A-1 needs 1.4).
    std::string version;

    void edited() { revision++; }
    std::vector<QPDFObjectHandle> pages() { return pdf->getAllPages(); }
    QPDFObjectHandle page(int index);
    // The current content as a plain PDF (no encryption), with or without annotations.
    const std::string &bytes(bool withAnnotations);
};

struct DocumentOptions : Object {
    std::u16string filename;
    bool hasFilename = false;
    std::string password;
    bool repair = false, linearize = false, overwrite = true, compress = false;
    int storage = StorageFile;
    std::string buffer;
    uintptr_t handle = 0;
};

// A page as a view on its document: edits made through it stay after it is released.
struct Page : Object {
    std::shared_ptr<Document> document;
    int index;
    bool rotatedCropped = false;
    QPDFObjectHandle object() { return document->page(index); }
};

std::string serialize(QPDF &pdf, bool preserveEncryption);
// The page's own resource dictionary (an inherited one is copied to the page), made if missing.
QPDFObjectHandle pageResources(QPDFObjectHandle page);
class QPDFWriter;
void applySecurity(Document &doc, QPDFWriter &writer);

// Fonts for added text: the standard PDF font of a family (Monospace, SansSerif, Serif) and
// style, and the metrics of the installed font that stands for it (widths per 1000 of the size
// for WinAnsi codes 32-255, taken as the same Unicode characters).
enum { Monospace, SansSerif, Serif };
struct Metrics {
    double widths[256] = {};
    double ascent = 800, descent = 200;
};
Metrics metricsFor(int family, bool bold, bool italic);
std::string standardFont(int family, bool bold, bool italic);

// Adds to the target's outline copies of the source's items that lead to the copied pages (source
// page object -> the page it became in the target).
void copyBookmarks(Document &target, Document &source, const std::map<QPDFObjGen, QPDFObjectHandle> &pages);
