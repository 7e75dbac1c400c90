// Stand-in for the Ninject assembly (dependency injection kernel): only the members Norlelia.Core calls.
namespace Ninject
{
	using System;

	/// <summary>
	/// Thrown when a service cannot be resolved.
	/// </summary>
	public class ActivationException : Exception
	{
		public ActivationException(string message) : base(message) {
		}
	}
}
