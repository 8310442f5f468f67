// Annotations of the PDF worker stand-in: counting, naming, deleting, and their exchange as XFDF
// (written and read here; neither qpdf nor poppler handles XFDF).
#include "document.h"

#include <cmath>
#include <iconv.h>
#include <set>
#include <qpdf/QPDFPageObjectHelper.hh>

struct AnnotationInfo : Object {
    std::shared_ptr<Document> document;
    int page;
    QPDFObjectHandle annotation;
    std::u16string name, type;
};

static QPDFObjectHandle annotsOf(QPDFObjectHandle page)
{
    QPDFObjectHandle annots = page.getKey("/Annots");
    return annots.isArray() ? annots : QPDFObjectHandle::newArray();
}

WORKER_API BOOL WorkerGetPageInfoAnnotionCount(int workspace, int pageRef, int *count, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetPageInfoAnnotionCount", err, [&] { *count = annotsOf(getObject<Page>(pageRef)->object()).getArrayNItems(); });
}

WORKER_API BOOL WorkerGetAnnotationByIndex(int workspace, int pageRef, int index, int *ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetAnnotationByIndex", err, [&] {
        auto page = getObject<Page>(pageRef);
        QPDFObjectHandle annots = annotsOf(page->object());
        if (index < 0 || index >= annots.getArrayNItems())
            fail(SourceWorker, ParamOutOfRange, "no annotation " + std::to_string(index));
        auto info = std::make_shared<AnnotationInfo>();
        info->document = page->document;
        info->page = page->index;
        info->annotation = annots.getArrayItem(index);
        *ref = addObject(info);
    });
}

WORKER_API BOOL WorkerReleaseAnnotationInfo(int workspace, int ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerReleaseAnnotationInfo", err, [&] { releaseObject(ref); });
}

// The /NM of the annotation; success and null when it has none.
WORKER_API BOOL WorkerGetAnnotationInfoName(int workspace, int ref, const char16_t **name, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetAnnotationInfoName", err, [&] {
        auto info = getObject<AnnotationInfo>(ref);
        QPDFObjectHandle nm = info->annotation.getKey("/NM");
        *name = nullptr;
        if (nm.isString()) {
            info->name = toUtf16(nm.getUTF8Value());
            *name = info->name.c_str();
        }
    });
}

WORKER_API BOOL WorkerGetAnnotationInfoType(int workspace, int ref, const char16_t **type, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetAnnotationInfoType", err, [&] {
        auto info = getObject<AnnotationInfo>(ref);
        QPDFObjectHandle subtype = info->annotation.getKey("/Subtype");
        if (!subtype.isName())
            fail(SourceWorker, ExpectedSubtypeMissing, "the annotation has no subtype");
        info->type = toUtf16(subtype.getName().substr(1));
        *type = info->type.c_str();
    });
}

static void removeAnnotation(QPDFObjectHandle page, QPDFObjectHandle annotation)
{
    QPDFObjectHandle annots = annotsOf(page), kept = QPDFObjectHandle::newArray();
    for (QPDFObjectHandle a : annots.getArrayAsVector())
        if (a.isIndirect() ? a.getObjGen() != annotation.getObjGen() : a.unparse() != annotation.unparse())
            kept.appendItem(a);
    page.replaceKey("/Annots", kept);
}

WORKER_API BOOL WorkerDeleteAnnotation(int workspace, int pageRef, int ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerDeleteAnnotation", err, [&] {
        auto page = getObject<Page>(pageRef);
        removeAnnotation(page->object(), getObject<AnnotationInfo>(ref)->annotation);
        page->document->edited();
    });
}

// ---- XFDF ----

typedef int (*ContinueProc)(void *user);
struct AnnotationEventArgs {
    int page, annotation;
};
typedef void (*DidMarshalProc)(AnnotationEventArgs *args, void *user);

