namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;

	#endregion

	#region Class: RegisterRequiredScriptAttribute

	/// <summary>
	/// Names a client script resource that must be included on the page for the control to work.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RegisterRequiredScriptAttribute : Attribute
	{
		#region Constructors: Public

		/// <param name="resourceName">Name of the script resource.</param>
		public RegisterRequiredScriptAttribute(string resourceName) {
			ResourceName = resourceName;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name of the script resource.
		/// </summary>
		public string ResourceName { get; private set; }

		#endregion
	}

	#endregion
}
