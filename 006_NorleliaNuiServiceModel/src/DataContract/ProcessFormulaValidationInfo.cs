/*
 * Result contract for checking a process formula: a validity flag serialized as isValid, plus the
 * error message text.
 */
namespace Norlelia.Nui.ServiceModel.DataContract {
	using System.Runtime.Serialization;

	[DataContract]
	public class ProcessFormulaValidationInfo
	{

		#region Properties: Public

		[DataMember(Name = "isValid")]
		public bool IsValid { get; set; }

		[DataMember(Name = "errorMessage")]
		public string ErrorMessage { get; set; }

		#endregion

	}
}
