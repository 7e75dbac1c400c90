namespace Norlelia.Core
{
	using Norlelia.Common;
	using System;
	
	#region Enum: DesignModeItemKind

	/// <summary>
	/// Bit flags; All = 7 covers class, property and event items.
	/// </summary>
	[Flags]
	public enum DesignModeItemKind {
		
		Class = 0x01 << 0,
		Property = 0x01 << 1,
		Event = 0x01 << 2,
		
		All = Class | Property | Event
		
	}
	
	#endregion
	
	#region Enum: DesignModeUsageType

	/// <summary>
	/// None is a bit of its own (1), not zero, so a value without the None bit does not mean
	/// "none"; All = 15.
	/// </summary>
	[Flags]
	public enum DesignModeUsageType {
		
		None = 0x01 << 0,
		General = 0x01 << 1,
		Advanced = 0x01 << 2,
		NotVisible = 0x01 << 3,
		Available = General | Advanced,
		/// <summary>
		/// NuiDesigner = NotVisible | Advanced = 12.
		/// </summary>
		NuiDesigner = NotVisible | Advanced,
		
		All = General | Advanced | None | NotVisible
		
	}
	
	#endregion
	
	#region Enum: DesignModePropertyChangeHandlerAction

	public enum DesignModePropertyChangeHandlerAction {
		
		SetIsEnabled,
		SetIsVisible,
		SetValue,
		RefreshList
		
	}
	
	#endregion
	
	#region Enum: DesignModePropertyScriptFormatType

	public enum DesignModePropertyScriptFormatType {
		
		DefType,
		SetMethod,
		Custom
		
	}
	
	#endregion

	#region Enum: ClientUnitSchemaType

	public enum ClientUnitSchemaType
	{
		None,
		Module,
		EditViewModelSchema,
		ModuleViewModelSchema,
		DetailViewModelSchema,
		GridDetailViewModelSchema,
		EditControlsDetailViewModelSchema,
		UnitTestModule
	}

	#endregion
	
	#region Interface: IDesignItem
	
	public interface IDesignItem {
		
		String ID { get; set; }
		Guid UId { get; set; }
		String Name { get; set; }
		LocalizableString Caption { get; set; }
		Boolean IsInherited { get; }
		Boolean IsOverride { get; }
		Guid CreatedInSchemaUId { get; set; }
		Guid ModifiedInSchemaUId { get; set; }
		IMetaSchema ParentSchema { get; set; }
		Boolean IsDesignMode { get; set; }
		
	}
	
	#endregion

}
