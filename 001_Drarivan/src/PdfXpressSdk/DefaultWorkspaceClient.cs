/*
 * Implements IWorkspaceClient by keeping the IWorkspaceAgent given at construction and returning
 * it from Agent.
 */
using System;

namespace Drarivan.PdfXpressSdk
{
	
	/// <summary>
	/// Summary description for DefaultWorkspaceClient.
	/// </summary>
	internal class DefaultWorkspaceClient : IWorkspaceClient
	{
		private IWorkspaceAgent _agent;
	
		public DefaultWorkspaceClient(IWorkspaceAgent agent)
		{
			this._agent = agent;
		}


		/// <summary>
		/// Private and always throwing, so a usable instance has to be built with an agent.
		/// </summary>
		private DefaultWorkspaceClient()
		{
			throw new System.Exception("The method or operation is not implemented.");		
		}


		#region IWorkspaceClient Members

		public IWorkspaceAgent Agent
		{
			get
			{
				return _agent;
			}
		}

		#endregion
	}
}
