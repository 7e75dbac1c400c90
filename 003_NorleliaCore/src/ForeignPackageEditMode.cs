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
		ItemsMove = 16,

		// The names that the designers and the controls' design-mode properties use, by what each name says.
		// Left out of a foreign package's edit: the item is not shown there.
		ExcludeFromPackageAndPageEdit = None,
		DefaultPositionForSchemaAction = None,
		// Shown in a foreign package, not changed there.
		ReadOnly = Read,
		View = Read,
		Show = Read,
		NotEditable = Read,
		Disabled = Read,
		Inactive = Read,
		OwnerPackageOnly = Read,
		InOwnerPackage = Read,
		LocalizableInOriginPackageOnly = Read,
		SelfSchema = Read,
		InCreation = Read,
		JustNew = Read,
		// Changed in a foreign package.
		AllowEdit = Edit,
		Editable = Edit,
		Enable = Edit,
		Enabled = Edit,
		Modify = Edit,
		Customization = Edit,
		Merged = Edit,
		MetaDataEdit = Edit,
		ChildPackage = Edit,
		SaveToExternalPackage = Edit,
		AllowDatabaseEditOnly = Edit,
		OnlyValues = Edit,
		Text = Edit,
		Localizable = Edit,
		LocalizableResourceString = Edit,
		// Items added, removed or moved in a foreign package.
		Add = ItemsAdd,
		AllowAdd = ItemsAdd,
		AllowAddChild = ItemsAdd,
		AllowRemove = ItemsDelete,
		AllowMove = ItemsMove,
		// Everything.
		All = Read | Edit | ItemsAdd | ItemsDelete | ItemsMove,
		Any = All
	}

	#endregion
}
