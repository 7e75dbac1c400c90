/*
 * Method-only attribute holding one integer Order that defaults to zero; each method can carry at
 * most one, and overrides inherit it.
 */
namespace Norlelia.Core.Attributes
{
	using System;

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public class OrderAttribute : Attribute
	{
		public OrderAttribute(int order = 0)
		{
			Order = order;
		}

		public int Order { get; }
	}
}
