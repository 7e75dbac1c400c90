namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;

	#endregion

	#region Class: InstanceOfAttributeBase

	/// <summary>
	/// Base of the attributes that name the client class a control is created as.
	/// </summary>
	public abstract class InstanceOfAttributeBase : Attribute
	{
		#region Properties: Public

		/// <summary>
		/// Full name of the client class.
		/// </summary>
		public string ClassName { get; set; }

		#endregion
	}

	#endregion
}