struct XmlDataBindingOptions : Object {
    int source = 0;
    ContinueProc keepGoing = nullptr;
    void *keepGoingUser = nullptr;
    DidMarshalProc didMarshal = nullptr;
    void *didMarshalUser = nullptr;
    std::string xml, encoding = "UTF-16";
    bool canCreate = true, canModify = true, canDelete = true;
};

struct XmlDataBindingInfo : Object {
    std::string xml, encoding;
};

CREATE_RELEASE(XmlDataBindingOptions)

WORKER_API BOOL WorkerReleaseXmlDataBindingInfo(int workspace, int ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerReleaseXmlDataBindingInfo", err, [&] { releaseObject(ref); });
}

WORKER_API BOOL WorkerSetXmlDataBindingOptionsSourceDataRef(int workspace, int ref, int source, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetXmlDataBindingOptionsSourceDataRef", err, [&] { getObject<XmlDataBindingOptions>(ref)->source = source; });
}

WORKER_API BOOL WorkerSetXmlDataBindingOptionsContinueProc(int workspace, int ref, ContinueProc proc, void *user, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetXmlDataBindingOptionsContinueProc", err, [&] {
        auto o = getObject<XmlDataBindingOptions>(ref);
        o->keepGoing = proc;
        o->keepGoingUser = user;
    });
}

WORKER_API BOOL WorkerSetXmlDataBindingOptionsDidMarshalAnnotationProc(int workspace, int ref, DidMarshalProc proc, void *user, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetXmlDataBindingOptionsDidMarshalAnnotationProc", err, [&] {
        auto o = getObject<XmlDataBindingOptions>(ref);
        o->didMarshal = proc;
        o->didMarshalUser = user;
    });
}

// The XFDF to read (copied at once: the caller does not keep it pinned) and its encoding, or only
// the encoding to write.
WORKER_API BOOL WorkerSetXmlDataBindingOptionsXml(int workspace, int ref, const char *xml, int size, const char *encoding, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetXmlDataBindingOptionsXml", err, [&] {
        auto o = getObject<XmlDataBindingOptions>(ref);
        o->xml.assign(xml ? xml : "", xml ? size : 0);
        o->encoding = encoding ? encoding : "";
    });
}

