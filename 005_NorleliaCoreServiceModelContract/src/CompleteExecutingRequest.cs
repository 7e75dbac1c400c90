namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary>
	/// Completes the element given by ProcessElementUId, assigning each listed parameter value.
	/// </summary>
	[DataContract]
	public class CompleteExecutingRequest : BaseProcessRequest
	{
		#region Properties: Public

		/// <summary>
		/// Uid of elements in process schema.
		/// </summary>
		[DataMember(Name = "processElementUId")]
		public Guid ProcessElementUId { get; set; }
		/// <summary>
		/// Collection of completing parameter values.
		/// </summary>
		[DataMember(Name = "parameterValues")]
		public List<CompleteParameter> ParameterValues { get; set; }

		#endregion
	}
}
