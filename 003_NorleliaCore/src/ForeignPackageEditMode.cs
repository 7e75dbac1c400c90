namespace Norlelia.Core
{
	using System;

	#region Enum: ForeignPackageEditMode

	/// <summary>
	/// Bit flags; combine rights with |, for example Read | Edit = 3.
	/// </summary>
	[Flags]
	public enum ForeignPackageEditMode
	{
		None = 0,
		Read = 1,
		Edit = 2,
		ItemsAdd = 4,
		ItemsDelete = 8,
		ItemsMove = 16
	}

	#endregion
}
