// Stand-in for the vendor's configuration activity log library (assembly ConfigurationActivityLog): the identifiers
// of the operations, element types and statuses that an activity log record carries.
namespace Sellezo.ConfigurationActivityLog.Abstractions.Constants
{
	using System;

	/// <summary>
	/// Identifiers used in configuration activity log records.
	/// </summary>
	public static class ConfigurationActivityLogConstants
	{
		/// <summary>
		/// Operations that are logged.
		/// </summary>
		public static class Operations
		{
			public static readonly Guid Create = new Guid("180c60cc-8932-4638-92c8-d1c6555a7c32");
			public static readonly Guid InstallApplication = new Guid("4165d998-c09b-40cd-879a-1c9843203586");
		}

		/// <summary>
		/// Types of the configuration elements that an operation touches.
		/// </summary>
		public static class Types
		{
			public static readonly Guid Application = new Guid("5a3ba247-c5f7-46f3-ba66-4a0754be6b5a");
		}

		/// <summary>
		/// Statuses of a logged operation.
		/// </summary>
		public static class Statuses
		{
			public static readonly Guid Error = new Guid("32bb8891-45d8-4ea8-bb1b-34486370f28e");
		}
	}
}
