/*
 * Save response contract. It holds the BuildResponse fields plus the saved item's identifier, sent
 * as "schemaUid", and a collection of validation errors. Each error is either filled in by hand or
 * copied from an AutoAddPackageDependenciesError.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Norlelia.Common;
	using Norlelia.Core.Packages.Exceptions;

	[DataContract]
	public class SaveDesignItemDesignerResponse : BuildResponse
	{

		#region Constructors: Public

		public SaveDesignItemDesignerResponse() {
			// Starts with an empty collection so callers can add errors without checking for null;
			// DataContract deserialization does not run this constructor.
			ValidationErrors = new System.Collections.ObjectModel.Collection<ValidationErrorResponse>();
		}

		#endregion

		#region Properties: Public

		[DataMember(Name = "schemaUid")]
		public Guid DesignItemUId { get; set; }

		[DataMember(Name = "validationErrors")]
		public ICollection<ValidationErrorResponse> ValidationErrors { get; set; }

		#endregion

	}

	[DataContract]
	public class ValidationErrorResponse
	{
		public ValidationErrorResponse() { }
		
		public ValidationErrorResponse(
			AutoAddPackageDependenciesError autoAddPackageDependenciesError)
		{
			// Copies three fields, and PackageName is stored under the name Package.
			Source = autoAddPackageDependenciesError.Source;
			Reference = autoAddPackageDependenciesError.Reference;
			Package = autoAddPackageDependenciesError.PackageName;
		}

		#region Properties: Public

		[DataMember(Name = "source")]
		public string Source { get; set; }

		[DataMember(Name = "reference")]
		public string Reference { get; set; }

		[DataMember(Name = "package")]
		public string Package { get; set; }

		#endregion

	}
}
