namespace Norlelia.Core.Process.Configuration
{
	/// <summary>
	/// Empty configuration element.
	/// </summary>
	public class EmptyConfigurationElement
	{

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="EmptyConfigurationElement"/> class.
		/// </summary>
		public EmptyConfigurationElement() {
		}

		#endregion
	}
}
