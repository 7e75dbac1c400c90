/*
 * Interface with one method that returns the feature names as a list of strings.
 */
namespace Norlelia.Core
{
	using System.Collections.Generic;

	#region Interface: ICompatibilityFeatures

	public interface ICompatibilityFeatures
	{

		#region Methods: Public

		IList<string> GetFeatures();

		#endregion

	}

	#endregion
}
