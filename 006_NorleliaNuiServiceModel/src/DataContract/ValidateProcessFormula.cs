/*
 * Formula validation contract that extends ContractProcessSchema with four extra members. These
 * are the formula text, the expected result data value type UId, and a parameter name and an
 * element name, serialized under camel-case keys.
 */
namespace Norlelia.Nui.ServiceModel.DataContract {
	using System;
	using System.Runtime.Serialization;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.WebService;
	#region Class: ValidateProcessFormula

	[DataContract]
	public class ValidateProcessFormula : ContractProcessSchema, IBaseValidateProcessFormula
	{

		#region Constructors: Public

		/// <summary>
		/// Leaves the formula members and inherited schema data at their defaults.
		/// </summary>
		public ValidateProcessFormula() { }
		
		/// <summary>
		/// Passes the schema to the ContractProcessSchema constructor; the four formula members
		/// stay at their defaults until assigned.
		/// </summary>
		public ValidateProcessFormula(ProcessSchema processSchema) : base(processSchema) { }

		#endregion

		#region Properties: Public

		[DataMember(Name = "formulaValue")]
		public string FormulaValue { get; set; }

		[DataMember(Name = "resultDataValueTypeUId")]
		public System.Guid ResultDataValueTypeUId { get; set; }

		[DataMember(Name = "parameterName")]
		public string ParameterName { get; set; }

		[DataMember(Name = "elementName")]
		public string ElementName { get; set; }

		#endregion

	}

	#endregion
}
