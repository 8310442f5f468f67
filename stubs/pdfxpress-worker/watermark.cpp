// Watermarks of the PDF worker stand-in: a text, or a page of a document, drawn on pages as a form
// XObject inside content marked as a watermark artifact, which DeleteWatermarks takes away again.
#include "document.h"

#include <cmath>
#include <qpdf/Buffer.hh>
#include <qpdf/QPDFPageObjectHelper.hh>

static const std::string WatermarkMark = "/Artifact <</Type /Pagination /Subtype /Watermark>> BDC";

struct PageArtifactOptions : Object {
    int type = 0, source = 0, sourcePage = 0, target = 0, start = 0, count = -1;
    std::u16string text;
    int textAlign = 0, color = 0, hAlign = 0, vAlign = 0, zorder = 1;
    double fontSize = 72, opacity = 1, hOffset = 0, vOffset = 0, scale = 1, rotate = 0;
    bool fixedPrint = false, showOnDraw = true, showOnPrint = true;
};

CREATE_RELEASE(PageArtifactOptions, void *)

// Printing and viewing flags are taken and not applied: the watermark shows both ways.
#define ARTIFACT(name, type, field) \
    WORKER_API BOOL Worker##name(int workspace, int ref, type value, ErrorInfo *err, void *) \
    { \
        return guarded(workspace, "Worker" #name, err, [&] { getObject<PageArtifactOptions>(ref)->field = value; }); \
    }
ARTIFACT(SetPageArtifactOptionsArtifactType, int, type)
ARTIFACT(SetPageArtifactOptionsSourcePdfDocument, int, source)
ARTIFACT(SetPageArtifactOptionsSourcePageNumber, int, sourcePage)
ARTIFACT(SetPageArtifactOptionsTargetPdfDocument, int, target)
ARTIFACT(SetPageArtifactOptionsTargetStartPage, int, start)
ARTIFACT(SetPageArtifactOptionsTargetNumberOfPages, int, count)
ARTIFACT(SetPageArtifactOptionsSourceTextHorizontalAlign, int, textAlign)
ARTIFACT(SetPageArtifactOptionsSourceTextColorRgb, int, color)
ARTIFACT(SetPageArtifactOptionsSourceTextFontSize, double, fontSize)
ARTIFACT(SetPageArtifactOptionsSourceOpacity, double, opacity)
ARTIFACT(SetPageArtifactOptionsPlacementHorizontalAlign, int, hAlign)
ARTIFACT(SetPageArtifactOptionsPlacementVerticalAlign, int, vAlign)
ARTIFACT(SetPageArtifactOptionsPlacementHorizontalOffset, double, hOffset)
ARTIFACT(SetPageArtifactOptionsPlacementVerticalOffset, double, vOffset)
ARTIFACT(SetPageArtifactOptionsPlacementScale, double, scale)
ARTIFACT(SetPageArtifactOptionsPlacementRotate, double, rotate)
ARTIFACT(SetPageArtifactOptionsIsFixedPrint, int, fixedPrint)
ARTIFACT(SetPageArtifactOptionsIsShownOnDraw, int, showOnDraw)
ARTIFACT(SetPageArtifactOptionsIsShownOnPrint, int, showOnPrint)
ARTIFACT(SetPageArtifactOptionsPlacementZOrder, int, zorder)

WORKER_API BOOL WorkerSetPageArtifactOptionsSourceText(int workspace, int ref, const char16_t *text, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetPageArtifactOptionsSourceText", err, [&] { getObject<PageArtifactOptions>(ref)->text = text ? text : u""; });
}

static std::string number(double value)
{
    char text[32];
    snprintf(text, sizeof text, "%.4f", value);
    return text;
}

// A form XObject of the text in Helvetica, its lines aligned as asked, in the colour given
// (0x00BBGGRR); its box is the text's.
static QPDFObjectHandle textForm(QPDF &pdf, const PageArtifactOptions &o, double &width, double &height)
{
    Metrics metrics = metricsFor(SansSerif, false, false);
    std::vector<std::string> lines(1);
    for (char16_t c : o.text) {
        if (c == '\n')
            lines.emplace_back();
        else if (c == '\r')
            continue;
        else if (c < 32 || (c > 126 && c < 160) || c > 255)
            fail(SourceWorker, NoValidFontFound, "the font has no character for some of the text");
        else
            lines.back() += (char)c;
    }
    std::vector<double> widths;
    width = 0;
    for (const std::string &line : lines) {
        double w = 0;
        for (unsigned char c : line)
            w += metrics.widths[c] * o.fontSize / 1000;
        widths.push_back(w);
        width = std::max(width, w);
    }
    double leading = o.fontSize * 1.2, descent = metrics.descent * o.fontSize / 1000;
    height = leading * lines.size();
    std::string content = number((o.color & 0xFF) / 255.0) + " " + number(((o.color >> 8) & 0xFF) / 255.0) + " " + number(((o.color >> 16) & 0xFF) / 255.0) + " rg BT /F1 " + number(o.fontSize) + " Tf";
    for (size_t i = 0; i < lines.size(); i++) {
        double x = o.textAlign == 1 ? (width - widths[i]) / 2 : o.textAlign == 2 ? width - widths[i] : 0;
        std::string literal = "(";
        for (unsigned char c : lines[i])
            literal += (c == '(' || c == ')' || c == '\\') ? std::string("\\") + (char)c : std::string(1, (char)c);
        content += " 1 0 0 1 " + number(x) + " " + number(height - leading * (i + 1) + descent) + " Tm " + literal + ") Tj";
    }
    content += " ET\n";
    QPDFObjectHandle widthsArray = QPDFObjectHandle::newArray();
    for (int c = 32; c < 256; c++)
        widthsArray.appendItem(QPDFObjectHandle::newReal(metrics.widths[c], 3));
    QPDFObjectHandle font = QPDFObjectHandle::parse("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding /FirstChar 32 /LastChar 255 >>");
    font.replaceKey("/Widths", widthsArray);
    QPDFObjectHandle form = QPDFObjectHandle::newStream(&pdf, content);
    form.getDict().replaceKey("/Type", QPDFObjectHandle::newName("/XObject"));
    form.getDict().replaceKey("/Subtype", QPDFObjectHandle::newName("/Form"));
    form.getDict().replaceKey("/BBox", QPDFObjectHandle::newFromRectangle(QPDFObjectHandle::Rectangle(0, 0, width, height)));
    QPDFObjectHandle fonts = QPDFObjectHandle::newDictionary();
    fonts.replaceKey("/F1", pdf.makeIndirectObject(font));
    QPDFObjectHandle resources = QPDFObjectHandle::newDictionary();
    resources.replaceKey("/Font", fonts);
    form.getDict().replaceKey("/Resources", resources);
    return form;
}

// Draws the watermark on each target page: scaled and turned about its centre, placed by the
// alignments (left, centre or right; top, middle or bottom of the page's crop box) and moved by
// the offsets (right and up), at the opacity given, behind or before the page's content.
WORKER_API BOOL WorkerAddWatermark(int workspace, int ref, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerAddWatermark", err, [&] {
        auto o = getObject<PageArtifactOptions>(ref);
        auto doc = getObject<Document>(o->target);
        QPDF &pdf = *doc->pdf;
        QPDFObjectHandle form;
        double w, h;
        if (o->type == 1) {
            auto source = getObject<Document>(o->source);
            QPDFPageObjectHelper sourcePage(source->page(o->sourcePage));
            form = sourcePage.getFormXObjectForPage();
            if (source->pdf.get() != &pdf) {
                // The form's data is made from the page on demand: it is fixed before the copy.
                std::shared_ptr<Buffer> data = form.getStreamData(qpdf_dl_generalized);
                form.replaceStreamData(std::string((const char *)data->getBuffer(), data->getSize()), QPDFObjectHandle::newNull(), QPDFObjectHandle::newNull());
                form = pdf.copyForeignObject(source->pdf->makeIndirectObject(form));
            }
            QPDFObjectHandle::Rectangle box = form.getDict().getKey("/BBox").getArrayAsRectangle();
            w = box.urx - box.llx;
            h = box.ury - box.lly;
            // The form's own origin is the box's lower left corner.
            form.getDict().replaceKey("/Matrix", QPDFObjectHandle::parse("[1 0 0 1 " + number(-box.llx) + " " + number(-box.lly) + "]"));
        } else
            form = textForm(pdf, *o, w, h);
        form = pdf.makeIndirectObject(form);
        QPDFObjectHandle state = pdf.makeIndirectObject(QPDFObjectHandle::parse("<< /Type /ExtGState /ca " + number(o->opacity) + " /CA " + number(o->opacity) + " >>"));

        std::vector<QPDFObjectHandle> pages = doc->pages();
        int first = o->start, last = o->count < 0 ? (int)pages.size() - 1 : o->start + o->count - 1;
        if (first < 0 || first >= (int)pages.size() || last >= (int)pages.size())
            fail(SourceWorker, PageOutOfRange, "the pages to watermark are out of range");
        double radians = o->rotate * M_PI / 180, cosine = std::cos(radians), sine = std::sin(radians);
        double sw = w * o->scale, sh = h * o->scale;
        double rw = std::fabs(sw * cosine) + std::fabs(sh * sine), rh = std::fabs(sw * sine) + std::fabs(sh * cosine);
        for (int i = first; i <= last; i++) {
            QPDFPageObjectHelper page(pages[i]);
            QPDFObjectHandle::Rectangle crop = page.getCropBox().getArrayAsRectangle();
            double pw = crop.urx - crop.llx, ph = crop.ury - crop.lly;
            double cx = crop.llx + (o->hAlign == 0 ? rw / 2 : o->hAlign == 2 ? pw - rw / 2 : pw / 2) + o->hOffset;
            double cy = crop.lly + (o->vAlign == 0 ? ph - rh / 2 : o->vAlign == 2 ? rh / 2 : ph / 2) + o->vOffset;
            // Translate the box's centre to the origin, scale, turn, move to (cx, cy).
            double a = o->scale * cosine, b = o->scale * sine, c = -o->scale * sine, d = o->scale * cosine;
            double e = cx - (a * w / 2 + c * h / 2), f = cy - (b * w / 2 + d * h / 2);
            QPDFObjectHandle resources = pageResources(pages[i]);
            for (const char *kind : {"/XObject", "/ExtGState"})
                if (!resources.hasKey(kind))
                    resources.replaceKey(kind, QPDFObjectHandle::newDictionary());
            int suffix = 0;
            std::string formName = resources.getUniqueResourceName("/Wm", suffix);
            resources.getKey("/XObject").replaceKey(formName, form);
            std::string stateName = resources.getUniqueResourceName("/GWm", suffix);
            resources.getKey("/ExtGState").replaceKey(stateName, state);
            std::string content = WatermarkMark + " q " + stateName + " gs " + number(a) + " " + number(b) + " " + number(c) + " " + number(d) + " " +
                                  number(e) + " " + number(f) + " cm " + formName + " Do Q EMC\n";
            if (o->zorder == 0)
                page.addPageContents(QPDFObjectHandle::newStream(&pdf, content), true);
            else {
                page.addPageContents(QPDFObjectHandle::newStream(&pdf, "q\n"), true);
                page.addPageContents(QPDFObjectHandle::newStream(&pdf, "Q\n" + content), false);
            }
        }
        doc->edited();
    });
}

// Takes away the content streams AddWatermark put on the page.
WORKER_API BOOL WorkerDeleteWatermarks(int workspace, int pageRef, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerDeleteWatermarks", err, [&] {
        auto page = getObject<Page>(pageRef);
        QPDFObjectHandle p = page->object();
        QPDFObjectHandle kept = QPDFObjectHandle::newArray();
        for (QPDFObjectHandle stream : QPDFPageObjectHelper(p).getPageContents()) {
            std::shared_ptr<Buffer> data = stream.getStreamData(qpdf_dl_generalized);
            std::string text((const char *)data->getBuffer(), data->getSize());
            size_t mark = text.find(WatermarkMark);
            if (mark == 0)
                continue;
            // A front watermark follows the Q that closes the page's own content.
            if (mark != std::string::npos && text.compare(0, mark, "Q\n") == 0)
                stream.replaceStreamData("Q\n", QPDFObjectHandle::newNull(), QPDFObjectHandle::newNull());
            kept.appendItem(stream);
        }
        p.replaceKey("/Contents", kept);
        page->document->edited();
    });
}
