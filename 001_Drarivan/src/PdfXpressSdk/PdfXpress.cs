/*
 * Component that owns the native worker library for its lifetime and fronts the worker's global
 * settings. The constructor loads the worker DLL and creates a workspace agent, whose Id is passed
 * to every native call. It also builds the licensing and document collection objects, and
 * Initialize then starts the worker. Each setting property makes a fresh WorkerErrorInfo, calls
 * the worker and hands any failure to ErrorHandler, so failures surface as exceptions. Disposal
 * closes documents, terminates the worker and unloads the DLL, under the same lock used for
 * loading.
 */
#pragma warning disable 1591
namespace Drarivan.PdfXpressSdk {
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security;
using Drarivan.Common.Net;

[System.Drawing.ToolboxBitmap(typeof(PdfXpress), "PdfXpress.ico")]
public class PdfXpress : System.ComponentModel.Component, IDebugLog 
{

	[System.ComponentModel.Browsable(false)]
	public DocumentCollection Documents
	{
		// Created once in the constructor and disposed together with this component.
		get { return prvDocuments; }
	}

    [System.ComponentModel.Browsable(false)]
	public Licensing Licensing
	{
		get { return prvLicense; }
	}
	
	/// <summary>
	/// Starts the worker for this workspace with no font or map folder; a failed start throws
	/// through ErrorHandler.
	/// </summary>
	public void Initialize ()
	{
        WorkerErrorInfo errorInfo = new WorkerErrorInfo ();
        
        bool operationSucceeded = NativeMethods.WorkerInitialize (this.WorkspaceAgent.Id, null, null, errorInfo);
        
        ErrorHandler.HandleErrorInfo (!operationSucceeded, errorInfo );
        decoy = !decoy;
	}

	public void Initialize(string fontFolder, string mapFolder)
	{
        WorkerErrorInfo errorInfo = new WorkerErrorInfo ();
        
        // Both folders go to the worker as given, including null.
        bool operationSucceeded = NativeMethods.WorkerInitialize (this.WorkspaceAgent.Id, fontFolder, mapFolder, errorInfo);
        
        ErrorHandler.HandleErrorInfo (!operationSucceeded, errorInfo );
        decoy = !decoy;
	}

	[Browsable(false)]
	public string Version 
    {
		get {
			// Reports the version of the assembly running this code, not that of the worker DLL.
			Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
			AssemblyName asmName = asm.GetName();
			return asmName.Version.ToString();
		}
	}

	public void AboutBox()
	{
		Drarivan.Common.Net.AboutBox aboutBox = new AboutBox();
		aboutBox.ChangeCopyright("Copyright © 1997-2018 Drarivan Corporation, portions copyright Adobe Systems, Inc. and Datalogics, Inc. All Rights Reserved.");
		aboutBox.ShowDialog();
	}

	public PdfXpress () 
	{
        // Locking on the NativeMethods type serializes DLL loading across all PdfXpress instances
        // in the process, and Dispose takes the same lock for unloading.
        lock (typeof(NativeMethods))
        {
            NativeMethods.LoadWorkerDllFromResource();
    
            _workspaceAgent = new DefaultWorkspaceAgent(this);
            // Licensing gets a callback into OnDesignRun so the worker can ask whether the
            // component is in design mode.
            this.prvLicense = new Licensing(WorkspaceAgent, new NativeMethods.WorkerDesignRunProc(this.OnDesignRun));
    
            if (this.DesignMode) 
            {
                //For designer, during design process, validate license with worker errors.
                WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                // In the designer the worker validates the license during construction; the error
                // info from this call is not passed to ErrorHandler.
                NativeMethods.WorkerErrorValidate(_workspaceAgent.Id, errorInfo);
            }
        }
		// The static inst refers to the most recently constructed instance.
		inst = this;
		prvDocuments = new DocumentCollection(this);
        // Seeding both delegates with no-op handlers keeps them non-null, so RaisePageRendering
        // and RaisePageRendered can invoke them with no subscribers and no null check.
        pageRendering = new PageRenderingEventHandler(PdfXpress.doBeforeRendering);
        pageRendered = new PageRenderedEventHandler(PdfXpress.doAfterRendering);
	}
    
