/*
 * Requests for backing up a package into a named zip and for restoring one, choosing whether to
 * install package data and skip the SQL script backward-compatibility check.
 */
using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class CreatePackageBackupRequest
	{

		#region Properties: Public

		[DataMember(Name = "zipPackageName")]
		public string ZipPackageName { get; set; }

		#endregion

	}

	[DataContract]
	public class RestorePackageFromBackupRequest
	{

		#region Properties: Public

		[DataMember(Name = "installPackageData")]
		public bool InstallPackageData { get; set; }

		[DataMember(Name = "ignoreSqlScriptBackwardCompatibilityCheck")]
		public bool IgnoreSqlScriptBackwardCompatibilityCheck { get; set; }

		#endregion

	}
}
