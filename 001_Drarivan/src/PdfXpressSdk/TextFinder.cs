using System;
using System.Runtime.InteropServices;

namespace Drarivan.PdfXpressSdk {


	/// <summary>
	/// The TextFinder object provides access to all of the text on a PDF page.
	/// </summary>
	public class TextFinder : IDisposable {
		/// <summary>
		/// Handle of the native text finder; zero means there is nothing for Dispose to release.
		/// </summary>
		private int textFinderInfoRef;
		private bool disposed;
		private IWorkspaceClient _workspaceClient;


		/// <summary>
		/// Only the internal constructor gets a workspace agent and a finder handle, and this
		/// object releases that handle when disposed.
		/// </summary>
		internal TextFinder(IWorkspaceAgent agent, int textFinderInfoRef) {
			_workspaceClient = new DefaultWorkspaceClient(agent);
			this.textFinderInfoRef = textFinderInfoRef;
		}


		/// <summary>
		/// Throws so that no instance can exist without an agent and a handle.
		/// </summary>
		private TextFinder() {
			throw new Exception("Function or method is not implemented.");
		}

		~TextFinder() {
			Dispose(false);
		}

		/// <summary>
		/// Free internal resources. 
		/// </summary>
		///
		/// <seealso cref="Dispose(bool)"/>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Called from both Dispose() and the finalizer, and the disposing flag is not checked, so
		/// both paths release the native finder. Exceptions are swallowed so the finalizer never
		/// throws, and disposed is set even after a failure, so there is never a second release
		/// attempt.
		/// </summary>
		private void Dispose(bool disposing) {
			// Release the native text finder if not already done
			if (!disposed) {
				if (textFinderInfoRef != 0) {
					try {
						WorkerErrorInfo internalError = new WorkerErrorInfo();
						NativeMethods.WorkerReleaseTextFinderInfo(_workspaceClient.Agent.Id, textFinderInfoRef, internalError);
					} catch (Exception) {
						// Ignore exceptions in cleanup
						textFinderInfoRef = 0;
					}
				}
			}
			disposed = true;

			// Keeps this object reachable until the native release call returns, so the finalizer
			// cannot run while Dispose is still working.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// <B>Obsolete -Use GetTextMatch(TextMatchOptions textMatchOptions)</B><BR></BR>
		/// Retrieves all of the text on the PDF page.
		/// </summary>
		/// <returns>Returns the text of the PDF page as a string</returns>
		/// <remarks>Call GetPageTextFinder() prior to using this method.</remarks>
		[Obsolete("GetText(boolean) is deprecated. Use GetTextMatch(TextMatchOptions textMatchOptions)")]
		public string GetText() {
			WorkerErrorInfo internalError = new WorkerErrorInfo();
			IntPtr returnVal = IntPtr.Zero;

			bool ret = NativeMethods.WorkerGetTextFinderInfoPageText(
				_workspaceClient.Agent.Id, textFinderInfoRef, out returnVal, internalError);

			// The error check runs before the pointer is read, since returnVal is only used when
			// the native call reports success.
			ErrorHandler.HandleErrorInfo(!ret, internalError);
			// The page text comes back as UTF-16; a zero pointer gives a null string.
			string retVal = Marshal.PtrToStringUni(returnVal);

			return retVal;
		}

		/// <summary>
		/// Returns the matched text together with the text on either side of it, as well as the bounding
		/// quadrilaterals for each word of the match.
		/// </summary>
		/// <param name="textMatchOptions"></param>
		/// <returns></returns>
		public TextMatch GetTextMatch(TextMatchOptions textMatchOptions) {
			string contextBefore;
			string contextAfter = "";
			string matchedText = "";

			WorkerErrorInfo internalError = new WorkerErrorInfo();
			InternalQuadrilateral currentQuad = new InternalQuadrilateral();
			// When the engine reports zero quads, the loop is skipped and the match carries an
			// empty collection.
			int numQuads = 0;
			QuadrilateralCollection quads = new QuadrilateralCollection();
			contextBefore = "";

			int textMatchOptionsID = 0;
			int textMatchInfoID = 0;

			// The finally block releases both native objects even when a step throws. If creation
			// failed, the release calls receive the initial id of 0.
			try {
				// Create a TextMatchInfo object
				bool ret = NativeMethods.WorkerCreateTextMatchInfo(_workspaceClient.Agent.Id, ref textMatchInfoID, internalError);
				ErrorHandler.HandleErrorInfo(!ret, internalError);

				// Create a TextMatchOptions object
				ret = NativeMethods.WorkerCreateTextMatchOptions(_workspaceClient.Agent.Id, ref textMatchOptionsID, internalError);
				ErrorHandler.HandleErrorInfo(!ret, internalError);

				// Set the values in the TextMatchOptions object
				ret = NativeMethods.WorkerSetTextMatchOptionsBeginTextOffset(
					_workspaceClient.Agent.Id, textMatchOptionsID, textMatchOptions.BeginTextOffset, internalError);
				ErrorHandler.HandleErrorInfo(!ret, internalError);

				ret = NativeMethods.WorkerSetTextMatchOptionsEndTextOffset(
					_workspaceClient.Agent.Id, textMatchOptionsID, textMatchOptions.EndTextOffset, internalError);
				ErrorHandler.HandleErrorInfo(!ret, internalError);

				ret = NativeMethods.WorkerSetTextMatchOptionsReturnCompleteWords(
					_workspaceClient.Agent.Id, textMatchOptionsID, textMatchOptions.ReturnCompleteWords, internalError);
				ErrorHandler.HandleErrorInfo(!ret, internalError);

				ret = NativeMethods.WorkerSetTextMatchOptionsWordsBeforeMatch(
					_workspaceClient.Agent.Id, textMatchOptionsID, textMatchOptions.NumberOfWordsBeforeMatchToReport,
					internalError);
				ErrorHandler.HandleErrorInfo(!ret, internalError);

				ret = NativeMethods.WorkerSetTextMatchOptionsWordsAfterMatch(
					_workspaceClient.Agent.Id, textMatchOptionsID, textMatchOptions.NumberOfWordsAfterMatchToReport,
					internalError);
				ErrorHandler.HandleErrorInfo(!ret, internalError);

				// Get the text match info
				ret = NativeMethods.WorkerGenerateTextMatchInfo(
					_workspaceClient.Agent.Id, textMatchOptionsID, textMatchInfoID, textFinderInfoRef, internalError);
				ErrorHandler.HandleErrorInfo(!ret, internalError);

				IntPtr returnVal = IntPtr.Zero;

				// Get the context before value
				ret = NativeMethods.WorkerGetTextMatchInfoContextBefore(
					_workspaceClient.Agent.Id, textMatchInfoID, out returnVal, internalError);
				ErrorHandler.HandleErrorInfo(!ret, internalError);
				contextBefore = Marshal.PtrToStringUni(returnVal);

				// Get the context after value
				ret = NativeMethods.WorkerGetTextMatchInfoContextAfter(
					_workspaceClient.Agent.Id, textMatchInfoID, out returnVal, internalError);
				ErrorHandler.HandleErrorInfo(!ret, internalError);
				contextAfter = Marshal.PtrToStringUni(returnVal);

				// Get the match text
				ret = NativeMethods.WorkerGetTextMatchInfoMatchText(
					_workspaceClient.Agent.Id, textMatchInfoID, out returnVal, internalError);
				ErrorHandler.HandleErrorInfo(!ret, internalError);
				matchedText = Marshal.PtrToStringUni(returnVal);

				// Get the number of quads
				ret = NativeMethods.WorkerGetTextMatchInfoNumQuads(
					_workspaceClient.Agent.Id, textMatchInfoID, ref numQuads, internalError);
				ErrorHandler.HandleErrorInfo(!ret, internalError);

				// Get the quad info
				for (int i = 0; i < numQuads; i++) {
					ret = NativeMethods.WorkerGetTextMatchInfoNthQuad(
						_workspaceClient.Agent.Id, textMatchInfoID, i, currentQuad, internalError);
					ErrorHandler.HandleErrorInfo(!ret, internalError);
					quads.Add(new Quadrilateral(currentQuad));
				}

				// Create and return a new TextMatch object
				return new TextMatch(contextBefore, contextAfter, matchedText, quads);
			} finally {
				// Release the TextMatchOptions object
				NativeMethods.WorkerReleaseTextMatchOptions(
					_workspaceClient.Agent.Id, textMatchOptionsID, internalError);
				// Release the TextMatchInfo object
				NativeMethods.WorkerReleaseTextMatchInfo(
					_workspaceClient.Agent.Id, textMatchInfoID, internalError);
			}
		}
	}
}
