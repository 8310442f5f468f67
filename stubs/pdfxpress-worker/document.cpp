// Documents of the PDF worker stand-in: options, open, create, release.
#include "worker.h"

struct DocumentOptions : Object {
};

WORKER_API BOOL WorkerCreateDocumentOptions(int workspace, int *docOptRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerCreateDocumentOptions", err, [&] {
        workspaceFor(workspace, true);
        *docOptRef = addObject(std::make_shared<DocumentOptions>());
    });
}

WORKER_API BOOL WorkerReleaseDocumentOptions(int workspace, int docOptRef, ErrorInfo *err)
{
    return guarded(workspace, "WorkerReleaseDocumentOptions", err, [&] { releaseObject(docOptRef); });
}
