namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Provides request container for process formula editor.
	/// </summary>
	[DataContract]
    public class ValidateEmbeddedProcessFormula : EmbeddedProcessSchemaRequest
	{
		/// <summary>
		/// Provides formula value for saving.
		/// </summary>
		[DataMember(Name = "formulaValue")]
		public string FormulaValue { get; set; }

		/// <summary>
		/// Provides result data value type for saving from where formula was open.
		/// </summary>
		[DataMember(Name = "resultDataValueTypeUId")]
		public Guid ResultDataValueTypeUId { get; set; }

		/// <summary>
		/// Provides parameter name.
		/// </summary>
		[DataMember(Name = "parameterName")]
		public string ParameterName { get; set; }
		/// <summary>
		/// Provides element name.
		/// </summary>
		[DataMember(Name = "elementName")]
		public string ElementName { get; set; }

	} 
}
