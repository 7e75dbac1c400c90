namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;

	#endregion

	#region Class: ViewStateMemberAttribute

	/// <summary>
	/// Marks a property of a control whose object keeps its own state in the control's view state.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class ViewStateMemberAttribute : Attribute
	{
	}

	#endregion
}