#define XML_FLAG(name, field) \
    WORKER_API BOOL WorkerSetXmlDataBindingOptions##name(int workspace, int ref, int value, ErrorInfo *err) \
    { \
        return guarded(workspace, "WorkerSetXmlDataBindingOptions" #name, err, [&] { getObject<XmlDataBindingOptions>(ref)->field = value != 0; }); \
    }
XML_FLAG(CanCreateAnnotations, canCreate)
XML_FLAG(CanModifyAnnotations, canModify)
XML_FLAG(CanDeleteAnnotations, canDelete)

static std::string convert(const std::string &text, const std::string &from, const std::string &to)
{
    iconv_t cd = iconv_open(to.c_str(), from.c_str());
    if (cd == (iconv_t)-1)
        fail(SourceWorker, ParamOutOfRange, "unknown encoding " + (from == "UTF-8" ? to : from));
    std::string out(text.size() * 4 + 16, '\0');
    char *in = (char *)text.data(), *o = &out[0];
    size_t inLeft = text.size(), outLeft = out.size();
    size_t result = iconv(cd, &in, &inLeft, &o, &outLeft);
    iconv_close(cd);
    if (result == (size_t)-1)
        fail(SourceWorker, ParamOutOfRange, "the text does not fit the encoding");
    out.resize(out.size() - outLeft);
    return out;
}

static std::string numbers(QPDFObjectHandle array)
{
    std::string out;
    char text[32];
    for (QPDFObjectHandle item : array.getArrayAsVector())
        if (item.isNumber()) {
            snprintf(text, sizeof text, "%g", item.getNumericValue());
            out += (out.empty() ? "" : ",") + std::string(text);
        }
    return out;
}

// The annotation kinds XFDF carries (links, pop-ups and widgets are not annotations there).
static bool exchanged(QPDFObjectHandle annotation)
{
    QPDFObjectHandle subtype = annotation.getKey("/Subtype");
    return subtype.isName() && subtype.getName() != "/Link" && subtype.getName() != "/Popup" && subtype.getName() != "/Widget";
}

// One annotation as an XFDF element: the lower-case subtype, its rectangle, name, colour, flags,
// dates, author, subject, the points of lines, highlights and ink, and its contents.
static std::string toXfdf(QPDFObjectHandle a, int page)
{
    std::string kind = a.getKey("/Subtype").getName().substr(1);
    for (char &c : kind)
        c = (char)tolower(c);
    std::string out = "<" + kind + " page=\"" + std::to_string(page) + "\" rect=\"" + numbers(a.getKey("/Rect")) + "\"";
    auto text = [&](const char *key, const char *attribute) {
        if (a.getKey(key).isString())
            out += std::string(" ") + attribute + "=\"" + xmlEscaped(a.getKey(key).getUTF8Value()) + "\"";
    };
    text("/NM", "name");
    text("/M", "date");
    text("/T", "title");
    text("/Subj", "subject");
    QPDFObjectHandle color = a.getKey("/C");
    if (color.isArray() && color.getArrayNItems() == 3) {
        char hex[8];
        snprintf(hex, sizeof hex, "#%02X%02X%02X", (int)lround(color.getArrayItem(0).getNumericValue() * 255),
                 (int)lround(color.getArrayItem(1).getNumericValue() * 255), (int)lround(color.getArrayItem(2).getNumericValue() * 255));
        out += std::string(" color=\"") + hex + "\"";
    }
    if (a.getKey("/F").isInteger())
        out += " flags=\"" + std::to_string(a.getKey("/F").getIntValue()) + "\"";
    if (a.getKey("/QuadPoints").isArray())
        out += " coords=\"" + numbers(a.getKey("/QuadPoints")) + "\"";
    QPDFObjectHandle line = a.getKey("/L");
    if (line.isArray() && line.getArrayNItems() == 4) {
        std::vector<std::string> v;
        for (int i = 0; i < 4; i++)
            v.push_back(numbers(QPDFObjectHandle::newArray({line.getArrayItem(i)})));
        out += " start=\"" + v[0] + "," + v[1] + "\" end=\"" + v[2] + "," + v[3] + "\"";
    }
    out += ">";
    if (a.getKey("/Contents").isString())
        out += "<contents>" + xmlEscaped(a.getKey("/Contents").getUTF8Value()) + "</contents>";
    if (a.getKey("/InkList").isArray()) {
        out += "<inklist>";
        for (QPDFObjectHandle stroke : a.getKey("/InkList").getArrayAsVector()) {
            std::string points = numbers(stroke);
            int comma = 0;
            for (char &c : points)
                if (c == ',' && comma++ % 2 == 1)
                    c = ';';
            out += "<gesture>" + points + "</gesture>";
        }
        out += "</inklist>";
    }
    return out + "</" + kind + ">\n";
}

// The annotations a source reference stands for: a document's, a page's, or one annotation.
struct Scope {
    std::shared_ptr<Document> document;
    int page = -1;
    QPDFObjectHandle annotation;
};

static Scope scopeOf(int ref)
{
    Scope scope;
    std::shared_ptr<Object> object = findObject(ref);
    if (auto doc = std::dynamic_pointer_cast<Document>(object))
        scope.document = doc;
    else if (auto page = std::dynamic_pointer_cast<Page>(object)) {
        scope.document = page->document;
        scope.page = page->index;
    } else if (auto annotation = std::dynamic_pointer_cast<AnnotationInfo>(object)) {
        scope.document = annotation->document;
        scope.page = annotation->page;
        scope.annotation = annotation->annotation;
    } else
        fail(SourceWorker, ParamOutOfRange, "invalid reference " + std::to_string(ref));
    return scope;
}

WORKER_API BOOL WorkerMarshalXml(int workspace, int ref, int *infoRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerMarshalXml", err, [&] {
        auto o = getObject<XmlDataBindingOptions>(ref);
        Scope scope = scopeOf(o->source);
        std::string encoding = o->encoding.empty() ? "UTF-8" : o->encoding;
        std::string xml = "<?xml version=\"1.0\" encoding=\"" + encoding + "\"?>\n<xfdf xmlns=\"http://ns.adobe.com/xfdf/\" xml:space=\"preserve\">\n<annots>\n";
        std::vector<QPDFObjectHandle> pages = scope.document->pages();
        for (int p = 0; p < (int)pages.size(); p++) {
            if (scope.page >= 0 && p != scope.page)
                continue;
            std::vector<QPDFObjectHandle> annots = annotsOf(pages[p]).getArrayAsVector();
            for (int i = 0; i < (int)annots.size(); i++) {
                if (scope.annotation.isInitialized() && annots[i].getObjGen() != scope.annotation.getObjGen())
                    continue;
                if (!exchanged(annots[i]))
                    continue;
                if (o->keepGoing && !o->keepGoing(o->keepGoingUser))
                    goto done;
                xml += toXfdf(annots[i], p);
                AnnotationEventArgs args = {p, i};
                if (o->didMarshal)
                    o->didMarshal(&args, o->didMarshalUser);
            }
        }
    done:
        xml += "</annots>\n</xfdf>\n";
        auto info = std::make_shared<XmlDataBindingInfo>();
        info->xml = encoding == "UTF-8" ? xml : convert(xml, "UTF-8", encoding);
        info->encoding = encoding;
        *infoRef = addObject(info);
    });
}

