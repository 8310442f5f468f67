// Text of the PDF worker stand-in: finding it on a page (poppler-cpp's words and their boxes) and
// adding it (laid out here with the widths of the matching installed font, written with a standard
// PDF font of the same family).
#include "document.h"

#include <array>
#include <cmath>
#include <fontconfig/fontconfig.h>
#include <ft2build.h>
#include FT_FREETYPE_H
#include <poppler-document.h>
#include <poppler-page.h>
#include <qpdf/QPDFPageObjectHelper.hh>

// ---- finding ----

struct TextFinderOptions : Object {
    bool ignoreArtifacts = true, ignoreAnnotations = true, ignoreGaps = true;
};

struct Word {
    std::u16string text;
    double left, top, right, bottom;
    std::vector<std::array<double, 4>> chars;
    int start;
};

// The page text in reading order: words separated by a space, lines by a new line. The boxes are
// in page space (origin at the bottom left).
struct TextFinderInfo : Object {
    std::u16string text;
    std::vector<Word> words;
    std::vector<int> wordAt;
};

struct TextMatchOptions : Object {
    int begin = 0, end = 0, before = 0, after = 0;
    bool wholeWords = false;
};

struct Quad {
    float tlh, tlv, trh, trv, blh, blv, brh, brv;
};

struct TextMatchInfo : Object {
    std::u16string match, before, after;
    std::vector<Quad> quads;
};

CREATE_RELEASE(TextFinderOptions)

// poppler's word list holds neither tagged artifacts apart nor annotation text, and joins glyphs
// into words itself: the three settings are kept and change nothing.
#define FINDER_FLAG(name, field) \
    WORKER_API BOOL Worker##name(int workspace, int ref, int value, ErrorInfo *err) \
    { \
        return guarded(workspace, "Worker" #name, err, [&] { getObject<TextFinderOptions>(ref)->field = value != 0; }); \
    }
FINDER_FLAG(SetTextFinderOptionsIgnoreTaggedPdfArtifacts, ignoreArtifacts)
FINDER_FLAG(SetTextFinderOptionsIgnoreTextAnnotations, ignoreAnnotations)
FINDER_FLAG(SetTextFinderOptionsIgnoreCharacterGaps, ignoreGaps)

CREATE_RELEASE(TextFinderInfo)

WORKER_API BOOL WorkerGenerateTextFinderInfo(int workspace, int docInfoRef, int pageNumber, int infoRef, int optionsRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGenerateTextFinderInfo", err, [&] {
        auto doc = getObject<Document>(docInfoRef);
        auto info = getObject<TextFinderInfo>(infoRef);
        getObject<TextFinderOptions>(optionsRef);
        doc->page(pageNumber);
        const std::string &bytes = doc->bytes(true);
        std::unique_ptr<poppler::document> pdf(poppler::document::load_from_raw_data(bytes.data(), (int)bytes.size()));
        std::unique_ptr<poppler::page> page(pdf ? pdf->create_page(pageNumber) : nullptr);
        if (!page)
            fail(SourceLibrary, 1, "the page text cannot be read");
        double height = page->page_rect().height();
        info->text.clear();
        info->words.clear();
        info->wordAt.clear();
        std::vector<poppler::text_box> boxes = page->text_list();
        for (size_t i = 0; i < boxes.size(); i++) {
            Word word;
            poppler::ustring text = boxes[i].text();
            word.text.assign(text.begin(), text.end());
            poppler::rectf box = boxes[i].bbox();
            word.left = box.left();
            word.right = box.right();
            word.top = height - box.top();
            word.bottom = height - box.bottom();
            for (size_t c = 0; c < word.text.size(); c++) {
                poppler::rectf cb = boxes[i].char_bbox(c);
                word.chars.push_back({cb.left(), height - cb.top(), cb.right(), height - cb.bottom()});
            }
            word.start = (int)info->text.size();
            info->text += word.text;
            info->wordAt.insert(info->wordAt.end(), word.text.size(), (int)info->words.size());
            if (i + 1 < boxes.size()) {
                bool newLine = std::fabs(boxes[i + 1].bbox().top() - box.top()) > box.height() / 2;
                if (newLine || boxes[i].has_space_after()) {
                    info->text += newLine ? u'\n' : u' ';
                    info->wordAt.push_back(-1);
                }
            }
            info->words.push_back(word);
        }
    });
}

WORKER_API BOOL WorkerGetTextFinderInfoPageText(int workspace, int ref, const char16_t **text, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetTextFinderInfoPageText", err, [&] { *text = getObject<TextFinderInfo>(ref)->text.c_str(); });
}

CREATE_RELEASE(TextMatchOptions)

