/*
 * Request contracts for schemas available in a package. GetAvailableParentEntityRequestDto adds a
 * Name field on top of the shared package, hierarchy, extension and virtual flags.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	public class GetAvailableParentEntityRequestDto: GetAvailableSchemasRequestDto
	{

		#region Properties: Public

		[DataMember(Name = "name")]
		public string Name { get; set; }

		#endregion

	}

	[DataContract]
	public class GetAvailableSchemasRequestDto
	{

		#region Properties: Public

		[DataMember(Name = "packageUId")]
		public Guid PackageUId { get; set; }

		[DataMember(Name = "useFullHierarchy")]
		public bool UseFullHierarchy { get; set; }

		[DataMember(Name = "useExtensions")]
		public bool UseExtensions { get; set; }

		/// <summary>
		/// Has no DataMember attribute, so DataContract serialization never reads or writes it; it
		/// keeps false unless code sets it.
		/// </summary>
		public bool AllowDbView { get; set; }

		[DataMember(Name = "allowVirtual")]
		public bool AllowVirtual { get; set; }

		/// <summary>
		/// Nullable: a missing key leaves null rather than false.
		/// </summary>
		[DataMember(Name = "isAdvancedObjectDisplayModeEnabled")]
		public bool? IsAdvancedObjectDisplayModeEnabled { get; set; }

		#endregion
	}
}
