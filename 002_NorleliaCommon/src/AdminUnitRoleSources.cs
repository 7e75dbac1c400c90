namespace Norlelia.Common
{
	using System;

	#region Enum: AdminUnitRoleSources

	/// <summary>
	/// Sources of a user's role membership that a query takes into account when it reads rights by admin unit;
	/// the values combine as flags. A select query of the data service hands it to its entity schema query.
	/// </summary>
	[Flags]
	public enum AdminUnitRoleSources
	{
		None = 0
	}

	#endregion
}