#define MATCH_SETTING(name, field) \
    WORKER_API BOOL Worker##name(int workspace, int ref, int value, ErrorInfo *err) \
    { \
        return guarded(workspace, "Worker" #name, err, [&] { getObject<TextMatchOptions>(ref)->field = value; }); \
    }
MATCH_SETTING(SetTextMatchOptionsBeginTextOffset, begin)
MATCH_SETTING(SetTextMatchOptionsEndTextOffset, end)
MATCH_SETTING(SetTextMatchOptionsWordsBeforeMatch, before)
MATCH_SETTING(SetTextMatchOptionsWordsAfterMatch, after)
MATCH_SETTING(SetTextMatchOptionsReturnCompleteWords, wholeWords)

CREATE_RELEASE(TextMatchInfo)

// The match is the page text from the begin offset to the end offset (both included), widened to
// whole words when asked; the context is the words around it; each word it touches gives a
// quadrilateral (of the characters it covers).
WORKER_API BOOL WorkerGenerateTextMatchInfo(int workspace, int optionsRef, int infoRef, int finderRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGenerateTextMatchInfo", err, [&] {
        auto options = getObject<TextMatchOptions>(optionsRef);
        auto info = getObject<TextMatchInfo>(infoRef);
        auto finder = getObject<TextFinderInfo>(finderRef);
        int size = (int)finder->text.size();
        int begin = options->begin, end = options->end;
        if (begin < 0 || end < begin || end >= size)
            fail(SourceWorker, ParamOutOfRange, "the offsets are outside the page text");
        if (options->wholeWords) {
            if (finder->wordAt[begin] >= 0)
                begin = finder->words[finder->wordAt[begin]].start;
            if (finder->wordAt[end] >= 0) {
                const Word &w = finder->words[finder->wordAt[end]];
                end = w.start + (int)w.text.size() - 1;
            }
        }
        info->match = finder->text.substr(begin, end - begin + 1);
        info->quads.clear();
        int first = -1, last = -1;
        for (int at = begin; at <= end; at++) {
            int index = finder->wordAt[at];
            if (index < 0 || index == last)
                continue;
            if (first < 0)
                first = index;
            last = index;
            const Word &w = finder->words[index];
            int from = std::max(begin, w.start) - w.start, to = std::min(end, w.start + (int)w.text.size() - 1) - w.start;
            double left = w.chars[from][0], right = w.chars[to][2];
            if (from == 0 && to == (int)w.text.size() - 1) {
                left = w.left;
                right = w.right;
            }
            info->quads.push_back({(float)left, (float)w.top, (float)right, (float)w.top, (float)left, (float)w.bottom, (float)right, (float)w.bottom});
        }
        auto join = [&](int from, int to) {
            std::u16string out;
            for (int i = std::max(0, from); i <= to && i < (int)finder->words.size(); i++)
                out += (out.empty() ? u"" : u" ") + finder->words[i].text;
            return out;
        };
        info->before = first < 0 ? u"" : join(first - options->before, first - 1);
        info->after = last < 0 ? u"" : join(last + 1, last + options->after);
    });
}

WORKER_API BOOL WorkerGetTextMatchInfoMatchText(int workspace, int ref, const char16_t **text, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetTextMatchInfoMatchText", err, [&] { *text = getObject<TextMatchInfo>(ref)->match.c_str(); });
}

WORKER_API BOOL WorkerGetTextMatchInfoContextBefore(int workspace, int ref, const char16_t **text, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetTextMatchInfoContextBefore", err, [&] { *text = getObject<TextMatchInfo>(ref)->before.c_str(); });
}

WORKER_API BOOL WorkerGetTextMatchInfoContextAfter(int workspace, int ref, const char16_t **text, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetTextMatchInfoContextAfter", err, [&] { *text = getObject<TextMatchInfo>(ref)->after.c_str(); });
}

WORKER_API BOOL WorkerGetTextMatchInfoNumQuads(int workspace, int ref, int *count, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetTextMatchInfoNumQuads", err, [&] { *count = (int)getObject<TextMatchInfo>(ref)->quads.size(); });
}

WORKER_API BOOL WorkerGetTextMatchInfoNthQuad(int workspace, int ref, int index, Quad *quad, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetTextMatchInfoNthQuad", err, [&] {
        auto info = getObject<TextMatchInfo>(ref);
        if (index < 0 || index >= (int)info->quads.size())
            fail(SourceWorker, ParamOutOfRange, "no quadrilateral " + std::to_string(index));
        *quad = info->quads[index];
    });
}

// ---- adding ----

struct TextBlock : Object {
    int family = Serif, bold = 0, italic = 0, renderMode = 2, wrap = 0;
    double size = 18, box[4] = {72, 72, 468, 648};
    std::u16string text;
};

CREATE_RELEASE(TextBlock, void *)

