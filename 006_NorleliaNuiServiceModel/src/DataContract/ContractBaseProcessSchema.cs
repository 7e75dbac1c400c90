/*
 * Carries a process schema of type TSchema to the client, adding serialized metadata text, nested
 * string resources and the parent schema identifier on top of the lazy-property bookkeeping
 * inherited from LazyPropertiesSchema.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Norlelia.Core;
	using Norlelia.Core.Process;

	[DataContract]
	public class ContractBaseProcessSchema<TSchema> : LazyPropertiesSchema
		where TSchema : BaseProcessSchema, ISchemaManagerSchema<TSchema>
	{
		#region Constructors: Public
		
		/// <summary>
		/// Leaves Resources null and ParentSchemaUId empty.
		/// </summary>
		public ContractBaseProcessSchema() { }

		public ContractBaseProcessSchema(TSchema schema) : base(schema) {
			// Starts the nested string map empty so callers can fill it without a null check.
			Resources = new Dictionary<string, Dictionary<string, string>>();
			// Copied from the source schema.
			ParentSchemaUId = schema.ParentSchemaUId;
		}

		#endregion

		#region Properties: Public

		[DataMember(Name = "metaData")]
		public string MetaData { get; set; }

		[DataMember(Name = "resources")]
		public Dictionary<string, Dictionary<string, string>> Resources { get; set; }

		[DataMember(Name = "parentSchemaUId")]
		public Guid ParentSchemaUId { get; set; }

		#endregion
	}
}
