/*
 * Returns the content validation errors found for a package.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Norlelia.Core.Applications.Installation;

namespace Norlelia.Core.ServiceModelContract {

	/// <summary>
	/// Represents response of a package validation operation.
	/// </summary>
	[DataContract]
	public class PackageValidationResponse : BaseResponse {
		/// <summary>
		/// A newly built response starts with an empty list, so code that finds no errors need not
		/// assign it.
		/// </summary>
		[DataMember(Name = "contentValidationErrors")]
		public IEnumerable<ContentValidationError> ContentValidationErrors { get; set; } =
					new List<ContentValidationError>();
		
	}
}
