// Workspaces, handles, errors, debug log and licensing of the PDF worker stand-in.
#include "worker.h"

#include <cstdio>
#include <cstring>
#include <fstream>

std::recursive_mutex workerLock;

// Never destroyed: objects still held at exit would be destroyed after the libraries they use.
static std::map<int, std::unique_ptr<Workspace>> &workspaces = *new std::map<int, std::unique_ptr<Workspace>>();
static std::map<int, std::shared_ptr<Object>> &objects = *new std::map<int, std::shared_ptr<Object>>();
static int lastHandle = 0;

void fail(int source, int code, const std::string &message)
{
    throw WorkerError{source, code, message};
}

int addObject(std::shared_ptr<Object> object)
{
    objects[++lastHandle] = object;
    return lastHandle;
}

std::shared_ptr<Object> findObject(int handle)
{
    auto found = objects.find(handle);
    return found == objects.end() ? nullptr : found->second;
}

// Releasing 0 does nothing and succeeds.
void releaseObject(int handle)
{
    if (handle != 0 && objects.erase(handle) == 0)
        fail(SourceWorker, ParamOutOfRange, "invalid reference " + std::to_string(handle));
}

Workspace &workspaceFor(int id, bool initialized)
{
    auto found = workspaces.find(id);
    if (found == workspaces.end())
        fail(SourceWorker, ParamOutOfRange, "invalid workspace " + std::to_string(id));
    if (initialized && !found->second->initialized)
        fail(SourceWorker, NotInitialized, "the workspace is not initialized");
    return *found->second;
}

// Appends a line to the log file while Debug is on.
void Workspace::log(const std::string &line)
{
    if (!debug || logFile.empty())
        return;
    std::ofstream out(toUtf8(logFile.c_str()), std::ios::app);
    out << line << "\n";
}

// Fills the error record of a failed call (a successful one leaves it as it was: callers release
// with the record of a failure before they read it) and writes the call to the log: errors at
// every level, each call from Development (1) on, with the source file at Detailed (2).
void record(int workspace, const char *function, ErrorInfo *err, const WorkerError *error)
{
    if (err && error) {
        memset(err, 0, sizeof *err);
        err->code = (error->source << 16) | error->code;
        std::u16string message = toUtf16(error->message);
        message.resize(std::min<size_t>(message.size(), 511));
        memcpy(err->message, message.data(), message.size() * sizeof(char16_t));
    }
    auto found = workspaces.find(workspace);
    if (found == workspaces.end())
        return;
    Workspace &ws = *found->second;
    std::string where = ws.errorLevel >= 2 ? std::string(__FILE__) + ": " : std::string();
    if (error)
        ws.log(where + function + ": error " + std::to_string((error->source << 16) | error->code) + ": " + error->message);
    else if (ws.errorLevel >= 1)
        ws.log(where + function);
}

struct WorkspaceInfo {
    const char *clientName;
    const char *clientModule;
    const char *clientDescription;
};

WORKER_API BOOL WorkerCreateWorkspace(int *workspaceId, int controlType, WorkspaceInfo *info, ErrorInfo *err)
{
    return guarded(0, "WorkerCreateWorkspace", err, [&] {
        int id = ++lastHandle;
        workspaces[id].reset(new Workspace());
        *workspaceId = id;
        // No key is valid for this stand-in: it always runs in evaluation.
        fprintf(stderr, "PDF worker stand-in: unlicensed, running in evaluation mode.\n");
    });
}

WORKER_API BOOL WorkerReleaseWorkspace(int workspace, ErrorInfo *err)
{
    return guarded(0, "WorkerReleaseWorkspace", err, [&] {
        workspaceFor(workspace, false);
        workspaces.erase(workspace);
    });
}

WORKER_API BOOL WorkerInitialize(int workspace, const char *fontFolder, const char *cmapFolder, ErrorInfo *err)
{
    return guarded(workspace, "WorkerInitialize", err, [&] {
        workspaceFor(workspace, false).initialized = true;
    });
}

WORKER_API BOOL WorkerTerminate(int workspace, ErrorInfo *err)
{
    return guarded(workspace, "WorkerTerminate", err, [&] {
        workspaceFor(workspace, false).initialized = false;
    });
}

// The library may be unloaded once no workspace is left.
WORKER_API BOOL WorkerCanDestroy()
{
    std::lock_guard<std::recursive_mutex> hold(workerLock);
    return workspaces.empty();
}

// Validates the licence in design mode: an unlicensed worker reports NoLicense.
WORKER_API BOOL WorkerErrorValidate(int workspace, ErrorInfo *err)
{
    return guarded(workspace, "WorkerErrorValidate", err, [&] {
        workspaceFor(workspace, false);
        fail(SourceWorker, NoLicense, "no licence is installed");
    });
}

WORKER_API BOOL WorkerGetDebug(int workspace, int *enabled, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetDebug", err, [&] { *enabled = workspaceFor(workspace, false).debug; });
}

WORKER_API BOOL WorkerSetDebug(int workspace, int enabled, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetDebug", err, [&] { workspaceFor(workspace, false).debug = enabled != 0; });
}

WORKER_API BOOL WorkerGetDebugLogFile(int workspace, const char16_t **filename, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetDebugLogFile", err, [&] { *filename = workspaceFor(workspace, false).logFile.c_str(); });
}

WORKER_API BOOL WorkerSetDebugLogFile(int workspace, const char16_t *filename, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetDebugLogFile", err, [&] {
        workspaceFor(workspace, false).logFile = filename ? filename : u"";
    });
}

WORKER_API BOOL WorkerGetErrorLevel(int workspace, int *level, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetErrorLevel", err, [&] { *level = workspaceFor(workspace, false).errorLevel; });
}

WORKER_API BOOL WorkerSetErrorLevel(int workspace, int level, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetErrorLevel", err, [&] {
        Workspace &ws = workspaceFor(workspace, false);
        if (level < 0 || level > 2)
            fail(SourceWorker, ParamOutOfRange, "the error level must be 0, 1 or 2");
        ws.errorLevel = level;
    });
}

// Licensing: the key setters are accepted and change nothing, since no key is valid here.
WORKER_API BOOL WorkerSetSolutionName(int workspace, const char *name, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetSolutionName", err, [&] { workspaceFor(workspace, false); });
}

WORKER_API BOOL WorkerSetSolutionKey(int workspace, uint32_t pw0, uint32_t pw1, uint32_t pw2, uint32_t pw3, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetSolutionKey", err, [&] { workspaceFor(workspace, false); });
}

WORKER_API BOOL WorkerSetOEMLicenseKey(int workspace, const char *key, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetOEMLicenseKey", err, [&] { workspaceFor(workspace, false); });
}

WORKER_API BOOL WorkerGetEvalMode(int workspace, int *mode, ErrorInfo *err)
{
    return guarded(workspace, "WorkerGetEvalMode", err, [&] { *mode = workspaceFor(workspace, false).evalMode; });
}

WORKER_API BOOL WorkerSetEvalMode(int workspace, int mode, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetEvalMode", err, [&] {
        workspaceFor(workspace, false).evalMode = mode;
    });
}

WORKER_API BOOL WorkerSetDesignRun(int workspace, void *proc, int user, ErrorInfo *err)
{
    return guarded(workspace, "WorkerSetDesignRun", err, [&] { workspaceFor(workspace, false).designRunProc = proc; });
}
