// Bookmarks (the outline) of the PDF worker stand-in: walking, reading and writing items, adding
// and removing them; and copying the items of inserted pages.
#include "document.h"

#include <cmath>

// An outline item of a document, or the outline itself (the root); a created context is an item
// in no outline yet.
struct BookmarkInfo : Object {
    std::shared_ptr<Document> document;
    QPDFObjectHandle item;
    std::u16string title;
};

// The settings AddBookmarkChild and AddBookmarkSibling give a new item.
struct BookmarkOptions : Object {
    std::u16string title;
    int page = 0, color = 0, style = 0, fit = 0;
    double zoom = 0, left = 0, top = 0, right = 0, bottom = 0;
    bool leftSet = false, topSet = false, rightSet = false, bottomSet = false;
};

static const char *fits[] = {"/XYZ", "/Fit", "/FitH", "/FitV", "/FitR", "/FitB", "/FitBH", "/FitBV"};

static QPDFObjectHandle outlines(Document &doc)
{
    QPDFObjectHandle root = doc.pdf->getRoot();
    if (!root.getKey("/Outlines").isDictionary())
        root.replaceKey("/Outlines", doc.pdf->makeIndirectObject(QPDFObjectHandle::parse("<< /Type /Outlines /Count 0 >>")));
    return root.getKey("/Outlines");
}

static std::shared_ptr<BookmarkInfo> bookmark(int ref)
{
    auto info = getObject<BookmarkInfo>(ref, NoBookmarkWithID);
    if (!info->item.isDictionary())
        fail(SourceWorker, NoBookmarkWithID, "no such bookmark");
    return info;
}

static int handOut(std::shared_ptr<Document> doc, QPDFObjectHandle item)
{
    auto info = std::make_shared<BookmarkInfo>();
    info->document = doc;
    info->item = item;
    return addObject(info);
}

// Counts the items below a node, sets each /Count (all items open) and returns the number.
static int recount(QPDFObjectHandle node)
{
    int count = 0;
    for (QPDFObjectHandle child = node.getKey("/First"); child.isDictionary(); child = child.getKey("/Next"))
        count += 1 + recount(child);
    if (count > 0 || node.hasKey("/Count"))
        node.replaceKey("/Count", QPDFObjectHandle::newInteger(count));
    if (count == 0 && node.hasKey("/Parent"))
        node.removeKey("/Count");
    return count;
}

// The destination of an item: its /Dest, or the /D of a GoTo action.
static QPDFObjectHandle destination(QPDFObjectHandle item)
{
    QPDFObjectHandle dest = item.getKey("/Dest");
    QPDFObjectHandle action = item.getKey("/A");
    if (!dest.isArray() && action.isDictionary() && action.getKey("/S").isNameAndEquals("/GoTo"))
        dest = action.getKey("/D");
    return dest;
}

static int pageIndex(Document &doc, QPDFObjectHandle page)
{
    std::vector<QPDFObjectHandle> pages = doc.pages();
    for (size_t i = 0; i < pages.size(); i++)
        if (pages[i].getObjGen() == page.getObjGen())
            return (int)i;
    return -1;
}

static double numberAt(QPDFObjectHandle dest, int index)
{
    return index < dest.getArrayNItems() && dest.getArrayItem(index).isNumber() ? dest.getArrayItem(index).getNumericValue() : 0;
}

// Writes a destination on the page given: the fit and its values, null for a value not set.
static void setDestination(Document &doc, QPDFObjectHandle item, int page, int fit, double zoom, const double *ltrb, const bool *set)
{
    if (fit < 0 || fit > 7)
        fail(SourceWorker, ParamOutOfRange, "unknown destination fit");
    QPDFObjectHandle dest = QPDFObjectHandle::newArray();
    dest.appendItem(doc.page(page));
    dest.appendItem(QPDFObjectHandle::newName(fits[fit]));
    auto value = [&](int i) { return set[i] ? QPDFObjectHandle::newReal(ltrb[i], 4) : QPDFObjectHandle::newNull(); };
    switch (fit) {
    case 0:
        dest.appendItem(value(0));
        dest.appendItem(value(1));
        dest.appendItem(zoom > 0 ? QPDFObjectHandle::newReal(zoom, 4) : QPDFObjectHandle::newNull());
        break;
    case 2:
    case 6:
        dest.appendItem(value(1));
        break;
    case 3:
    case 7:
        dest.appendItem(value(0));
        break;
    case 4:
        for (int i : {0, 3, 2, 1})
            dest.appendItem(QPDFObjectHandle::newReal(ltrb[i], 4));
        break;
    }
    item.removeKey("/A");
    item.replaceKey("/Dest", dest);
}

