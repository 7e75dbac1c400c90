/*
 * Defines request bodies for package operations, each deriving from a base that carries
 * packageName, so every payload holds that key plus whatever the subclass adds. The element
 * contract adds name, type and id; the install contract adds packageVersion and repositoryName;
 * the commit contract adds logMessage. The update and changes contracts add nothing, so their
 * bodies hold packageName alone.
 */
using System;
using System.Runtime.Serialization;
using Norlelia.Common;

namespace Norlelia.Core.ServiceModelContract
{
	#region Class: PackageDataContract

	[DataContract]
	public class PackageDataContract
	{
		#region Properties: Public

		[DataMember(Name = "packageName")]
		public string PackageName { get; set; }

		#endregion
	}

	#endregion

	#region Class: PackageElementDataContract

	/// <summary>
	/// ElementName travels under the wire key name, so a client must send name rather than
	/// elementName.
	/// </summary>
	[DataContract]
	public class PackageElementDataContract : PackageDataContract
	{
		#region Properties: Public

		/// <summary>
		/// Name of element.
		/// </summary>
		[DataMember(Name = "name")]
		public string ElementName { get; set; }

		/// <summary>
		/// Schema type of element.
		/// </summary>
		[DataMember(Name = "type")]
		public WorkspaceItemType Type { get; set; }

		[DataMember(Name = "id")]
		public Guid Id { get; set; }

		#endregion
	}

	#endregion

	#region Class: InstallDataContract

	[DataContract]
	public class InstallDataContract : PackageDataContract
	{
		#region Properties: Public

		/// <summary>
		/// Version of package.
		/// </summary>
		[DataMember(Name = "packageVersion")]
		public string PackageVersion { get; set; }

		/// <summary>
		/// Name of source repository for install package.
		/// </summary>
		[DataMember(Name = "repositoryName")]
		public string RepositoryName { get; set; }

		#endregion
	}

	#endregion

	#region Class: UpdateDataContract

	[DataContract]
	public class UpdateDataContract : PackageDataContract
	{
	}

	#endregion

	#region Class: ChangesDataContract

	[DataContract]
	public class ChangesDataContract : PackageDataContract
	{
	}

	#endregion

	#region Class: CommitDataContract

	[DataContract]
	public class CommitDataContract : PackageDataContract
	{
		#region Properties: Public

		/// <summary>
		/// Message text passes through as given; a body without the key leaves LogMessage null.
		/// </summary>
		[DataMember(Name = "logMessage")]
		public string LogMessage
		{
			get; set;
		}

		#endregion
	}

	#endregion
}
