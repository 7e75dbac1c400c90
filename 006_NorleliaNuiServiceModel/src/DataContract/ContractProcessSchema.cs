namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Norlelia.Core.Process;

	/// <summary>
	/// <see cref="ContractProcessSchema"/> contract.
	/// </summary>
	[DataContract]
	public class ContractProcessSchema : ContractBaseProcessSchema<ProcessSchema>
	{
		#region Constructors: Protected
		
		/// <summary>
		/// The parameterless constructor serves deserializers and subclasses. Callers build the
		/// contract from a ProcessSchema.
		/// </summary>
		protected ContractProcessSchema() { }

		/// <summary>
		/// ChangedItems stays null here.
		/// </summary>
		public ContractProcessSchema(ProcessSchema schema) : base(schema) { }

		#endregion

		/// <summary>
		/// Gets or sets identifiers, names and captions of changed items stored in mounted packages.
		/// </summary>
		[DataMember(Name = "changedItems")]
		public Dictionary<Guid, Dictionary<string, string>> ChangedItems { get; set; }
	}
}
