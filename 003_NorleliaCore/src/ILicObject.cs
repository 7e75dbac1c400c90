/*
 * Interface for an object that has a license operation prefix and adds its operation names to a
 * given collection.
 */
namespace Norlelia.Core
{
	using System.Collections.Generic;


	#region Interface: ILicObject

	public interface ILicObject {

		#region Properties: Public

		string LicOperationPrefix { get; }
		
		#endregion

		#region Methods: Public

		void AddLicOperations(ICollection<string> operations);

		#endregion
	}

	#endregion
}
