namespace Norlelia.Core
{
	using System;

	/// <summary>
	/// Specifies the rdbms type fot data provider.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false)]
	public sealed class IsBaseDBTypeAttribute : System.Attribute
	{
		/// <summary>
		/// Initializes new instance of the <see cref="IsBaseDBTypeAttribute" />.
		/// </summary>
		public IsBaseDBTypeAttribute()
		{
		}
	}
}
