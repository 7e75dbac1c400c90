/*
 * Input describing a new application through INewAppInfo: name, description, icon, template code,
 * client type and an AI generation flag. Optional template data arrives under optionalTemplateData
 * into a private property and is exposed only through the interface-typed OptionalTemplateData.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;
	using Norlelia.Common;
	using Norlelia.Core.Applications.Abstractions.Sellezon;

	[DataContract]
	public class OptionalTemplateData : IOptionalTemplateData
	{
		[DataMember(Name = "useExistingEntitySchema")]
		public bool UseExistingEntitySchema { get; set; }

		[DataMember(Name = "entitySchemaName")]
		public string EntitySchemaName { get; set; }

		[DataMember(Name = "appSectionDescription")]
		public string AppSectionDescription { get; set; }
		
		[DataMember(Name = "useAIContentGeneration")]
		public bool UseAIContentGeneration { get; set; }
	}

	[DataContract]
	public class NewAppInfo : INewAppInfo
	{
		/// <summary>
		/// DataMember on a private property still gets filled, because data contract serialization
		/// includes non-public marked members.
		/// </summary>
		[DataMember(Name = "optionalTemplateData")]
		private OptionalTemplateData DeserializedOptionalTemplateData { get; set; }
		
		[DataMember(Name = "name")]
		public string Name { get; set; }
		
		[DataMember(Name = "description")]
		public string Description { get; set; }
		
		[DataMember(Name = "iconBackground")]
		public string IconBackground { get; set; }

		[DataMember(Name = "templateCode")]
		public string TemplateCode { get; set; }
		
		[DataMember(Name = "iconId")]
		public Guid IconId { get; set; }
		
		[DataMember(Name = "code")]
		public string Code { get; set; }
		
		/// <summary>
		/// IsRequired = false lets the key be absent, leaving the flag false; OptionalTemplateData
		/// has its own separate flag of the same name.
		/// </summary>
		[DataMember(Name = "useAIContentGeneration", IsRequired = false)]
		public bool UseAIContentGeneration { get; set; }

		/// <summary>
		/// Null when the request had no optionalTemplateData key.
		/// </summary>
		public IOptionalTemplateData OptionalTemplateData => DeserializedOptionalTemplateData;
		
		[DataMember(Name = "clientTypeId")]
		public Guid ClientTypeId { get; set; }
	}
}
