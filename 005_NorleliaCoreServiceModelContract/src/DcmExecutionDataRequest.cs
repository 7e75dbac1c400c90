/*
 * ProcessExecutionDataRequest subtype that adds no members; its public parameterless constructor
 * has an empty body.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using Norlelia.Core.Process;
	using System.Runtime.Serialization;

	[Serializable]
	[DataContract]
	public class DcmExecutionDataRequest : ProcessExecutionDataRequest
	{
		#region Constructors: Public

		public DcmExecutionDataRequest()
		{
			
		}

		#endregion
	}
}
