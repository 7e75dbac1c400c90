/*
 * Enums and an interface for design-mode items. They cover which member kind an item is, its usage
 * type, the action taken on a property change and the format of a property's script value. They
 * also give the client unit schema types and the common members of a design item. Four of the
 * enums give extra names to existing values. An alias compares equal to its base member and to
 * every other alias of that base, and it adds no value of its own.
 */
namespace Norlelia.Core
{
	using Norlelia.Common;
	using System;
	
	#region Enum: DesignModeItemKind

	/// <summary>
	/// Each base kind takes its own bit: Class is 1, Property 2, Event 4, so All is 7.
	/// </summary>
	[Flags]
	public enum DesignModeItemKind {
		
		Class = 0x01 << 0,
		Property = 0x01 << 1,
		Event = 0x01 << 2,
		
		All = Class | Property | Event,
		// Other names the callers use for the same values.
		Type = Class,
		MetaDataEntity = Class,
		WebControl = Class,
		Structure = Class,
		Struct = Class,
		/// <summary>
		/// Collection equals Class, so a flag test for Collection also matches Type, Struct and
		/// every other alias of Class.
		/// </summary>
		Collection = Class,
		Inner = Property,
		Value = Property,
		ComponentProperty = Property,
		
	}
	
	#endregion
	
	#region Enum: DesignModeUsageType

	[Flags]
	public enum DesignModeUsageType {
		
		/// <summary>
		/// None is not zero here but bit 1, so it can be combined and tested like the others: None
		/// is 1, General 2, Advanced 4, NotVisible 8, and 0 has no name.
		/// </summary>
		None = 0x01 << 0,
		General = 0x01 << 1,
		Advanced = 0x01 << 2,
		NotVisible = 0x01 << 3,
		/// <summary>
		/// Available is 2|4 = 6, and NuiDesigner is 8|4 = 12.
		/// </summary>
		Available = General | Advanced,
		NuiDesigner = NotVisible | Advanced,
		
		/// <summary>
		/// All is 1|2|4|8 = 15 and so includes None's bit.
		/// </summary>
		All = General | Advanced | None | NotVisible,
		// Other names the callers use for the same values.
		Server = General,
		Client = General,
		Designer = General,
		Design = General,
		Basic = General,
		ServerAndClient = General,
		Both = General,
		ReadOnly = General,
		ReadOnlyData = General,
		NoReadWrite = General,
		Element = General,
		Run = General,
		Normal = General,
		Default = General,
		ServerClient = General,
		ClientServer = General,
		ClientOnly = General,
		ServerOnly = General,
		ServerClientSchemaCode = General,
		ServerClientDesignMode = General,
		Serverless = General,
		ClientLoad = General,
		Visible = General,
		DesignModeOnly = General,
		DesignTime = General,
		InDeveloping = General,
		Code = General,
		Data = General,
		Script = General,
		SchemaCatalog = General,
		GetSet = General,
		Get = General,
		Set = General,
		Custom = General,
		Control = General,
		Object = General,
		NonVisual = General,
		ItemInnerObject = General,
		Display = General,
		Config = General,
		Configuration = General,
		Analyze = General,
		Use = General,
		Serializable = General,
		AllowChild = General,
		Selected = General,
		Common = General,
		AssignTypedValueOnly = General,
		PropertiesDescription = General,
		AccessToPropertiesUser = General,
		AccessToPropertiesOneResource = General,
		Availiable = Available,
		AvailableProperties = Available,
		AvailableValuesFromDictionaryOnly = Available,
		EditValueAndAvailableValuesFromDictionary = Available,
		ColumnRefSchemaDetail = Available,
		AllowDenyExtending = Available,
		AccessToPropertiesAllResources = Available,
		PropertyGridEditing = Available,
		Model = Available,
		Report = Available,
		Settings = Available,
		Writable = Available,
		DesignModeAndRuntime = All,
		/// <summary>
		/// Hidden and Runtime both equal NotVisible (8), not General.
		/// </summary>
		Hidden = NotVisible,
		Runtime = NotVisible,
		ForRuntime = NotVisible,
		DesignerInternal = NotVisible,
		/// <summary>
		/// AllowUndefined equals None, which is bit 1, not zero.
		/// </summary>
		AllowUndefined = None,
		// The items that the server code keeps itself (PageControl's ID, UId, Controls, ...), like PageSchema's
		// TopLevelControl, Controls and Parameters (None): no user edits them, no generated code sets them.
		ServerCode = None,
		
	}
	
	#endregion
	
	#region Enum: DesignModePropertyChangeHandlerAction

	/// <summary>
	/// Not a flags enum; the values are numbered 0 to 3 in order, and SetDefault is another name
	/// for SetValue (2).
	/// </summary>
	public enum DesignModePropertyChangeHandlerAction {
		
		SetIsEnabled,
		SetIsVisible,
		SetValue,
		RefreshList,
		SetDefault = SetValue
		
	}
	
	#endregion
	
	#region Enum: DesignModePropertyScriptFormatType

	/// <summary>
	/// DefType is 0, SetMethod 1 and Custom 2. Every other member is an alias of DefType or Custom,
	/// so None here equals DefType (0).
	/// </summary>
	public enum DesignModePropertyScriptFormatType {
		
		DefType,
		SetMethod,
		Custom,
		// Other names the callers use for the same values.
		Boolean = DefType,
		Bool = DefType,
		BoolLiteral = DefType,
		String = DefType,
		StringLiteral = DefType,
		StringConstant = DefType,
		SimpleString = DefType,
		AsString = DefType,
		Text = DefType,
		Int = DefType,
		Guid = DefType,
		Enum = DefType,
		IsEnum = DefType,
		SimpleType = DefType,
		LocalizableString = DefType,
		CultureInfo = DefType,
		Value = DefType,
		Property = DefType,
		Common = DefType,
		None = DefType,
		Json = Custom,
		ExtJson = Custom,
		Function = Custom,
		ECMAScript = Custom,
		ServerScriptCode = Custom,
		ServerClientScriptCode = Custom,
		ContainerStyle = Custom,
		
	}
	
	#endregion

	#region Enum: ClientUnitSchemaType

	/// <summary>
	/// Values are numbered by position from None (0) to DataModel (16), so inserting a member in
	/// the middle renumbers every member after it.
	/// </summary>
	public enum ClientUnitSchemaType
	{
		None,
		Module,
		EditViewModelSchema,
		ModuleViewModelSchema,
		DetailViewModelSchema,
		GridDetailViewModelSchema,
		EditControlsDetailViewModelSchema,
		UnitTestModule,
		ViewModel,
		PageV2ViewModel,
		DetailV2ViewModel,
		EntityDetailViewModel,
		HistoryStateSchema,
		Model,
		View,
		Collection,
		DataModel
	}

	#endregion
	
	#region Interface: IDesignItem
	
	/// <summary>
	/// Members shared by design-mode items: a string ID and a Guid UId, a name and caption,
	/// read-only inheritance flags, the schemas the item was created and modified in, its parent
	/// schema and a design-mode switch.
	/// </summary>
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
