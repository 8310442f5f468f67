// PDF/A-1b conversion of the PDF worker stand-in, in its plainest form: an output intent with the
// ICC profile given, XMP metadata declaring PDF/A-1b (with the document's title, author and dates),
// and PDF 1.4 with no object streams on save.
#include "document.h"

#include <ctime>
#include <qpdf/QUtil.hh>

struct ConvertOptions : Object {
    int type = 0;
    std::string iccFile, iccData;
};

WORKER_API BOOL WorkerCreateConvertOptions(int workspace, int *ref, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerCreateConvertOptions", err, [&] { *ref = addObject(std::make_shared<ConvertOptions>()); });
}

WORKER_API BOOL WorkerReleaseConvertOptions(int workspace, int *ref, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerReleaseConvertOptions", err, [&] { releaseObject(*ref); });
}

WORKER_API BOOL WorkerSetConvertOptionsPdfType(int workspace, int *ref, int type, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetConvertOptionsPdfType", err, [&] {
        if (type != 0)
            fail(SourceWorker, ParamOutOfRange, "only PDF/A-1b is made");
        getObject<ConvertOptions>(*ref)->type = type;
    });
}

WORKER_API BOOL WorkerSetConvertOptionsIccProfileFilename(int workspace, int *ref, const char16_t *file, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetConvertOptionsIccProfileFilename", err, [&] { getObject<ConvertOptions>(*ref)->iccFile = toUtf8(file); });
}

// The profile is copied at once: the caller does not keep it pinned.
WORKER_API BOOL WorkerSetConvertOptionsIccProfileData(int workspace, int *ref, const char *data, int size, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetConvertOptionsIccProfileData", err, [&] { getObject<ConvertOptions>(*ref)->iccData.assign(data, data ? size : 0); });
}

WORKER_API BOOL WorkerConvertDocument(int workspace, int *docInfoRef, int *ref, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerConvertDocument", err, [&] {
        auto doc = getObject<Document>(*docInfoRef);
        auto options = getObject<ConvertOptions>(*ref);
        std::string icc = options->iccData;
        if (icc.empty() && !options->iccFile.empty()) {
            FILE *f = fopen(options->iccFile.c_str(), "rb");
            if (!f)
                fail(SourceLibrary, 1, "the ICC profile cannot be read");
            char chunk[65536];
            size_t n;
            while ((n = fread(chunk, 1, sizeof chunk, f)) > 0)
                icc.append(chunk, n);
            fclose(f);
        }
        // The profile header names its colour space at byte 16.
        std::string space = icc.size() >= 128 ? icc.substr(16, 4) : "";
        int components = space == "RGB " ? 3 : space == "GRAY" ? 1 : space == "CMYK" ? 4 : 0;
        if (components == 0)
            fail(SourceWorker, ParamOutOfRange, "no usable ICC profile");
        QPDF &pdf = *doc->pdf;
        QPDFObjectHandle profile = QPDFObjectHandle::newStream(&pdf, icc);
        profile.getDict().replaceKey("/N", QPDFObjectHandle::newInteger(components));
        QPDFObjectHandle intent = QPDFObjectHandle::parse("<< /Type /OutputIntent /S /GTS_PDFA1 /OutputConditionIdentifier (Custom) /Info (ICC profile) >>");
        intent.replaceKey("/DestOutputProfile", profile);
        QPDFObjectHandle root = pdf.getRoot();
        root.replaceKey("/OutputIntents", QPDFObjectHandle::newArray({intent}));

        QPDFObjectHandle info = pdf.getTrailer().getKey("/Info");
        if (!info.isDictionary()) {
            info = pdf.makeIndirectObject(QPDFObjectHandle::newDictionary());
            pdf.getTrailer().replaceKey("/Info", info);
        }
        auto text = [&](const char *key) { return info.getKey(key).isString() ? info.getKey(key).getUTF8Value() : std::string(); };
        std::string now = QUtil::qpdf_time_to_pdf_time(QUtil::get_current_qpdf_time());
        if (!info.hasKey("/CreationDate"))
            info.replaceKey("/CreationDate", QPDFObjectHandle::newString(now));
        info.replaceKey("/ModDate", QPDFObjectHandle::newString(now));
        auto isoDate = [](const std::string &pdfDate) {
            QUtil::QPDFTime t(0, 0, 0, 0, 0, 0, 0);
            return QUtil::pdf_time_to_qpdf_time(pdfDate, &t) ? QUtil::qpdf_time_to_iso8601(t) : std::string();
        };
        std::string xmp = "<?xpacket begin=\"\xEF\xBB\xBF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\n"
                          "<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">\n"
                          "<rdf:Description rdf:about=\"\" xmlns:pdfaid=\"http://www.aiim.org/pdfa/ns/id/\"><pdfaid:part>1</pdfaid:part><pdfaid:conformance>B</pdfaid:conformance></rdf:Description>\n"
                          "<rdf:Description rdf:about=\"\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title><rdf:Alt><rdf:li xml:lang=\"x-default\">" +
                          xmlEscaped(text("/Title")) + "</rdf:li></rdf:Alt></dc:title><dc:creator><rdf:Seq><rdf:li>" + xmlEscaped(text("/Author")) +
                          "</rdf:li></rdf:Seq></dc:creator></rdf:Description>\n"
                          "<rdf:Description rdf:about=\"\" xmlns:xmp=\"http://ns.adobe.com/xap/1.0/\"><xmp:CreateDate>" + isoDate(text("/CreationDate")) +
                          "</xmp:CreateDate><xmp:ModifyDate>" + isoDate(text("/ModDate")) + "</xmp:ModifyDate></rdf:Description>\n"
                          "</rdf:RDF></x:xmpmeta>\n<?xpacket end=\"w\"?>";
        QPDFObjectHandle metadata = QPDFObjectHandle::newStream(&pdf, xmp);
        metadata.getDict().replaceKey("/Type", QPDFObjectHandle::newName("/Metadata"));
        metadata.getDict().replaceKey("/Subtype", QPDFObjectHandle::newName("/XML"));
        root.replaceKey("/Metadata", metadata);
        doc->version = "1.4";
        doc->edited();
    });
}
