namespace Norlelia.Core
{
	using System;

	#region Class: DesignModeAttribute

	/// <summary>
	/// Tells whether a type is browsed in the designer.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface |
		AttributeTargets.Property, Inherited = true)]
	public sealed class DesignModeAttribute : Attribute
	{

		#region Constructors: Public

		public DesignModeAttribute() {
			Browsable = true;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Whether the type is browsed in the designer.
		/// </summary>
		public bool Browsable { get; set; }

		#endregion

	}

	#endregion

}
