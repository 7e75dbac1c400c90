namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;

	#endregion

	#region Class: InstanceOfAttribute

	/// <summary>
	/// Names the client class a control is created as.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class InstanceOfAttribute : InstanceOfAttributeBase
	{
	}

	#endregion
}