WORKER_API BOOL WorkerGetXmlDataBindingInfoXml(int workspace, int ref, const char **xml, int *size, const char **encoding, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetXmlDataBindingInfoXml", err, [&] {
        auto info = getObject<XmlDataBindingInfo>(ref);
        *xml = info->xml.data();
        *size = (int)info->xml.size();
        *encoding = info->encoding.c_str();
    });
}

// A small XML reader for XFDF: elements, attributes and text.
struct Node {
    std::string name, text;
    std::map<std::string, std::string> attributes;
    std::vector<Node> children;
};

static std::string unescape(const std::string &s)
{
    std::string out;
    for (size_t i = 0; i < s.size(); i++) {
        size_t end = s[i] == '&' ? s.find(';', i) : std::string::npos;
        if (end == std::string::npos) {
            out += s[i];
            continue;
        }
        std::string e = s.substr(i + 1, end - i - 1);
        if (e == "lt") out += '<';
        else if (e == "gt") out += '>';
        else if (e == "amp") out += '&';
        else if (e == "quot") out += '"';
        else if (e == "apos") out += '\'';
        else if (!e.empty() && e[0] == '#') {
            unsigned long c = e[1] == 'x' ? strtoul(e.c_str() + 2, nullptr, 16) : strtoul(e.c_str() + 1, nullptr, 10);
            char16_t units[3] = {0, 0, 0};
            if (c >= 0x10000) {
                units[0] = (char16_t)(0xD800 + ((c - 0x10000) >> 10));
                units[1] = (char16_t)(0xDC00 + ((c - 0x10000) & 0x3FF));
            } else
                units[0] = (char16_t)c;
            out += toUtf8(units);
        }
        i = end;
    }
    return out;
}

