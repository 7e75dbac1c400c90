/*
 * Contract for a connection: set the server, list workspaces, sign in, then reach the
 * authenticated user-service client.
 */
namespace Norlelia.Core.ServiceModelClient
{
	using System;

	/// <summary>
	/// Клиент-адаптер Norlelia WCF-сервиса.
	/// </summary>
	public interface IClientConnection
	{
		Uri ServerUri {
			get;
			set;
		}

		UserServiceClient UserService {
			get;
		}
		string[] GetWorkspaces(Uri serverUri);
		bool Login(Uri serverUri, string userName, string userPassword, string workspaceName);
	}
}
