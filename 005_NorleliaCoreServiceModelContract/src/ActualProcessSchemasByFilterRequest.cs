namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using System.ServiceModel;
	using Norlelia.Core;

	/// <summary>
	/// Filter for the schemas of one package; the constructor makes ExcludedSchemas an empty list
	/// rather than null.
	/// </summary>
	[Serializable]
	[DataContract]
	public class ActualProcessSchemasByFilterRequest 
	{
		#region Constructors: Public

		/// <summary>
		/// Creates a new instance of <see cref="ActualProcessSchemasByFilterRequest"/>.
		/// </summary>
		public ActualProcessSchemasByFilterRequest()
		{
			// Empty by default so a caller that sends no exclusions still gets a list.
			ExcludedSchemas = new List<string>();
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Get or sets the UId of the package that contains the schemas.
		/// </summary>
		[DataMember(Name = "packageUId")]		
		public Guid PackageUId { get; set; }

		/// <summary>
		/// Get or sets the value that indicates whether to return only enabled schemas.
		/// </summary>
		[DataMember(Name = "enabledOnly")]
		public bool EnabledOnly { get; set; }
		
		/// <summary>
		/// Gets or sets the list of excluded schemas.
		/// </summary>
		[DataMember(Name = "excludedSchemas")]
		public List<string> ExcludedSchemas { get; set; }

		#endregion
	}
}
