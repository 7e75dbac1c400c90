namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;
	using Norlelia.Core.Packages;

	#region Class: ValidateWorkspaceResponse

	/// <summary>
	/// Data transfer object that contains result of workspace validation.
	/// </summary>
	[DataContract]
	public class ValidateWorkspaceResponse : BoolResponse
	{
		/// <summary>
		/// Pacakges storage error.
		/// </summary>
		[DataMember(Name = "validationError")]
		public string ValidationError { get; set; }

		/// <summary>
		/// Packages storage validation messages.
		/// </summary>
		[DataMember(Name = "validationMessages")]
		public PackageStorageValidationMessage[] ValidationMessages { get; set; }
	}

	#endregion
}