// The destination values of an item, in the order left, top, right, bottom, and its fit and zoom.
static void readDestination(QPDFObjectHandle item, int &fit, double &zoom, double *ltrb)
{
    QPDFObjectHandle dest = destination(item);
    fit = 0;
    zoom = 0;
    std::fill(ltrb, ltrb + 4, 0.0);
    if (!dest.isArray() || dest.getArrayNItems() < 2 || !dest.getArrayItem(1).isName())
        return;
    std::string kind = dest.getArrayItem(1).getName();
    for (int i = 0; i < 8; i++)
        if (kind == fits[i])
            fit = i;
    switch (fit) {
    case 0: ltrb[0] = numberAt(dest, 2); ltrb[1] = numberAt(dest, 3); zoom = numberAt(dest, 4); break;
    case 2: case 6: ltrb[1] = numberAt(dest, 2); break;
    case 3: case 7: ltrb[0] = numberAt(dest, 2); break;
    case 4: ltrb[0] = numberAt(dest, 2); ltrb[3] = numberAt(dest, 3); ltrb[2] = numberAt(dest, 4); ltrb[1] = numberAt(dest, 5); break;
    }
}

WORKER_API BOOL WorkerGetBookmarkRoot(int workspace, int docInfoRef, int *ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetBookmarkRoot", err, [&] {
        auto doc = getObject<Document>(docInfoRef);
        *ref = handOut(doc, outlines(*doc));
    });
}

WORKER_API BOOL WorkerGetBookmarkChild(int workspace, int parentRef, int *ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetBookmarkChild", err, [&] {
        auto parent = bookmark(parentRef);
        QPDFObjectHandle child = parent->item.getKey("/First");
        *ref = child.isDictionary() ? handOut(parent->document, child) : 0;
    });
}

WORKER_API BOOL WorkerGetBookmarkSibling(int workspace, int itemRef, int *ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetBookmarkSibling", err, [&] {
        auto item = bookmark(itemRef);
        QPDFObjectHandle next = item->item.getKey("/Next");
        *ref = next.isDictionary() ? handOut(item->document, next) : 0;
    });
}

WORKER_API BOOL WorkerCreateBookmarkContext(int workspace, int docInfoRef, int *ref, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerCreateBookmarkContext", err, [&] {
        auto doc = getObject<Document>(docInfoRef);
        *ref = handOut(doc, doc->pdf->makeIndirectObject(QPDFObjectHandle::newDictionary()));
    });
}

WORKER_API BOOL WorkerReleaseBookmarkInfo(int workspace, int ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerReleaseBookmarkInfo", err, [&] { releaseObject(ref); });
}

// An item is valid while the outline reaches it.
WORKER_API BOOL WorkerGetBookmarkInfoIsValid(int workspace, int ref, int *valid, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetBookmarkInfoIsValid", err, [&] {
        auto info = bookmark(ref);
        QPDFObjectHandle top = outlines(*info->document);
        QPDFObjectHandle node = info->item;
        while (node.isDictionary() && node.getObjGen() != top.getObjGen())
            node = node.getKey("/Parent");
        *valid = node.isDictionary();
    });
}

WORKER_API BOOL WorkerGetBookmarkInfoTitle(int workspace, int ref, const char16_t **title, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetBookmarkInfoTitle", err, [&] {
        auto info = bookmark(ref);
        QPDFObjectHandle t = info->item.getKey("/Title");
        info->title = toUtf16(t.isString() ? t.getUTF8Value() : "");
        *title = info->title.c_str();
    });
}

WORKER_API BOOL WorkerSetBookmarkInfoTitle(int workspace, int ref, const char16_t *title, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetBookmarkInfoTitle", err, [&] {
        auto info = bookmark(ref);
        info->item.replaceKey("/Title", QPDFObjectHandle::newUnicodeString(toUtf8(title)));
        info->document->edited();
    });
}

WORKER_API BOOL WorkerGetBookmarkInfoActionPageNumber(int workspace, int ref, int *page, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetBookmarkInfoActionPageNumber", err, [&] {
        auto info = bookmark(ref);
        QPDFObjectHandle dest = destination(info->item);
        *page = dest.isArray() && dest.getArrayNItems() > 0 ? pageIndex(*info->document, dest.getArrayItem(0)) : -1;
    });
}

