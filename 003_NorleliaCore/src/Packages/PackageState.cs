/*
 * Five package states, from Absent through Configured, plus Undefined.
 */
namespace Norlelia.Core.Packages
{

	#region Enum: PackageState

	public enum PackageState
	{
		Absent,
		Virtual,
		Present,
		Configured,
		Undefined
	}

	#endregion
}