#define BLOCK_SETTING(name, type, field) \
    WORKER_API BOOL Worker##name(int workspace, int ref, type value, ErrorInfo *err, void *) \
    { \
        return guarded(workspace, "Worker" #name, err, [&] { getObject<TextBlock>(ref)->field = value; }); \
    }
BLOCK_SETTING(SetTextBlockFontFamily, int, family)
BLOCK_SETTING(SetTextBlockFontSize, double, size)
BLOCK_SETTING(SetTextBlockFontWeight, int, bold)
BLOCK_SETTING(SetTextBlockDecoration, int, italic)
BLOCK_SETTING(SetTextBlockRenderMode, int, renderMode)
BLOCK_SETTING(SetTextBlockWrapMode, int, wrap)

WORKER_API BOOL WorkerSetTextBlockTextBox(int workspace, int ref, double x, double y, double w, double h, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetTextBlockTextBox", err, [&] {
        double *box = getObject<TextBlock>(ref)->box;
        box[0] = x;
        box[1] = y;
        box[2] = w;
        box[3] = h;
    });
}

WORKER_API BOOL WorkerSetTextBlockText(int workspace, int ref, const char16_t *text, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetTextBlockText", err, [&] { getObject<TextBlock>(ref)->text = text ? text : u""; });
}

// The installed font fontconfig gives for the family and style: its advance widths (per 1000 of
// the size) for WinAnsi codes 32-255, which stand for the same Unicode characters here, and its
// ascent and descent.
Metrics metricsFor(int family, bool bold, bool italic)
{
    static const char *families[] = {"monospace", "sans-serif", "serif"};
    FcInit();
    FcPattern *pattern = FcPatternBuild(nullptr, FC_FAMILY, FcTypeString, families[family], FC_WEIGHT, FcTypeInteger, bold ? FC_WEIGHT_BOLD : FC_WEIGHT_REGULAR,
                                        FC_SLANT, FcTypeInteger, italic ? FC_SLANT_ITALIC : FC_SLANT_ROMAN, (char *)nullptr);
    FcConfigSubstitute(nullptr, pattern, FcMatchPattern);
    FcDefaultSubstitute(pattern);
    FcResult result;
    FcPattern *match = FcFontMatch(nullptr, pattern, &result);
    FcPatternDestroy(pattern);
    FcChar8 *file = nullptr;
    if (!match || FcPatternGetString(match, FC_FILE, 0, &file) != FcResultMatch)
        fail(SourceWorker, NoValidFontFound, "no installed font for the family");
    FT_Library library;
    FT_Face face;
    if (FT_Init_FreeType(&library) != 0 || FT_New_Face(library, (const char *)file, 0, &face) != 0) {
        FcPatternDestroy(match);
        fail(SourceWorker, NoValidFontFound, "the font cannot be read");
    }
    FcPatternDestroy(match);
    Metrics m;
    double em = face->units_per_EM;
    for (int c = 32; c < 256; c++)
        if (FT_Load_Char(face, c, FT_LOAD_NO_SCALE) == 0)
            m.widths[c] = face->glyph->advance.x * 1000.0 / em;
    m.ascent = face->ascender * 1000.0 / em;
    m.descent = -face->descender * 1000.0 / em;
    FT_Done_Face(face);
    FT_Done_FreeType(library);
    return m;
}

std::string standardFont(int family, bool bold, bool italic)
{
    if (family == Monospace)
        return bold ? (italic ? "Courier-BoldOblique" : "Courier-Bold") : (italic ? "Courier-Oblique" : "Courier");
    if (family == SansSerif)
        return bold ? (italic ? "Helvetica-BoldOblique" : "Helvetica-Bold") : (italic ? "Helvetica-Oblique" : "Helvetica");
    return bold ? (italic ? "Times-BoldItalic" : "Times-Bold") : (italic ? "Times-Italic" : "Times-Roman");
}

static std::string pdfString(const std::string &bytes)
{
    std::string out = "(";
    for (unsigned char c : bytes) {
        if (c == '(' || c == ')' || c == '\\')
            out += '\\';
        out += (char)c;
    }
    return out + ")";
}

static std::string number(double value)
{
    char text[32];
    snprintf(text, sizeof text, "%.3f", value);
    return text;
}