// Keeps the item's fit and values, on another page.
WORKER_API BOOL WorkerSetBookmarkInfoActionPageNumber(int workspace, int ref, int page, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetBookmarkInfoActionPageNumber", err, [&] {
        auto info = bookmark(ref);
        int fit;
        double zoom, ltrb[4];
        readDestination(info->item, fit, zoom, ltrb);
        bool set[4] = {true, true, true, true};
        setDestination(*info->document, info->item, page, fit, zoom, ltrb, set);
        info->document->edited();
    });
}

// Colours go as 0x00BBGGRR.
WORKER_API BOOL WorkerGetBookmarkInfoColor(int workspace, int ref, int *color, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetBookmarkInfoColor", err, [&] {
        QPDFObjectHandle c = bookmark(ref)->item.getKey("/C");
        *color = 0;
        if (c.isArray() && c.getArrayNItems() == 3)
            for (int i = 0; i < 3; i++)
                *color |= (int)lround(c.getArrayItem(i).getNumericValue() * 255) << (8 * i);
    });
}

WORKER_API BOOL WorkerSetBookmarkInfoColor(int workspace, int ref, int color, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetBookmarkInfoColor", err, [&] {
        auto info = bookmark(ref);
        QPDFObjectHandle c = QPDFObjectHandle::newArray();
        for (int i = 0; i < 3; i++)
            c.appendItem(QPDFObjectHandle::newReal(((color >> (8 * i)) & 0xFF) / 255.0, 4));
        info->item.replaceKey("/C", c);
        info->document->edited();
    });
}

// Italic 1, bold 2, as the item's /F.
WORKER_API BOOL WorkerGetBookmarkInfoStyle(int workspace, int ref, int *style, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetBookmarkInfoStyle", err, [&] {
        QPDFObjectHandle f = bookmark(ref)->item.getKey("/F");
        *style = f.isInteger() ? (int)f.getIntValue() & 3 : 0;
    });
}

WORKER_API BOOL WorkerSetBookmarkInfoStyle(int workspace, int ref, int style, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetBookmarkInfoStyle", err, [&] {
        auto info = bookmark(ref);
        info->item.replaceKey("/F", QPDFObjectHandle::newInteger(style & 3));
        info->document->edited();
    });
}

WORKER_API BOOL WorkerGetBookmarkInfoDestinationFit(int workspace, int ref, int *fit, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetBookmarkInfoDestinationFit", err, [&] {
        double zoom, ltrb[4];
        readDestination(bookmark(ref)->item, *fit, zoom, ltrb);
    });
}

WORKER_API BOOL WorkerGetBookmarkInfoDestinationZoomFactor(int workspace, int ref, double *zoom, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetBookmarkInfoDestinationZoomFactor", err, [&] {
        int fit;
        double ltrb[4];
        readDestination(bookmark(ref)->item, fit, *zoom, ltrb);
    });
}

#define DESTINATION_VALUE(name, index) \
    WORKER_API BOOL WorkerGetBookmarkInfoDestination##name(int workspace, int ref, double *value, ErrorInfo *err, void *) \
    { \
        return guarded(workspace, "WorkerGetBookmarkInfoDestination" #name, err, [&] { \
            int fit; \
            double zoom, ltrb[4]; \
            readDestination(bookmark(ref)->item, fit, zoom, ltrb); \
            *value = ltrb[index]; \
        }); \
    }
DESTINATION_VALUE(Left, 0)
DESTINATION_VALUE(Top, 1)
DESTINATION_VALUE(Right, 2)
DESTINATION_VALUE(Bottom, 3)

// Changes one part of the item's destination (a value index 0-3, 4 the fit, 5 the zoom).
static void changeDestination(int ref, int part, double value)
{
    auto info = bookmark(ref);
    QPDFObjectHandle dest = destination(info->item);
    if (!dest.isArray() || dest.getArrayNItems() == 0)
        fail(SourceWorker, ParamOutOfRange, "the bookmark has no destination");
    int page = pageIndex(*info->document, dest.getArrayItem(0));
    int fit;
    double zoom, ltrb[4];
    readDestination(info->item, fit, zoom, ltrb);
    if (part < 4)
        ltrb[part] = value;
    else if (part == 4)
        fit = (int)value;
    else
        zoom = value;
    bool set[4] = {true, true, true, true};
    setDestination(*info->document, info->item, page, fit, zoom, ltrb, set);
    info->document->edited();
}

