namespace Norlelia.Nui.ServiceModel.WebService
{
	using System;

	/// <summary>
	/// Interface of validation process formula.
	/// </summary>
	public interface IBaseValidateProcessFormula
	{
		/// <summary>
		/// Formula value.
		/// </summary>
		string FormulaValue { get; set; }

		/// <summary>
		/// Result data value UId.
		/// </summary>
		Guid ResultDataValueTypeUId { get; set; }

		/// <summary>
		/// Parameter name
		/// </summary>
		string ParameterName { get; set; }

		/// <summary>
		/// Element name
		/// </summary>
		string ElementName { get; set; }
	}
}
