// Attachments (embedded files) of the PDF worker stand-in, through qpdf's embedded file helpers.
// Their strings go as UTF-8: the MIME type is the embedded stream's /Subtype, the checksum its MD5
// in hexadecimal, the compressed size the size /Params records.
#include "document.h"

#include <qpdf/Buffer.hh>
#include <qpdf/QPDFEFStreamObjectHelper.hh>
#include <qpdf/QPDFEmbeddedFileDocumentHelper.hh>
#include <qpdf/QPDFFileSpecObjectHelper.hh>
#include <qpdf/QUtil.hh>

// The names of a document's attachments when they were counted.
struct AttachmentsInfo : Object {
    std::vector<std::string> names;
};

// An attachment of a document, or the values of one to add.
struct AttachmentInfo : Object {
    std::shared_ptr<Document> document;
    QPDFObjectHandle fileSpec;
    std::string name, mimeType, description, creationDate, modDate, checkSum, data;
    bool compress = true;
    int size = 0;
};

WORKER_API BOOL WorkerReleaseAttachmentsInfo(int workspace, int ref, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerReleaseAttachmentsInfo", err, [&] { releaseObject(ref); });
}

WORKER_API BOOL WorkerReleaseAttachmentInfo(int workspace, int ref, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerReleaseAttachmentInfo", err, [&] { releaseObject(ref); });
}

WORKER_API BOOL WorkerCreateAttachmentInfo(int workspace, int *ref, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerCreateAttachmentInfo", err, [&] { *ref = addObject(std::make_shared<AttachmentInfo>()); });
}

WORKER_API BOOL WorkerGetAttachmentCount(int workspace, int docInfoRef, int *ref, int *count, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetAttachmentCount", err, [&] {
        auto doc = getObject<Document>(docInfoRef);
        auto info = std::make_shared<AttachmentsInfo>();
        for (auto &file : QPDFEmbeddedFileDocumentHelper(*doc->pdf).getEmbeddedFiles())
            info->names.push_back(file.first);
        *count = (int)info->names.size();
        *ref = addObject(info);
    });
}

static std::string nameAt(int attachmentsRef, int index)
{
    auto names = getObject<AttachmentsInfo>(attachmentsRef);
    if (index < 0 || index >= (int)names->names.size())
        fail(SourceWorker, ParamOutOfRange, "no attachment " + std::to_string(index));
    return names->names[index];
}

// Reads the attachment's values into the info.
static void load(AttachmentInfo &a)
{
    QPDFFileSpecObjectHelper spec(a.fileSpec);
    QPDFEFStreamObjectHelper stream(spec.getEmbeddedFileStream());
    a.name = spec.getFilename();
    a.description = spec.getDescription();
    a.mimeType = stream.getSubtype();
    a.creationDate = stream.getCreationDate();
    a.modDate = stream.getModDate();
    a.checkSum = QUtil::hex_encode(stream.getChecksum());
    a.size = (int)stream.getSize();
    a.compress = stream.getObjectHandle().getDict().hasKey("/Filter");
    std::shared_ptr<Buffer> data = stream.getObjectHandle().getStreamData(qpdf_dl_all);
    a.data.assign((const char *)data->getBuffer(), data->getSize());
}

WORKER_API BOOL WorkerGetAttachmentByIndex(int workspace, int docInfoRef, int attachmentsRef, int *ref, int index, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetAttachmentByIndex", err, [&] {
        auto doc = getObject<Document>(docInfoRef);
        auto spec = QPDFEmbeddedFileDocumentHelper(*doc->pdf).getEmbeddedFile(nameAt(attachmentsRef, index));
        if (!spec)
            fail(SourceWorker, ParamOutOfRange, "the attachment is gone");
        auto info = std::make_shared<AttachmentInfo>();
        info->document = doc;
        info->fileSpec = spec->getObjectHandle();
        load(*info);
        *ref = addObject(info);
    });
}

WORKER_API BOOL WorkerDeleteAttachment(int workspace, int docInfoRef, int attachmentsRef, int index, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerDeleteAttachment", err, [&] {
        auto doc = getObject<Document>(docInfoRef);
        QPDFEmbeddedFileDocumentHelper(*doc->pdf).removeEmbeddedFile(nameAt(attachmentsRef, index));
        doc->edited();
    });
}

