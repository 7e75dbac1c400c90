namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;

	#endregion

	#region Class: ContainerStyleAttribute

	/// <summary>
	/// Gives the CSS style of the element that contains the control on the page.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class ContainerStyleAttribute : Attribute
	{
		#region Constructors: Public

		/// <param name="style">CSS style of the container.</param>
		public ContainerStyleAttribute(string style) {
			Style = style;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// CSS style of the container.
		/// </summary>
		public string Style { get; private set; }

		#endregion
	}

	#endregion
}
