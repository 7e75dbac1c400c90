namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary>
	/// Provides basic response container for process schema.
	/// </summary>
	[DataContract]
	public class BaseProcessSchemaResponse : SchemaDesignerResponse
	{
		#region Properties: Public

		/// <summary>
		/// Gets or sets collection of process validation messages.
		/// </summary>
		[DataMember(Name = "validatorInfo")]
		public IList<string> ValidatorInfo {
			// Null unless assigned, since nothing initializes the list.
			get; set;
		}

		/// <summary>
		/// Gets or sets message of process validation.
		/// </summary>
		[DataMember(Name = "validatorMessage")]
		public string ValidatorMessage {
			// Set independently of ValidatorInfo.
			get; set;
		}

		/// <summary>
		/// Gets or sets name of schema.
		/// </summary>
		[DataMember(Name = "schemaName")]
		public string SchemaName {
			get; set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether process is interpretable.
		/// </summary>
		[DataMember(Name = "isInterpretable")]
		public bool IsInterpretable {
			// Plain bools are always serialized, so unset flags go out as false.
			get; set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether process have errors in a validation.
		/// </summary>
		[DataMember(Name = "hasErrors")]
		public bool HasErrors {
			get; set;
		}

		#endregion
	}
}
