/*
 * Pairs a source control descriptor with a login and password; the debugger view shows the
 * repository name, address and login, but not the password, and only Login can change later.
 */
namespace Norlelia.Core.Packages
{
	using System.Diagnostics;


	[DebuggerDisplay("Name={SourceControlDescriptor.Name};Address={SourceControlDescriptor.Address};Login={Login}")]
	internal class SourceControlAuthDescriptor
	{
		public SourceControlAuthDescriptor (SourceControlDescriptor sourceControlDescriptor, string login, string password) {
			Login = login;
			Password = password;
			SourceControlDescriptor = sourceControlDescriptor;
		}

		public SourceControlDescriptor SourceControlDescriptor { get; private set; }

		public string Login { get; internal set; }

		public string Password { get; private set; }
	}
}
