namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;

	#endregion

	#region Class: NonBindableAttribute

	/// <summary>
	/// Marks a class whose members are not offered for data binding.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class NonBindableAttribute : Attribute
	{
	}

	#endregion
}
