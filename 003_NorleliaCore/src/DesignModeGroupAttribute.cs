namespace Norlelia.Core
{
	using System;

	#region Class: DesignModeGroupAttribute

	/// <summary>
	/// Describes a group of designer items of a class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface,
		AllowMultiple = true, Inherited = false)]
	public sealed class DesignModeGroupAttribute : Attribute
	{

		#region Constructors: Public

		public DesignModeGroupAttribute() {
			UsageType = DesignModeUsageType.General;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Group name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Position of the group.
		/// </summary>
		public int Position { get; set; }

		/// <summary>
		/// Where the group is shown.
		/// </summary>
		public DesignModeUsageType UsageType { get; set; }

		/// <summary>
		/// Name of the resource manager that holds the group caption.
		/// </summary>
		public string ResourceManager { get; set; }

		/// <summary>
		/// Resource item name of the caption, when it differs from the default one.
		/// </summary>
		public string CaptionResourceItem { get; set; }

		#endregion

	}

	#endregion

}