#define ATTACHMENT_TEXT(name, field) \
    WORKER_API BOOL WorkerGetAttachment##name(int workspace, int ref, const char **value, ErrorInfo *err, void *) \
    { \
        return guarded(workspace, "WorkerGetAttachment" #name, err, [&] { *value = getObject<AttachmentInfo>(ref)->field.c_str(); }); \
    } \
    WORKER_API BOOL WorkerSetNewAttachment##name(int workspace, int ref, const char *value, ErrorInfo *err, void *) \
    { \
        return guarded(workspace, "WorkerSetNewAttachment" #name, err, [&] { getObject<AttachmentInfo>(ref)->field = value ? value : ""; }); \
    } \
    WORKER_API BOOL WorkerSetAttachment##name(int workspace, int ref, const char *value, ErrorInfo *err, void *) \
    { \
        return guarded(workspace, "WorkerSetAttachment" #name, err, [&] { \
            auto a = getObject<AttachmentInfo>(ref); \
            a->field = value ? value : ""; \
            store(*a); \
        }); \
    }

// Writes the info's values to its attachment in the document.
static void store(AttachmentInfo &a)
{
    if (!a.document)
        fail(SourceWorker, ParamOutOfRange, "the attachment belongs to no document");
    QPDFFileSpecObjectHelper spec(a.fileSpec);
    std::string oldName = spec.getFilename();
    QPDFEFStreamObjectHelper stream = QPDFEFStreamObjectHelper::createEFStream(*a.document->pdf, a.data);
    if (!a.mimeType.empty())
        stream.setSubtype(a.mimeType);
    if (!a.creationDate.empty())
        stream.setCreationDate(a.creationDate);
    if (!a.modDate.empty())
        stream.setModDate(a.modDate);
    QPDFFileSpecObjectHelper newSpec = QPDFFileSpecObjectHelper::createFileSpec(*a.document->pdf, a.name, stream);
    newSpec.setDescription(a.description);
    QPDFEmbeddedFileDocumentHelper files(*a.document->pdf);
    if (oldName != a.name)
        files.removeEmbeddedFile(oldName);
    files.replaceEmbeddedFile(a.name, newSpec);
    a.fileSpec = newSpec.getObjectHandle();
    load(a);
    a.document->edited();
}

ATTACHMENT_TEXT(Name, name)
ATTACHMENT_TEXT(MIMEType, mimeType)
ATTACHMENT_TEXT(Description, description)
ATTACHMENT_TEXT(CreationDate, creationDate)
ATTACHMENT_TEXT(ModificationDate, modDate)

// The checksum qpdf computes from the data: a given one is taken and then replaced.
WORKER_API BOOL WorkerGetAttachmentCheckSum(int workspace, int ref, const char **value, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetAttachmentCheckSum", err, [&] { *value = getObject<AttachmentInfo>(ref)->checkSum.c_str(); });
}

WORKER_API BOOL WorkerSetNewAttachmentCheckSum(int workspace, int ref, const char *value, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetNewAttachmentCheckSum", err, [&] { getObject<AttachmentInfo>(ref)->checkSum = value ? value : ""; });
}

WORKER_API BOOL WorkerSetAttachmentCheckSum(int workspace, int ref, const char *value, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetAttachmentCheckSum", err, [&] { getObject<AttachmentInfo>(ref); });
}

WORKER_API BOOL WorkerGetAttachmentCompress(int workspace, int ref, int *value, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetAttachmentCompress", err, [&] { *value = getObject<AttachmentInfo>(ref)->compress; });
}

WORKER_API BOOL WorkerSetNewAttachmentCompress(int workspace, int ref, int value, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetNewAttachmentCompress", err, [&] { getObject<AttachmentInfo>(ref)->compress = value; });
}

// Embedded streams are written compressed as the document's other streams are.
WORKER_API BOOL WorkerSetAttachmentCompress(int workspace, int ref, int value, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetAttachmentCompress", err, [&] { getObject<AttachmentInfo>(ref)->compress = value; });
}

WORKER_API BOOL WorkerGetAttachmentCompressedSize(int workspace, int ref, int *value, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetAttachmentCompressedSize", err, [&] { *value = getObject<AttachmentInfo>(ref)->size; });
}

// The data stays owned by the info; its pointer is valid even for no bytes.
WORKER_API BOOL WorkerGetAttachmentData(int workspace, int ref, const char **data, int *length, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerGetAttachmentData", err, [&] {
        auto a = getObject<AttachmentInfo>(ref);
        *data = a->data.c_str();
        *length = (int)a->data.size();
    });
}

WORKER_API BOOL WorkerSetNewAttachmentData(int workspace, int ref, const char **data, int length, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetNewAttachmentData", err, [&] { getObject<AttachmentInfo>(ref)->data.assign(*data, *data ? length : 0); });
}

WORKER_API BOOL WorkerSetAttachmentData(int workspace, int ref, const char **data, int length, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerSetAttachmentData", err, [&] {
        auto a = getObject<AttachmentInfo>(ref);
        a->data.assign(*data, *data ? length : 0);
        store(*a);
    });
}

WORKER_API BOOL WorkerAddAttachment(int workspace, int docInfoRef, int ref, ErrorInfo *err, void *)
{
    return guarded(workspace, "WorkerAddAttachment", err, [&] {
        auto a = getObject<AttachmentInfo>(ref);
        auto doc = getObject<Document>(docInfoRef);
        if (a->name.empty())
            fail(SourceWorker, ParamOutOfRange, "an attachment needs a name");
        a->document = doc;
        a->fileSpec = QPDFObjectHandle::parse("<< /Type /Filespec >>");
        store(*a);
    });
}
