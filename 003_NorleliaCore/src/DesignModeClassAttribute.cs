namespace Norlelia.Core
{
	using System;

	#region Class: DesignModeClassAttribute

	/// <summary>
	/// Describes how a class is shown in the designer.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface,
		AllowMultiple = false, Inherited = false)]
	public sealed class DesignModeClassAttribute : Attribute
	{

		#region Constructors: Public

		public DesignModeClassAttribute() {
			UsageType = DesignModeUsageType.General;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Where the class is shown.
		/// </summary>
		public DesignModeUsageType UsageType { get; set; }

		/// <summary>
		/// Name of the resource manager that holds the captions of the class and its items.
		/// </summary>
		public string ResourceManager { get; set; }

		/// <summary>
		/// Prefix of the names generated for new items of the class.
		/// </summary>
		public string DefNamePrefix { get; set; }

		/// <summary>
		/// Prefix of the captions generated for new items of the class.
		/// </summary>
		public string DefCaptionPrefix { get; set; }

		/// <summary>
		/// Name of the default property.
		/// </summary>
		public string DefProperty { get; set; }

		/// <summary>
		/// Name of the default event.
		/// </summary>
		public string DefEvent { get; set; }

		/// <summary>
		/// Whether the class resources override those of the base class.
		/// </summary>
		public bool OverrideResources { get; set; }

		#endregion

	}

	#endregion

}
