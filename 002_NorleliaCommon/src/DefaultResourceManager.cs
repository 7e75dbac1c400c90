/*
 * Resource manager that performs no lookup: after validating the name, each of its lookup methods
 * returns the requested name itself, whatever the culture.
 */
using System.Globalization;
using System.Resources;

namespace Norlelia.Common
{

	#region Class: DefaultResourceManager

	public class DefaultResourceManager: ResourceManager, IResourceManager
	{
		#region Methods: Public

		public override string GetString(string name)
		{
			ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			return name;
		}

		public override string GetString(string name, CultureInfo culture)
		{
			ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			return name;
		}

		public string GetStringWithCultureFallback(string name, CultureInfo culture)
		{
			ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			return name;
		}

		/// <summary>
		/// Returns the name string as the object, not any stored resource.
		/// </summary>
		public object GetObjectWithCultureFallback(string name, CultureInfo culture)
		{
			ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			return name;
		}

		#endregion

	}

	#endregion

}