static Node parseNode(const std::string &x, size_t &pos)
{
    auto bad = [] { fail(SourceWorker, ParamOutOfRange, "the XFDF is not well formed"); };
    for (;;) {
        pos = x.find('<', pos);
        if (pos == std::string::npos)
            bad();
        if (x.compare(pos, 2, "<?") == 0)
            pos = x.find("?>", pos) + 2;
        else if (x.compare(pos, 4, "<!--") == 0)
            pos = x.find("-->", pos) + 3;
        else
            break;
    }
    Node node;
    size_t end = x.find_first_of(" \t\r\n/>", ++pos);
    if (end == std::string::npos)
        bad();
    node.name = x.substr(pos, end - pos);
    pos = end;
    for (;;) {
        while (pos < x.size() && isspace((unsigned char)x[pos]))
            pos++;
        if (pos >= x.size())
            bad();
        if (x.compare(pos, 2, "/>") == 0) {
            pos += 2;
            return node;
        }
        if (x[pos] == '>') {
            pos++;
            break;
        }
        size_t eq = x.find('=', pos);
        if (eq == std::string::npos || eq + 1 >= x.size())
            bad();
        std::string key = x.substr(pos, eq - pos);
        while (!key.empty() && isspace((unsigned char)key.back()))
            key.pop_back();
        char quote = x[eq + 1];
        size_t close = x.find(quote, eq + 2);
        if (close == std::string::npos)
            bad();
        node.attributes[key] = unescape(x.substr(eq + 2, close - eq - 2));
        pos = close + 1;
    }
    for (;;) {
        size_t next = x.find('<', pos);
        if (next == std::string::npos)
            bad();
        node.text += unescape(x.substr(pos, next - pos));
        pos = next;
        if (x.compare(pos, 2, "</") == 0) {
            pos = x.find('>', pos) + 1;
            return node;
        }
        node.children.push_back(parseNode(x, pos));
    }
}

static QPDFObjectHandle numberArray(const std::string &text)
{
    QPDFObjectHandle array = QPDFObjectHandle::newArray();
    const char *p = text.c_str();
    while (*p) {
        char *end;
        double v = strtod(p, &end);
        if (end == p) {
            p++;
            continue;
        }
        array.appendItem(QPDFObjectHandle::newReal(v, 4));
        p = end;
    }
    return array;
}

// Writes an XFDF element's values into an annotation dictionary.
static void fromXfdf(QPDFObjectHandle a, const Node &node)
{
    std::string subtype = node.name;
    if (!subtype.empty())
        subtype[0] = (char)toupper(subtype[0]);
    if (subtype == "Freetext")
        subtype = "FreeText";
    if (subtype == "Strikeout")
        subtype = "StrikeOut";
    a.replaceKey("/Type", QPDFObjectHandle::newName("/Annot"));
    a.replaceKey("/Subtype", QPDFObjectHandle::newName("/" + subtype));
    auto attribute = [&](const char *key) { auto it = node.attributes.find(key); return it == node.attributes.end() ? std::string() : it->second; };
    if (!attribute("rect").empty())
        a.replaceKey("/Rect", numberArray(attribute("rect")));
    const std::pair<const char *, const char *> texts[] = {{"name", "/NM"}, {"date", "/M"}, {"title", "/T"}, {"subject", "/Subj"}};
    for (auto &t : texts)
        if (node.attributes.count(t.first))
            a.replaceKey(t.second, QPDFObjectHandle::newUnicodeString(attribute(t.first)));
    std::string color = attribute("color");
    if (color.size() == 7 && color[0] == '#') {
        long rgb = strtol(color.c_str() + 1, nullptr, 16);
        a.replaceKey("/C", QPDFObjectHandle::newArray({QPDFObjectHandle::newReal(((rgb >> 16) & 0xFF) / 255.0, 4),
                                                       QPDFObjectHandle::newReal(((rgb >> 8) & 0xFF) / 255.0, 4), QPDFObjectHandle::newReal((rgb & 0xFF) / 255.0, 4)}));
    }
    if (!attribute("flags").empty())
        a.replaceKey("/F", QPDFObjectHandle::newInteger(atoi(attribute("flags").c_str())));
    if (!attribute("coords").empty())
        a.replaceKey("/QuadPoints", numberArray(attribute("coords")));
    if (!attribute("start").empty() && !attribute("end").empty())
        a.replaceKey("/L", numberArray(attribute("start") + "," + attribute("end")));
    for (const Node &child : node.children) {
        if (child.name == "contents")
            a.replaceKey("/Contents", QPDFObjectHandle::newUnicodeString(child.text));
        if (child.name == "inklist") {
            QPDFObjectHandle ink = QPDFObjectHandle::newArray();
            for (const Node &gesture : child.children)
                ink.appendItem(numberArray(gesture.text));
            a.replaceKey("/InkList", ink);
        }
    }
}

