namespace Norlelia.Core.Applications.Installation
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	#region Class: AppInstallInfo

	/// <summary>
	/// Result of checking whether an application can be installed.
	/// </summary>
	[DataContract]
	public class AppInstallInfo
	{
		/// <summary>
		/// Application name.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Application code.
		/// </summary>
		[DataMember(Name = "code")]
		public string Code { get; set; }

		/// <summary>
		/// Platform version the application needs.
		/// </summary>
		[DataMember(Name = "requiredPlatformVersion")]
		public string RequiredPlatformVersion { get; set; }

		/// <summary>
		/// Dependencies of the application that the configuration lacks.
		/// </summary>
		[DataMember(Name = "missingDependencies")]
		public ICollection<string> MissingDependencies { get; set; } = new List<string>();

		/// <summary>
		/// Codes of the errors found (<see cref="AppInstallErrorType"/>).
		/// </summary>
		[DataMember(Name = "errorTypes")]
		public ISet<string> ErrorTypes { get; set; } = new HashSet<string>();
	}

	#endregion
}
