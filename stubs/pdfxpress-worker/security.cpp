// Security of the PDF worker stand-in: what an encrypted document allows, and the encryption the
// next save applies (qpdf's writer does the encrypting).
#include "document.h"

#include <qpdf/QPDFExc.hh>
#include <qpdf/QPDFWriter.hh>

// The /P bit (counted from 1) of each permission, in the managed Permission order: Print,
// HighResolutionPrinting, ContentCopyingForAccessibility, ContentCopying,
// SigningAndFillingOfFormFields, Commenting, DocumentAssembly, ChangingTheDocument.
static const int permissionBits[] = {3, 12, 10, 5, 9, 6, 11, 4};
enum { NotAllowed, Allowed, NotApplicable };

static bool allowed(int p, int bit) { return (p >> (bit - 1)) & 1; }

// The security read from a document, or being built for it; writing to it makes it the security
// of the document's next save.
struct SecurityInfo : Object {
    std::shared_ptr<Document> document;
    std::shared_ptr<SecuritySettings> settings = std::make_shared<SecuritySettings>();

    SecuritySettings &change()
    {
        if (document)
            document->newSecurity = settings;
        return *settings;
    }
};

void applySecurity(Document &doc, QPDFWriter &writer)
{
    if (!doc.newSecurity) {
        writer.setPreserveEncryption(!doc.securityRemoved);
        return;
    }
    SecuritySettings &s = *doc.newSecurity;
    int p = s.permissions;
    const char *user = s.user.c_str(), *owner = s.owner.c_str();
    qpdf_r3_print_e print = !allowed(p, 3) ? qpdf_r3p_none : allowed(p, 12) ? qpdf_r3p_full : qpdf_r3p_low;
    switch (s.method) {
    case 0:
        writer.setR2EncryptionParametersInsecure(user, owner, allowed(p, 3), allowed(p, 4), allowed(p, 5), allowed(p, 6));
        break;
    case 1:
        writer.setR3EncryptionParametersInsecure(user, owner, allowed(p, 10), allowed(p, 5), allowed(p, 11), allowed(p, 6), allowed(p, 9), allowed(p, 4), print);
        break;
    case 2:
    case 3:
        writer.setR4EncryptionParametersInsecure(user, owner, allowed(p, 10), allowed(p, 5), allowed(p, 11), allowed(p, 6), allowed(p, 9), allowed(p, 4), print, true, s.method == 3);
        break;
    default:
        writer.setR6EncryptionParameters(user, owner, allowed(p, 10), allowed(p, 5), allowed(p, 11), allowed(p, 6), allowed(p, 9), allowed(p, 4), print, true);
    }
}

CREATE_RELEASE(SecurityInfo)

// Reads a document's security. An owner password given must be the document's: it grants the
// owner's rights.
WORKER_API BOOL WorkerDocumentGetSecurityInfo(int workspace, int docInfoRef, int ref, const char *ownerPassword, uint8_t *ownerRights, uint8_t *hasSecurity, uint8_t *usedUserPassword, ErrorInfo *err)
{
    return guarded(workspace, "WorkerDocumentGetSecurityInfo", err, [&] {
        auto doc = getObject<Document>(docInfoRef);
        auto info = getObject<SecurityInfo>(ref);
        info->document = doc;
        int R = 0, P = 0, V = 0;
        QPDF::encryption_method_e stream, string, file;
        *hasSecurity = *ownerRights = *usedUserPassword = 0;
        if (doc->newSecurity) {
            // Security added or changed in this session, for the next save.
            *hasSecurity = *ownerRights = 1;
            info->settings = doc->newSecurity;
            return;
        }
        if (doc->securityRemoved || !doc->pdf->isEncrypted(R, P, V, stream, string, file))
            return;
        *hasSecurity = 1;
        *usedUserPassword = doc->pdf->userPasswordMatched() && !doc->password.empty();
        std::string owner = ownerPassword ? ownerPassword : "";
        bool ownerMatched = doc->pdf->ownerPasswordMatched() && !doc->password.empty() && (owner.empty() || owner == doc->password);
        if (!owner.empty() && !ownerMatched) {
            QPDF probe;
            probe.setSuppressWarnings(true);
            bool opened = true;
            try {
                probe.processMemoryFile("security", doc->source.data(), doc->source.size(), owner.c_str());
            } catch (const QPDFExc &) {
                opened = false;
            }
            if (!opened || !probe.ownerPasswordMatched())
                fail(SourceWorker, InvalidOwnerPassword, "the owner password is not the document's");
            ownerMatched = true;
        }
        *ownerRights = ownerMatched;
        SecuritySettings &s = *info->settings;
        s.owner = ownerMatched ? (owner.empty() ? doc->password : owner) : "";
        s.user = *usedUserPassword ? doc->password : "";
        s.permissions = P;
        s.method = R <= 2 ? 0 : R == 3 ? 1 : R == 4 ? (stream == QPDF::e_aes ? 3 : 2) : 4;
    });
}

