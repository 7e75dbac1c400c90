/*
 * License contract: a customer id string and an account Guid, loading a license from a stream, and
 * a method taking a license package name and the current user.
 */
namespace Norlelia.Core
{
	using System;
	using System.IO;

	#region Interface: ILicManager

	public interface ILicManager {

		#region Properties: Public

		string CustomerId { get; }

		#endregion

		#region Methods: Public

		Guid GetCustomerAccountId();

		bool LoadLicense(Stream stream);

		void AddLicensesToActiveUsers(string licPackageName, Guid currentUserId);

		#endregion
	}

	#endregion
}