// Applies XFDF to the annotations in scope: an annotation named as an existing one on its page
// changes it, any other is created, and, when deleting is allowed, annotations in scope that the
// XFDF does not name are deleted.
WORKER_API BOOL WorkerUnmarshalXml(int workspace, int ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerUnmarshalXml", err, [&] {
        auto o = getObject<XmlDataBindingOptions>(ref);
        Scope scope = scopeOf(o->source);
        std::string xml = o->xml, encoding = o->encoding;
        if (xml.size() >= 2 && ((unsigned char)xml[0] == 0xFF || (unsigned char)xml[0] == 0xFE))
            encoding = "UTF-16";
        else if (encoding.empty()) {
            size_t at = xml.find("encoding=\"");
            encoding = at != std::string::npos && at < xml.find("?>") ? xml.substr(at + 10, xml.find('"', at + 10) - at - 10) : "UTF-8";
        }
        if (encoding != "UTF-8" && encoding != "utf-8")
            xml = convert(xml, encoding, "UTF-8");
        size_t pos = 0;
        Node root = parseNode(xml, pos);
        std::vector<QPDFObjectHandle> pages = scope.document->pages();
        std::set<QPDFObjGen> named;
        for (const Node &group : root.children) {
            if (group.name != "annots")
                continue;
            for (const Node &node : group.children) {
                int page = node.attributes.count("page") ? atoi(node.attributes.at("page").c_str()) : 0;
                if (page < 0 || page >= (int)pages.size() || (scope.page >= 0 && page != scope.page))
                    continue;
                if (o->keepGoing && !o->keepGoing(o->keepGoingUser))
                    goto done;
                std::vector<QPDFObjectHandle> annots = annotsOf(pages[page]).getArrayAsVector();
                int index = -1;
                if (node.attributes.count("name"))
                    for (int i = 0; i < (int)annots.size(); i++)
                        if (annots[i].getKey("/NM").isString() && annots[i].getKey("/NM").getUTF8Value() == node.attributes.at("name"))
                            index = i;
                if (scope.annotation.isInitialized() && (index < 0 || annots[index].getObjGen() != scope.annotation.getObjGen()))
                    continue;
                if (index >= 0) {
                    named.insert(annots[index].getObjGen());
                    if (!o->canModify)
                        continue;
                    fromXfdf(annots[index], node);
                } else {
                    if (!o->canCreate)
                        continue;
                    QPDFObjectHandle a = scope.document->pdf->makeIndirectObject(QPDFObjectHandle::newDictionary());
                    fromXfdf(a, node);
                    a.replaceKey("/P", pages[page]);
                    QPDFObjectHandle list = annotsOf(pages[page]);
                    list.appendItem(a);
                    pages[page].replaceKey("/Annots", list);
                    named.insert(a.getObjGen());
                    index = list.getArrayNItems() - 1;
                }
                AnnotationEventArgs args = {page, index};
                if (o->didMarshal)
                    o->didMarshal(&args, o->didMarshalUser);
            }
        }
        if (o->canDelete)
            for (int p = 0; p < (int)pages.size(); p++) {
                if (scope.page >= 0 && p != scope.page)
                    continue;
                for (QPDFObjectHandle a : annotsOf(pages[p]).getArrayAsVector())
                    if (exchanged(a) && !named.count(a.getObjGen()) && (!scope.annotation.isInitialized() || a.getObjGen() == scope.annotation.getObjGen()))
                        removeAnnotation(pages[p], a);
            }
    done:
        scope.document->edited();
    });
}