WORKER_API BOOL WorkerDocumentGetEncryptMethod(int workspace, int docInfoRef, int ref, int *method, ErrorInfo *err)
{
    return guarded(workspace, "WorkerDocumentGetEncryptMethod", err, [&] { *method = getObject<SecurityInfo>(ref)->settings->method; });
}

// Under RC4 40-bit encryption only printing, changing, copying and commenting have a bit.
WORKER_API BOOL WorkerDocumentIsPermissionAllowed(int workspace, int docInfoRef, int ref, int method, int permission, int *status, ErrorInfo *err)
{
    return guarded(workspace, "WorkerDocumentIsPermissionAllowed", err, [&] {
        if (permission < 0 || permission > 7)
            fail(SourceWorker, ParamOutOfRange, "unknown permission");
        int bit = permissionBits[permission];
        if (method == 0 && bit >= 9)
            *status = NotApplicable;
        else
            *status = allowed(getObject<SecurityInfo>(ref)->settings->permissions, bit) ? Allowed : NotAllowed;
    });
}

WORKER_API BOOL WorkerDocumentSetPermissionAllowed(int workspace, int docInfoRef, int ref, int method, int permission, uint8_t isAllowed, ErrorInfo *err)
{
    return guarded(workspace, "WorkerDocumentSetPermissionAllowed", err, [&] {
        if (permission < 0 || permission > 7)
            fail(SourceWorker, ParamOutOfRange, "unknown permission");
        SecuritySettings &s = getObject<SecurityInfo>(ref)->change();
        int mask = 1 << (permissionBits[permission] - 1);
        s.permissions = isAllowed ? (s.permissions | mask) : (s.permissions & ~mask);
    });
}

WORKER_API BOOL WorkerDocumentSetUserPassword(int workspace, int docInfoRef, int ref, const char *password, ErrorInfo *err)
{
    return guarded(workspace, "WorkerDocumentSetUserPassword", err, [&] { getObject<SecurityInfo>(ref)->change().user = password ? password : ""; });
}

WORKER_API BOOL WorkerDocumentSetOwnerPassword(int workspace, int docInfoRef, int ref, const char *password, ErrorInfo *err)
{
    return guarded(workspace, "WorkerDocumentSetOwnerPassword", err, [&] { getObject<SecurityInfo>(ref)->change().owner = password ? password : ""; });
}

WORKER_API BOOL WorkerDocumentSetEncryptMethod(int workspace, int docInfoRef, int ref, int method, ErrorInfo *err)
{
    return guarded(workspace, "WorkerDocumentSetEncryptMethod", err, [&] {
        if (method < 0 || method > 4)
            fail(SourceWorker, ParamOutOfRange, "unknown encryption method");
        getObject<SecurityInfo>(ref)->change().method = method;
    });
}

// The next save of the document encrypts with what the security info is given.
WORKER_API BOOL WorkerDocumentAddSecurityInfo(int workspace, int docInfoRef, int ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerDocumentAddSecurityInfo", err, [&] {
        auto doc = getObject<Document>(docInfoRef);
        auto info = getObject<SecurityInfo>(ref);
        info->document = doc;
        info->settings = std::make_shared<SecuritySettings>();
        doc->newSecurity = info->settings;
        doc->securityRemoved = false;
    });
}

WORKER_API BOOL WorkerDocumentRemoveSecurityInfo(int workspace, int docInfoRef, int ref, ErrorInfo *err)
{
    return guarded(workspace, "WorkerDocumentRemoveSecurityInfo", err, [&] {
        auto doc = getObject<Document>(docInfoRef);
        doc->newSecurity = nullptr;
        doc->securityRemoved = true;
    });
}
