// Inserting pages of one document into another (or into itself) in the PDF worker stand-in, with
// the source's bookmarks, article threads and document information as asked.
#include "document.h"

#include <qpdf/QPDFPageObjectHelper.hh>

typedef int (*CancelProc)(void *instance);

struct InsertPagesOptions : Object {
    int target = 0, source = 0, after = -1, start = 0, count = -1;
    bool bookmarks = true, threads = false, data = false;
    CancelProc cancel = nullptr;
};

CREATE_RELEASE(InsertPagesOptions)

#define INSERT_OPTION(name, type, field) \
    WORKER_API BOOL WorkerSetInsertPageOptions##name(int workspace, int ref, type value, ErrorInfo *err) \
    { \
        return guarded(workspace, "WorkerSetInsertPageOptions" #name, err, [&] { getObject<InsertPagesOptions>(ref)->field = value; }); \
    }
INSERT_OPTION(TargetDocument, int, target)
INSERT_OPTION(SourceDocument, int, source)
INSERT_OPTION(AfterPageNumber, int, after)
INSERT_OPTION(SourceStartPage, int, start)
INSERT_OPTION(SourceNumberOfPages, int, count)
INSERT_OPTION(IncludeBookmarks, int, bookmarks)
INSERT_OPTION(IncludeArticleThreads, int, threads)
INSERT_OPTION(IncludeDocumentData, int, data)
INSERT_OPTION(CancelProc, CancelProc, cancel)

// Copies the source pages (from the start page, the number given or to the end) to follow the
// target's page "after" (-1: to the front). The cancel procedure is asked before each page; when it
// answers true, the pages copied so far stay and canceled is set.
WORKER_API BOOL WorkerInsertPages(int workspace, int ref, int *canceled, ErrorInfo *err)
{
    return guarded(workspace, "WorkerInsertPages", err, [&] {
        auto o = getObject<InsertPagesOptions>(ref);
        auto target = getObject<Document>(o->target);
        auto source = getObject<Document>(o->source);
        std::vector<QPDFObjectHandle> sourcePages = source->pages();
        int count = o->count < 0 ? (int)sourcePages.size() - o->start : o->count;
        if (o->start < 0 || count < 0 || o->start + count > (int)sourcePages.size())
            fail(SourceWorker, PageOutOfRange, "the source pages are out of range");
        int targetCount = (int)target->pages().size();
        if (o->after < -1 || o->after >= targetCount)
            fail(SourceWorker, PageOutOfRange, "page " + std::to_string(o->after) + " is out of range");
        *canceled = 0;
        std::map<QPDFObjGen, QPDFObjectHandle> copied;
        QPDFObjectHandle anchor = o->after >= 0 ? target->page(o->after) : QPDFObjectHandle();
        for (int i = 0; i < count; i++) {
            if (o->cancel && o->cancel(nullptr)) {
                *canceled = 1;
                break;
            }
            QPDFObjectHandle page = sourcePages[o->start + i];
            QPDFObjectHandle copy = source == target ? QPDFPageObjectHelper(page).shallowCopyPage().getObjectHandle() : page;
            if (anchor.isInitialized())
                target->pdf->addPageAt(copy, false, anchor);
            else
                target->pdf->addPage(copy, true);
            anchor = target->page(o->after + 1 + i);
            copied[page.getObjGen()] = anchor;
        }
        if (o->bookmarks && !copied.empty())
            copyBookmarks(*target, *source, copied);
        if (o->threads && source != target) {
            // Threads whose beads lie on copied pages; qpdf maps the beads' pages to the copies.
            QPDFObjectHandle threads = source->pdf->getRoot().getKey("/Threads");
            if (threads.isArray()) {
                QPDFObjectHandle mine = target->pdf->getRoot().getKey("/Threads");
                if (!mine.isArray()) {
                    mine = QPDFObjectHandle::newArray();
                    target->pdf->getRoot().replaceKey("/Threads", mine);
                }
                for (QPDFObjectHandle thread : threads.getArrayAsVector()) {
                    QPDFObjectHandle bead = thread.getKey("/F");
                    if (bead.isDictionary() && copied.count(bead.getKey("/P").getObjGen()))
                        mine.appendItem(target->pdf->copyForeignObject(thread));
                }
            }
        }
        if (o->data && source != target) {
            // The information entries the target does not have yet.
            QPDFObjectHandle info = source->pdf->getTrailer().getKey("/Info");
            if (info.isDictionary()) {
                QPDFObjectHandle mine = target->pdf->getTrailer().getKey("/Info");
                if (!mine.isDictionary()) {
                    mine = target->pdf->makeIndirectObject(QPDFObjectHandle::newDictionary());
                    target->pdf->getTrailer().replaceKey("/Info", mine);
                }
                for (const std::string &key : info.getKeys())
                    if (!mine.hasKey(key) && !info.getKey(key).isIndirect())
                        mine.replaceKey(key, info.getKey(key).shallowCopy());
            }
        }
        target->edited();
    });
}
