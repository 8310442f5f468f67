// Hyperlinks of the PDF worker stand-in: Link annotations with a URI action; their box in page
// space (left, top: the upper edge, right, bottom: the lower edge).
#include "document.h"

struct HyperlinkInfo : Object {
    QPDFObjectHandle annotation;
    std::string uri;
    float box[4] = {0, 0, 0, 0};
};

static std::vector<QPDFObjectHandle> hyperlinks(QPDFObjectHandle page)
{
    std::vector<QPDFObjectHandle> links;
    QPDFObjectHandle annots = page.getKey("/Annots");
    if (annots.isArray())
        for (QPDFObjectHandle a : annots.getArrayAsVector()) {
            QPDFObjectHandle action = a.getKey("/A");
            if (a.getKey("/Subtype").isNameAndEquals("/Link") && action.isDictionary() && action.getKey("/S").isNameAndEquals("/URI"))
                links.push_back(a);
        }
    return links;
}

WORKER_API BOOL WorkerGetHyperlinkCount(int workspace, int pageRef, int *count, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetHyperlinkCount", err, [&] { *count = (int)hyperlinks(getObject<Page>(pageRef)->object()).size(); });
}

static QPDFObjectHandle hyperlinkAt(int pageRef, int index)
{
    std::vector<QPDFObjectHandle> links = hyperlinks(getObject<Page>(pageRef)->object());
    if (index < 0 || index >= (int)links.size())
        fail(SourceWorker, ParamOutOfRange, "no hyperlink " + std::to_string(index));
    return links[index];
}

WORKER_API BOOL WorkerGetHyperlinkByIndex(int workspace, int pageRef, int *ref, int index, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetHyperlinkByIndex", err, [&] {
        auto info = std::make_shared<HyperlinkInfo>();
        info->annotation = hyperlinkAt(pageRef, index);
        *ref = addObject(info);
    });
}

CREATE_RELEASE(HyperlinkInfo, void *)

WORKER_API BOOL WorkerGetHyperlinkURI(int workspace, int ref, const char **uri, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetHyperlinkURI", err, [&] {
        auto info = getObject<HyperlinkInfo>(ref);
        QPDFObjectHandle u = info->annotation.getKey("/A").getKey("/URI");
        info->uri = u.isString() ? u.getStringValue() : "";
        *uri = info->uri.c_str();
    });
}

// The box as left, top, right, bottom from the link's /Rect, as stored: the setters change one
// edge at a time.
static void box(QPDFObjectHandle link, float *ltrb)
{
    QPDFObjectHandle r = link.getKey("/Rect");
    for (int i = 0; i < 4; i++)
        ltrb[i] = r.isArray() && r.getArrayNItems() == 4 ? (float)r.getArrayItem(i == 0 ? 0 : i == 1 ? 3 : i == 2 ? 2 : 1).getNumericValue() : 0;
}

static void setBox(QPDFObjectHandle link, const float *ltrb)
{
    link.replaceKey("/Rect", QPDFObjectHandle::newFromRectangle(QPDFObjectHandle::Rectangle(ltrb[0], ltrb[3], ltrb[2], ltrb[1])));
}

#define BOX_GET(name, index) \
    WORKER_API BOOL WorkerGetHyperlinkBoundingBox##name(int workspace, int ref, float *value, ErrorInfo *err, void *) \
    { \
        return guarded(workspace, "WorkerGetHyperlinkBoundingBox" #name, err, [&] { \
            float ltrb[4]; \
            box(getObject<HyperlinkInfo>(ref)->annotation, ltrb); \
            *value = ltrb[index]; \
        }); \
    }
#define BOX_SET(name, index) \
    WORKER_API BOOL WorkerSetHyperlinkBoundingBox##name(int workspace, int docInfoRef, int ref, float value, ErrorInfo *err, void *) \
    { \
        return guarded(workspace, "WorkerSetHyperlinkBoundingBox" #name, err, [&] { \
            QPDFObjectHandle link = getObject<HyperlinkInfo>(ref)->annotation; \
            float ltrb[4]; \
            box(link, ltrb); \
            ltrb[index] = value; \
            setBox(link, ltrb); \
            getObject<Document>(docInfoRef)->edited(); \
        }); \
    } \
    WORKER_API BOOL WorkerSetNewHyperlinkBoundingBox##name(int workspace, int ref, float value, ErrorInfo *err, void *) \
    { \
        return guarded(workspace, "WorkerSetNewHyperlinkBoundingBox" #name, err, [&] { getObject<HyperlinkInfo>(ref)->box[index] = value; }); \
    }
BOX_GET(Left, 0)
BOX_GET(Top, 1)
BOX_GET(Right, 2)
BOX_GET(Bottom, 3)
BOX_SET(Left, 0)
BOX_SET(Top, 1)
BOX_SET(Right, 2)
BOX_SET(Bottom, 3)

WORKER_API BOOL WorkerSetHyperlinkURI(int workspace, int docInfoRef, int ref, const char *uri, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetHyperlinkURI", err, [&] {
        getObject<HyperlinkInfo>(ref)->annotation.getKey("/A").replaceKey("/URI", QPDFObjectHandle::newString(uri ? uri : ""));
        getObject<Document>(docInfoRef)->edited();
    });
}

WORKER_API BOOL WorkerSetNewHyperlinkURI(int workspace, int ref, const char *uri, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetNewHyperlinkURI", err, [&] { getObject<HyperlinkInfo>(ref)->uri = uri ? uri : ""; });
}

WORKER_API BOOL WorkerAddHyperlink(int workspace, int pageRef, int ref, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerAddHyperlink", err, [&] {
        auto page = getObject<Page>(pageRef);
        auto info = getObject<HyperlinkInfo>(ref);
        QPDFObjectHandle link = page->document->pdf->makeIndirectObject(QPDFObjectHandle::parse("<< /Type /Annot /Subtype /Link /Border [0 0 0] >>"));
        setBox(link, info->box);
        QPDFObjectHandle action = QPDFObjectHandle::parse("<< /S /URI >>");
        action.replaceKey("/URI", QPDFObjectHandle::newString(info->uri));
        link.replaceKey("/A", action);
        link.replaceKey("/P", page->object());
        QPDFObjectHandle annots = page->object().getKey("/Annots");
        if (!annots.isArray())
            annots = QPDFObjectHandle::newArray();
        annots.appendItem(link);
        page->object().replaceKey("/Annots", annots);
        info->annotation = link;
        page->document->edited();
    });
}

WORKER_API BOOL WorkerDeleteHyperlink(int workspace, int pageRef, int index, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerDeleteHyperlink", err, [&] {
        auto page = getObject<Page>(pageRef);
        QPDFObjectHandle link = hyperlinkAt(pageRef, index);
        QPDFObjectHandle kept = QPDFObjectHandle::newArray();
        for (QPDFObjectHandle a : page->object().getKey("/Annots").getArrayAsVector())
            if (a.getObjGen() != link.getObjGen())
                kept.appendItem(a);
        page->object().replaceKey("/Annots", kept);
        page->document->edited();
    });
}
