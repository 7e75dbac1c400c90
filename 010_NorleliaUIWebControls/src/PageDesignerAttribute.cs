namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;

	#endregion

	#region Class: PageDesignerAttribute

	/// <summary>
	/// Names the page schema designer of a control type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class PageDesignerAttribute : Attribute
	{
		#region Constructors: Public

		/// <param name="designerType">Type of the designer.</param>
		public PageDesignerAttribute(Type designerType) {
			DesignerType = designerType;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Type of the designer.
		/// </summary>
		public Type DesignerType { get; private set; }

		#endregion
	}

	#endregion
}
