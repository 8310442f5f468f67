// Stand-in for the native PDF worker (Drarivan.PdfXpress7.Worker.7.3.0.102.dll) of 001_Drarivan,
// built for Linux and loaded by Mono under that file name. The PDF work is handed to qpdf and
// poppler-cpp. This header holds what every part of the worker shares: the error record, the
// workspaces and the handle table; with what it shares with the form-definition worker.
#pragma once

#include "../workers.h"

#include <cstdint>
#include <map>
#include <memory>
#include <mutex>
#include <string>

#define WORKER_API extern "C" __attribute__((visibility("default")))

typedef int BOOL;

// The managed WorkerErrorInfo: Code, then the message inline as 512 UTF-16 units.
struct ErrorInfo {
    int32_t code;
    char16_t message[512];
};

// Sources (bits 16-23 of a code) and codes, as the managed ErrorHandler enums define them.
// SourceLibrary is none of the managed ones: ErrorHandler makes a PdfXpressLibraryException of it.
enum { SourceCos = 1, SourcePDDoc = 2, SourceLibrary = 3, SourceWorker = 255 };
enum { CosFileRepairFailed = 1 };
enum { PDDocDamagedFile = 1, PDDocInvalidPassword = 2 };
enum {
    MissingResource = 1, NotInitialized, ParamOutOfRange, ParamOutOfRange1, PageOutOfRange, NoLicense,
    Interrupted, NoBookmarkWithID, ExpectedSubtypeMissing, TextOutOfBounds, NoValidFontFound,
    TextBoxExceedsPageBounds, PageMissingGraphics, ExtractedImageIndexInvalid, ImageHasNotBeenExtracted,
    InvalidOwnerPassword
};

// Thrown inside an entry point; the entry's guard turns it into FALSE plus the error record.
struct WorkerError {
    int source;
    int code;
    std::string message;
};

[[noreturn]] void fail(int source, int code, const std::string &message);

struct Workspace {
    bool initialized = false;
    bool debug = false;
    int errorLevel = 0;
    std::u16string logFile;
    int evalMode = 0;
    void *designRunProc = nullptr;
    void log(const std::string &line);
};

// Every object the worker hands out gets a handle from one counter, unique across kinds.
struct Object {
    virtual ~Object() {}
};

int addObject(std::shared_ptr<Object> object);
std::shared_ptr<Object> findObject(int handle);
void releaseObject(int handle);

template <class T> std::shared_ptr<T> getObject(int handle, int code = ParamOutOfRange)
{
    std::shared_ptr<T> object = std::dynamic_pointer_cast<T>(findObject(handle));
    if (!object)
        fail(SourceWorker, code, "invalid reference " + std::to_string(handle));
    return object;
}

// The workspace of a call; an engine call (initialized = true) fails before Initialize.
Workspace &workspaceFor(int id, bool initialized);


// Runs the body of an entry point: TRUE and a cleared record on success, FALSE with the code
// and message on failure. The call is written to the workspace's debug log.
template <class F> BOOL guarded(int workspace, const char *function, ErrorInfo *err, F body)
{
    extern std::recursive_mutex workerLock;
    extern void record(int workspace, const char *function, ErrorInfo *err, const WorkerError *error);
    std::lock_guard<std::recursive_mutex> hold(workerLock);
    try {
        body();
        record(workspace, function, err, nullptr);
        return 1;
    } catch (const WorkerError &e) {
        record(workspace, function, err, &e);
        return 0;
    } catch (const std::exception &e) {
        WorkerError error{SourceLibrary, 1, e.what()};
        record(workspace, function, err, &error);
        return 0;
    }
}

// The Create and Release entry points of an options or info type: a new object in the handle
// table, and its release. Further parameters (the user data some entry points take) follow err.
#define CREATE_RELEASE(type, ...) \
    WORKER_API BOOL WorkerCreate##type(int workspace, int *ref, ErrorInfo *err, ##__VA_ARGS__) \
    { \
        return guarded(workspace, "WorkerCreate" #type, err, [&] { *ref = addObject(std::make_shared<type>()); }); \
    } \
    WORKER_API BOOL WorkerRelease##type(int workspace, int ref, ErrorInfo *err, ##__VA_ARGS__) \
    { \
        return guarded(workspace, "WorkerRelease" #type, err, [&] { releaseObject(ref); }); \
    }
