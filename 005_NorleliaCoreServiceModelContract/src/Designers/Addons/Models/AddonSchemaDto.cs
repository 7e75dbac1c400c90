/*
 * Serializable data contracts for an addon schema. AddonSchemaDto extends BaseDesignSchemaDto with
 * the schema it targets, raw metadata text, a parent-extension flag and a list of resources. The
 * DataMember names fix the camel-case wire keys, so a C# property can be renamed without changing
 * the JSON.
 */
namespace Norlelia.Core.ServiceModelContract.Designers.Addons.Models
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class AddonSchemaDto : BaseDesignSchemaDto
	{
		#region Properties: Public

		[DataMember(Name = "targetSchemaUId")]
		public Guid TargetSchemaUId { get; set; }

		[DataMember(Name = "targetSchemaManagerName")]
		public string TargetSchemaManagerName { get; set; }

		[DataMember(Name = "addonName")]
		public string AddonName { get; set; }

		[DataMember(Name = "metaData")]
		public string MetaData { get; set; }

		[DataMember(Name = "extendParent")]
		public bool ExtendParent { get; set; }

		[DataMember(Name = "resources")]
		public List<AddonResourceDto> Resources { get; set; }

		#endregion
	}

	[DataContract]
	public class AddonResourceDto
	{
		#region Properties: Public

		[DataMember(Name = "key")]
		public string Key { get; set; }

		/// <summary>
		/// One resource key maps to several entries, and each entry has its own key and string
		/// value under the same "key"/"value" wire names.
		/// </summary>
		[DataMember(Name = "value")]
		public List<AddonResourceValueDto> Value { get; set; }
		#endregion
	}

	[DataContract]
	public class AddonResourceValueDto
	{
		#region Properties: Public

		[DataMember(Name = "key")]
		public string Key { get; set; }

		[DataMember(Name = "value")]
		public string Value { get; set; }

		#endregion
	}
}