// Lays the text out in the box from its top: lines break at new lines, and at white space when the
// wrap mode asks; text that does not fit ends in TextOutOfBounds.
WORKER_API BOOL WorkerAddTextBlockToDocument(int workspace, int ref, int docInfoRef, int pageNumber, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerAddTextBlockToDocument", err, [&] {
        auto block = getObject<TextBlock>(ref);
        auto doc = getObject<Document>(docInfoRef);
        QPDFObjectHandle page = doc->page(pageNumber);
        QPDFObjectHandle::Rectangle media = QPDFPageObjectHelper(page).getMediaBox().getArrayAsRectangle();
        double x = block->box[0], y = block->box[1], w = block->box[2], h = block->box[3];
        if (w <= 0 || h <= 0 || x < media.llx || y < media.lly || x + w > media.urx + 0.001 || y + h > media.ury + 0.001)
            fail(SourceWorker, TextBoxExceedsPageBounds, "the text box exceeds the page");
        if (block->family < Monospace || block->family > Serif)
            fail(SourceWorker, NoValidFontFound, "unknown font family");
        std::string encoded;
        for (char16_t c : block->text) {
            if (c != '\n' && c != '\r' && (c < 32 || (c > 126 && c < 160) || c > 255))
                fail(SourceWorker, NoValidFontFound, "the font has no character for some of the text");
            encoded += (char)c;
        }
        Metrics metrics = metricsFor(block->family, block->bold != 0, block->italic != 0);
        double size = block->size;
        auto width = [&](const std::string &s) {
            double total = 0;
            for (unsigned char c : s)
                total += metrics.widths[c];
            return total * size / 1000;
        };
        std::vector<std::string> lines;
        size_t at = 0;
        while (at <= encoded.size()) {
            size_t next = encoded.find_first_of("\r\n", at);
            std::string paragraph = encoded.substr(at, next == std::string::npos ? std::string::npos : next - at);
            if (block->wrap == 0) {
                if (width(paragraph) > w)
                    fail(SourceWorker, TextOutOfBounds, "a line is wider than the text box");
                lines.push_back(paragraph);
            } else {
                std::string line;
                size_t pos = 0;
                while (pos <= paragraph.size()) {
                    size_t space = paragraph.find(' ', pos);
                    std::string word = paragraph.substr(pos, space == std::string::npos ? std::string::npos : space - pos);
                    std::string candidate = line.empty() ? word : line + " " + word;
                    if (width(candidate) <= w)
                        line = candidate;
                    else {
                        if (width(word) > w)
                            fail(SourceWorker, TextOutOfBounds, "a word is wider than the text box");
                        lines.push_back(line);
                        line = word;
                    }
                    if (space == std::string::npos)
                        break;
                    pos = space + 1;
                }
                lines.push_back(line);
            }
            if (next == std::string::npos)
                break;
            at = next + (encoded.compare(next, 2, "\r\n") == 0 ? 2 : 1);
        }
        double leading = size * 1.2;
        double ascent = metrics.ascent * size / 1000, descent = metrics.descent * size / 1000;
        if (ascent + descent + leading * (lines.size() - 1) > h + 0.001)
            fail(SourceWorker, TextOutOfBounds, "the text is taller than the text box");

        std::string fontName = standardFont(block->family, block->bold != 0, block->italic != 0);
        QPDFObjectHandle widths = QPDFObjectHandle::newArray();
        for (int c = 32; c < 256; c++)
            widths.appendItem(QPDFObjectHandle::newReal(metrics.widths[c], 3));
        QPDFObjectHandle font = QPDFObjectHandle::newDictionary();
        font.replaceKey("/Type", QPDFObjectHandle::newName("/Font"));
        font.replaceKey("/Subtype", QPDFObjectHandle::newName("/Type1"));
        font.replaceKey("/BaseFont", QPDFObjectHandle::newName("/" + fontName));
        font.replaceKey("/Encoding", QPDFObjectHandle::newName("/WinAnsiEncoding"));
        font.replaceKey("/FirstChar", QPDFObjectHandle::newInteger(32));
        font.replaceKey("/LastChar", QPDFObjectHandle::newInteger(255));
        font.replaceKey("/Widths", widths);
        QPDFPageObjectHelper helper(page);
        QPDFObjectHandle resources = pageResources(page);
        if (!resources.hasKey("/Font"))
            resources.replaceKey("/Font", QPDFObjectHandle::newDictionary());
        int suffix = 0;
        std::string key = resources.getUniqueResourceName("/FTxt", suffix);
        resources.getKey("/Font").replaceKey(key, doc->pdf->makeIndirectObject(font));

        std::string content = "q BT " + key + " " + number(size) + " Tf " + std::to_string(block->renderMode) + " Tr " + number(leading) + " TL " +
                              number(x) + " " + number(y + h - ascent) + " Td";
        for (size_t i = 0; i < lines.size(); i++)
            content += (i ? " T* " : " ") + pdfString(lines[i]) + " Tj";
        content += " ET Q\n";
        // The page's own content is wrapped in q ... Q, so that its graphics state does not reach
        // the text.
        helper.addPageContents(QPDFObjectHandle::newStream(doc->pdf.get(), "q\n"), true);
        helper.addPageContents(QPDFObjectHandle::newStream(doc->pdf.get(), "Q\n" + content), false);
        doc->edited();
    });
}