#define CHANGE_DESTINATION(name, type, part) \
    WORKER_API BOOL WorkerSetBookmarkInfoDestination##name(int workspace, int ref, type value, ErrorInfo *err, void *) \
    { \
        return guarded(workspace, "WorkerSetBookmarkInfoDestination" #name, err, [&] { changeDestination(ref, part, value); }); \
    }
CHANGE_DESTINATION(Left, double, 0)
CHANGE_DESTINATION(Top, double, 1)
CHANGE_DESTINATION(Right, double, 2)
CHANGE_DESTINATION(Bottom, double, 3)
CHANGE_DESTINATION(Fit, int, 4)
CHANGE_DESTINATION(ZoomFactor, double, 5)

// The depth of the item: 0 for the outline's own items.
WORKER_API BOOL WorkerGetBookmarkInfoIndention(int workspace, int ref, int *depth, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetBookmarkInfoIndention", err, [&] {
        *depth = -1;
        for (QPDFObjectHandle node = bookmark(ref)->item.getKey("/Parent"); node.isDictionary(); node = node.getKey("/Parent"))
            (*depth)++;
    });
}

// ---- adding and removing ----

CREATE_RELEASE(BookmarkOptions)

WORKER_API BOOL WorkerSetBookmarkOptionsTitle(int workspace, int ref, const char16_t *title, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetBookmarkOptionsTitle", err, [&] { getObject<BookmarkOptions>(ref)->title = title ? title : u""; });
}

#define BOOKMARK_OPTION(name, type, field) \
    WORKER_API BOOL WorkerSetBookmarkOptions##name(int workspace, int ref, type value, ErrorInfo *err, void *) \
    { \
        return guarded(workspace, "WorkerSetBookmarkOptions" #name, err, [&] { getObject<BookmarkOptions>(ref)->field = value; }); \
    }
BOOKMARK_OPTION(Color, int, color)
BOOKMARK_OPTION(Style, int, style)
BOOKMARK_OPTION(DestinationZoomFactor, double, zoom)
BOOKMARK_OPTION(DestinationFit, int, fit)
BOOKMARK_OPTION(DestinationLeft, double, left)
BOOKMARK_OPTION(DestinationTop, double, top)
BOOKMARK_OPTION(DestinationRight, double, right)
BOOKMARK_OPTION(DestinationBottom, double, bottom)
BOOKMARK_OPTION(DestinationLeftSet, int, leftSet)
BOOKMARK_OPTION(DestinationTopSet, int, topSet)
BOOKMARK_OPTION(DestinationRightSet, int, rightSet)
BOOKMARK_OPTION(DestinationBottomSet, int, bottomSet)

WORKER_API BOOL WorkerSetBookmarkOptionsActionPageNumber(int workspace, int ref, int page, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetBookmarkOptionsActionPageNumber", err, [&] { getObject<BookmarkOptions>(ref)->page = page; });
}

static QPDFObjectHandle newItem(Document &doc, const BookmarkOptions &o)
{
    QPDFObjectHandle item = doc.pdf->makeIndirectObject(QPDFObjectHandle::newDictionary());
    item.replaceKey("/Title", QPDFObjectHandle::newUnicodeString(toUtf8(o.title.c_str())));
    double ltrb[4] = {o.left, o.top, o.right, o.bottom};
    bool set[4] = {o.leftSet, o.topSet, o.rightSet, o.bottomSet};
    setDestination(doc, item, o.page, o.fit, o.zoom, ltrb, set);
    QPDFObjectHandle c = QPDFObjectHandle::newArray();
    for (int i = 0; i < 3; i++)
        c.appendItem(QPDFObjectHandle::newReal(((o.color >> (8 * i)) & 0xFF) / 255.0, 4));
    item.replaceKey("/C", c);
    item.replaceKey("/F", QPDFObjectHandle::newInteger(o.style & 3));
    return item;
}

// Links an item under a parent: after the sibling given, or as the last child.
static void link(QPDFObjectHandle parent, QPDFObjectHandle item, QPDFObjectHandle after)
{
    item.replaceKey("/Parent", parent);
    QPDFObjectHandle next = after.isDictionary() ? after.getKey("/Next") : QPDFObjectHandle::newNull();
    if (!after.isDictionary()) {
        after = parent.getKey("/Last");
        next = QPDFObjectHandle::newNull();
    }
    if (after.isDictionary()) {
        after.replaceKey("/Next", item);
        item.replaceKey("/Prev", after);
    } else
        parent.replaceKey("/First", item);
    if (next.isDictionary()) {
        item.replaceKey("/Next", next);
        next.replaceKey("/Prev", item);
    } else
        parent.replaceKey("/Last", item);
}

WORKER_API BOOL WorkerAddBookmarkChild(int workspace, int parentRef, int optionsRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerAddBookmarkChild", err, [&] {
        auto parent = bookmark(parentRef);
        Document &doc = *parent->document;
        link(parent->item, newItem(doc, *getObject<BookmarkOptions>(optionsRef)), QPDFObjectHandle::newNull());
        recount(outlines(doc));
        doc.edited();
    });
}

