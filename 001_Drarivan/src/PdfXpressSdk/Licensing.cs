#pragma warning disable 1591
namespace Drarivan.PdfXpressSdk {
using System;

/// <summary>
/// The licensing settings of a PdfXpress component, passed on to its worker workspace.
/// </summary>
public class Licensing {
	private IWorkspaceAgent agent;
	// The worker keeps a pointer to this delegate, so it is held for the component's life.
	private NativeMethods.WorkerDesignRunProc designRunProc;

	internal Licensing(IWorkspaceAgent agent, NativeMethods.WorkerDesignRunProc designRunProc) {
		this.agent = agent;
		this.designRunProc = designRunProc;
		WorkerErrorInfo errorInfo = new WorkerErrorInfo();
		bool isSucceed = NativeMethods.WorkerSetDesignRun(agent.Id, designRunProc, 0, errorInfo);
		ErrorHandler.HandleErrorInfo(!isSucceed, errorInfo);
	}

	/// <summary>
	/// The evaluation behaviour of an unlicensed worker.
	/// </summary>
	public EvaluationChoice EvaluationMode {
		get {
			WorkerErrorInfo errorInfo = new WorkerErrorInfo();
			EvaluationChoice evaluationChoice = EvaluationChoice.TrialDialog;
			bool isSucceed = NativeMethods.WorkerGetEvalMode(agent.Id, ref evaluationChoice, errorInfo);
			ErrorHandler.HandleErrorInfo(!isSucceed, errorInfo);
			return evaluationChoice;
		}
		set {
			WorkerErrorInfo errorInfo = new WorkerErrorInfo();
			bool isSucceed = NativeMethods.WorkerSetEvalMode(agent.Id, value, errorInfo);
			ErrorHandler.HandleErrorInfo(!isSucceed, errorInfo);
		}
	}

	public void SetOEMLicenseKey(string oemLicenseKey) {
		WorkerErrorInfo errorInfo = new WorkerErrorInfo();
		bool isSucceed = NativeMethods.WorkerSetOEMLicenseKey(agent.Id, oemLicenseKey, errorInfo);
		ErrorHandler.HandleErrorInfo(!isSucceed, errorInfo);
	}

	public void SetSolutionName(string solutionName) {
		WorkerErrorInfo errorInfo = new WorkerErrorInfo();
		bool isSucceed = NativeMethods.WorkerSetSolutionName(agent.Id, solutionName, errorInfo);
		ErrorHandler.HandleErrorInfo(!isSucceed, errorInfo);
	}

	/// <summary>
	/// The four key parts go to the worker as their 32-bit patterns.
	/// </summary>
	public void SetSolutionKey(int key1, int key2, int key3, int key4) {
		WorkerErrorInfo errorInfo = new WorkerErrorInfo();
		bool isSucceed = NativeMethods.WorkerSetSolutionKey(agent.Id, unchecked((uint)key1), unchecked((uint)key2), unchecked((uint)key3), unchecked((uint)key4), errorInfo);
		ErrorHandler.HandleErrorInfo(!isSucceed, errorInfo);
	}
}
}
#pragma warning restore 1591
