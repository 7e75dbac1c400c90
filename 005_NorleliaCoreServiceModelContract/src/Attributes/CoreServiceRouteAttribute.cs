/*
 * Attribute that tags a class or interface with a route string; AllowMultiple lets one type carry
 * several routes.
 */
namespace Norlelia.Core.ServiceModelContract.Attributes
{
	using System;
	using Norlelia.Common;

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
	public class CoreServiceRouteAttribute : Attribute
	{

		/// <summary>
		/// The route is checked by the shared validation utility before it is stored in the
		/// read-only Route property.
		/// </summary>
		public CoreServiceRouteAttribute(string route) {
			Norlelia.Common.ValidateUtilities.CheckArgumentNullOrEmpty(route, "route");
			Route = route;
		}

		public string Route { get; }
	}
}