WORKER_API BOOL WorkerAddBookmarkSibling(int workspace, int itemRef, int optionsRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerAddBookmarkSibling", err, [&] {
        auto item = bookmark(itemRef);
        Document &doc = *item->document;
        QPDFObjectHandle parent = item->item.getKey("/Parent");
        if (!parent.isDictionary())
            fail(SourceWorker, ParamOutOfRange1, "the outline itself has no siblings");
        link(parent, newItem(doc, *getObject<BookmarkOptions>(optionsRef)), item->item);
        recount(outlines(doc));
        doc.edited();
    });
}

// Takes the item, with the items below it, out of the outline.
WORKER_API BOOL WorkerRemoveBookmark(int workspace, int ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerRemoveBookmark", err, [&] {
        auto info = bookmark(ref);
        QPDFObjectHandle item = info->item, parent = item.getKey("/Parent");
        if (!parent.isDictionary())
            fail(SourceWorker, ParamOutOfRange1, "the outline itself cannot be removed");
        QPDFObjectHandle prev = item.getKey("/Prev"), next = item.getKey("/Next");
        if (prev.isDictionary())
            prev.replaceKey("/Next", next);
        else
            parent.replaceKey("/First", next);
        if (next.isDictionary())
            next.replaceKey("/Prev", prev);
        else
            parent.replaceKey("/Last", prev);
        for (const char *key : {"/Parent", "/Prev", "/Next"})
            item.removeKey(key);
        for (const char *key : {"/First", "/Last"})
            if (parent.getKey(key).isNull())
                parent.removeKey(key);
        for (const char *key : {"/Prev", "/Next"}) {
            if (prev.isDictionary() && prev.getKey(key).isNull())
                prev.removeKey(key);
            if (next.isDictionary() && next.getKey(key).isNull())
                next.removeKey(key);
        }
        recount(outlines(*info->document));
        info->document->edited();
    });
}

// Copies the outline items of the source whose destinations are among the copied pages (each
// source page object mapped to the target page it became), keeping their order and nesting;
// an item pointing elsewhere gives way to its own items.
static std::vector<QPDFObjectHandle> copyItems(Document &target, QPDFObjectHandle first, const std::map<QPDFObjGen, QPDFObjectHandle> &pages)
{
    std::vector<QPDFObjectHandle> copied;
    for (QPDFObjectHandle node = first; node.isDictionary(); node = node.getKey("/Next")) {
        std::vector<QPDFObjectHandle> children = copyItems(target, node.getKey("/First"), pages);
        QPDFObjectHandle dest = destination(node);
        auto page = dest.isArray() && dest.getArrayNItems() > 0 ? pages.find(dest.getArrayItem(0).getObjGen()) : pages.end();
        if (page == pages.end()) {
            copied.insert(copied.end(), children.begin(), children.end());
            continue;
        }
        QPDFObjectHandle item = target.pdf->makeIndirectObject(QPDFObjectHandle::newDictionary());
        for (const char *key : {"/Title", "/C", "/F"})
            if (node.hasKey(key))
                item.replaceKey(key, node.getKey(key).shallowCopy());
        QPDFObjectHandle newDest = QPDFObjectHandle::newArray();
        newDest.appendItem(page->second);
        for (int i = 1; i < dest.getArrayNItems(); i++)
            newDest.appendItem(dest.getArrayItem(i).isIndirect() ? QPDFObjectHandle::newNull() : dest.getArrayItem(i).shallowCopy());
        item.replaceKey("/Dest", newDest);
        for (QPDFObjectHandle child : children)
            link(item, child, QPDFObjectHandle::newNull());
        copied.push_back(item);
    }
    return copied;
}

void copyBookmarks(Document &target, Document &source, const std::map<QPDFObjGen, QPDFObjectHandle> &pages)
{
    QPDFObjectHandle sourceOutlines = source.pdf->getRoot().getKey("/Outlines");
    if (!sourceOutlines.isDictionary())
        return;
    std::vector<QPDFObjectHandle> items = copyItems(target, sourceOutlines.getKey("/First"), pages);
    if (items.empty())
        return;
    QPDFObjectHandle root = outlines(target);
    for (QPDFObjectHandle item : items)
        link(root, item, QPDFObjectHandle::newNull());
    recount(root);
}
