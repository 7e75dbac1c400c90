// Stand-in for the Ninject assembly (dependency injection kernel): only the members Norlelia.Core calls.
namespace Ninject
{
	/// <summary>
	/// Kernel settings.
	/// </summary>
	public class NinjectSettings
	{
		/// <summary>
		/// Whether non-public constructors may be used for injection.
		/// </summary>
		public bool InjectNonPublic { get; set; }
	}
}
