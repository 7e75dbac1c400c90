/*
 * Extends the Guid-valued response with dependency validation errors and an application generation
 * result, so one reply carries the Guid together with those details.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Norlelia.Core.Applications.Abstractions.Sellezon;
using Norlelia.Core.ServiceModelContract.Designers;

namespace Norlelia.Core.ServiceModelContract
{
	/// <summary>
	/// Represents response of a create request with returning value.
	/// </summary>
	[DataContract]
	public class CreateAppResponse : ValueResponse<Guid>
	{
		[DataMember(Name = "dependenciesErrors")]
		public IEnumerable<ValidationErrorResponse> DependenciesErrors { get; set; }
		
		[DataMember(Name = "generationResult")]
		public ApplicationGenerationResult GenerationResult { get; set; }
	}
}
