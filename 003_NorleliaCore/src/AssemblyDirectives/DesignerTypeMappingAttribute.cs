namespace Norlelia.Core.AssemblyDirectives
{
	using System;

	#region Class: DesignerTypeMappingAttribute

	/// <summary>
	/// Names the designer-side type (an assembly-qualified name) that edits values of the marked type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
	public class DesignerTypeMappingAttribute : Attribute
	{
		#region Constructors: Public

		public DesignerTypeMappingAttribute(string typeName) {
			TypeName = typeName;
		}

		#endregion

		#region Properties: Public

		public string TypeName { get; }

		#endregion
	}

	#endregion
}