	~PdfXpress()
	{
		// When reached from the finalizer, only the DLL unload runs; managed members are left
		// alone.
		Dispose(false);
	}

	/// <summary>
	/// Declared with new, so it hides Component.Dispose; a call made through a Component or
	/// IDisposable reference reaches Component.Dispose instead, which still calls the Dispose(bool)
	/// override.
	/// </summary>
	public new void Dispose()
    {
		// The disposed flag turns a second call into a no-op.
		if (!disposed) 
		{
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (!disposed)
		{
            lock (typeof(NativeMethods))
            {
			        
                if (disposing)
                {
                    // Documents are disposed before WorkerTerminate, so they are closed while the
                    // worker is still running.
                    prvDocuments.Dispose();

                    WorkerErrorInfo errorInfo = new WorkerErrorInfo ();
                    
                    // The result of termination is not checked, so disposal continues even if the
                    // worker reports an error.
                    NativeMethods.WorkerTerminate(_workspaceAgent.Id, errorInfo);

                    _workspaceAgent.Dispose();
                }

                try
                {
                    // Runs for both explicit disposal and finalization; a missing entry point
                    // during unload is ignored so disposal can finish.
                    NativeMethods.UnloadWorkerDll();
                }
                catch (EntryPointNotFoundException) {}
            }
		    
		    // Set after the lock is released and before base disposal; any later Dispose call
		    // skips all of this.
		    disposed = true;
		    

		    // Call dispose of the base class.
		    base.Dispose(disposing);
        
		    // This object will be cleaned up by the Dispose method.
		    // Therefore, you should call GC.SupressFinalize to
		    // take this object off the finalization queue
		    // and prevent finalization code for this object
		    // from executing a second time.
		    GC.SuppressFinalize(this);

		    // This prevents the finalizer of the object being garbage collected
		    // before the base class is disposed
		    GC.KeepAlive(this);
		}
	}


	//
	// Event handling
	//
	public delegate void PageRenderingEventHandler(object sender, PageRenderingEventArgs e);
	public delegate void PageRenderedEventHandler(object sender, PageRenderedEventArgs e);

	internal static PdfXpress inst;

	private PageRenderingEventHandler pageRendering;
	private PageRenderedEventHandler pageRendered;

	private DocumentCollection prvDocuments;

	private Licensing prvLicense;

    IWorkspaceAgent _workspaceAgent;
	
    /// <summary>
    /// Obsolete alias of DebugErrorLevel; both properties call the same native getter and setter.
    /// </summary>
    [System.Obsolete("This property is obsolete, please use the DebugErrorLevel property instead.")]
    [Category("Debugging")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The current debug log error level setting.")]
	public ErrorLevel ErrorLevel
	{
		get
		{
            WorkerErrorInfo errorInfo = new WorkerErrorInfo ();
            ErrorLevel errorLevel = ErrorLevel.Production;

            // The ref value starts at Production, and the worker fills it in on success.
            bool isSucceed = NativeMethods.WorkerGetErrorLevel(_workspaceAgent.Id, ref errorLevel, errorInfo);

            ErrorHandler.HandleErrorInfo(!isSucceed, errorInfo);

			return errorLevel;
		}
		set
        {
            WorkerErrorInfo errorInfo = new WorkerErrorInfo ();

            bool isSucceed = NativeMethods.WorkerSetErrorLevel (_workspaceAgent.Id, value, errorInfo);

            ErrorHandler.HandleErrorInfo(!isSucceed, errorInfo);
        }
    }

    [Category("Debugging")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The current debug log error level setting.")]
    public ErrorLevel DebugErrorLevel
    {
        get
        {
            WorkerErrorInfo errorInfo = new WorkerErrorInfo ();
            ErrorLevel errorLevel = ErrorLevel.Production;

            bool isSucceed = NativeMethods.WorkerGetErrorLevel(_workspaceAgent.Id, ref errorLevel, errorInfo);

            ErrorHandler.HandleErrorInfo(!isSucceed, errorInfo);

            return errorLevel;
        }
        set
        {
            WorkerErrorInfo errorInfo = new WorkerErrorInfo ();

            bool isSucceed = NativeMethods.WorkerSetErrorLevel (_workspaceAgent.Id, value, errorInfo);

            ErrorHandler.HandleErrorInfo(!isSucceed, errorInfo);
        }
    }

	[Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Toggles logging.")]
	[Category("Debugging")]
	public bool Debug
	{
		get
		{
            WorkerErrorInfo errorInfo = new WorkerErrorInfo ();
            bool debug = false;

            bool isSucceed = NativeMethods.WorkerGetDebug(_workspaceAgent.Id, ref debug, errorInfo);

            ErrorHandler.HandleErrorInfo(!isSucceed, errorInfo);

			return debug;
		}
		set
        {
            WorkerErrorInfo errorInfo = new WorkerErrorInfo ();

            bool isSucceed = NativeMethods.WorkerSetDebug(_workspaceAgent.Id, value, errorInfo);

            ErrorHandler.HandleErrorInfo(!isSucceed, errorInfo);
        }
    }

	[Category("Debugging")]
	[Description("The filename of the active debug log.")]
	[Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string DebugLogFile
	{
		get
		{
            WorkerErrorInfo errorInfo = new WorkerErrorInfo ();
            IntPtr buffer = IntPtr.Zero;

            bool isSucceed = NativeMethods.WorkerGetDebugLogFile(_workspaceAgent.Id, out buffer, errorInfo);

            ErrorHandler.HandleErrorInfo(!isSucceed, errorInfo);

            // Copies a UTF-16 string out of the worker's buffer; a zero pointer yields null.
            string filename = Marshal.PtrToStringUni(buffer);

			return filename;
		}
		set
        {
            WorkerErrorInfo errorInfo = new WorkerErrorInfo ();

            bool isSucceed = NativeMethods.WorkerSetDebugLogFile(_workspaceAgent.Id, value, errorInfo);
            ErrorHandler.HandleErrorInfo(!isSucceed, errorInfo);
        }
    }
    
    /// <summary>
    /// Worker callback reached through Licensing; the dwID argument is unused, and the answer is
    /// just the component's DesignMode.
    /// </summary>
    internal bool OnDesignRun(int dwID)
    {
        bool result = this.DesignMode;
        return result;
    }
    
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal IWorkspaceAgent WorkspaceAgent
    {
        // Returns the agent created in the constructor; its Id identifies this workspace to each
        // native call.
        get {return _workspaceAgent;}
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Worker
    {
        // Returns a fixed file name string; it is not read from the loaded DLL.
        get { return "Drarivan.PdfXpress7.Worker.7.3.0.102.dll"; }
    }
	
    [Category("PdfXpress")]
	public event PageRenderingEventHandler PageRendering { add {pageRendering += value;} remove {pageRendering -= value;} }

    [Category("PdfXpress")]
	public event PageRenderedEventHandler PageRendered { add {pageRendered += value;} remove {pageRendered -= value;} }

    internal void RaisePageRendering(PageRenderingEventArgs e)  
    {
        // Handlers run synchronously on the caller's thread, and an exception thrown by one stops
        // the rest.
        pageRendering(this, e);
    }

    internal void RaisePageRendered(PageRenderedEventArgs e)
    {
        pageRendered(this, e);
    }

    private static void doBeforeRendering(object sender, PageRenderingEventArgs e) {}
    private static void doAfterRendering(object sender, PageRenderedEventArgs e) {}

    private bool decoy;

    //Flag for whether it has ben disposed
    private bool disposed = false;
};

}
#pragma warning restore 1591
