namespace Norlelia.Core.DB
{
	using System;

	/// <summary>
	/// Тип изменения действия.
	/// </summary>
	public enum ActionModifyType
	{
		Create,
		Edit,
		Rename,
		Delete
	}

	/// <summary>
	/// Тип действия.
	/// </summary>
	public enum ActionType
	{
		Query,
		Schema,
		Column,
		Index,
		PrimaryKey,
		ForeignKey,
		Trigger,
		Group,
		Validate,
		DBMetaInfoItem,
		DefValue,
		NotNullColumn,
		SetColumnValue,
		DanglingReferenceValidate,
		NotNullColumnValidate
	}

	/// <summary>
	/// Порядок выполнения действий.
	/// </summary>
	public enum ActionTypeOrder
	{
		/// <summary>
		/// Values are spaced by 10, so a new step can be placed between two existing ones without
		/// renumbering; sorting by value gives the execution order.
		/// </summary>
		None = 0,
		/// <summary>
		/// Validation (1) comes ahead of every delete and create step.
		/// </summary>
		Validate = 1,
		/// <summary>
		/// All deletes (10–60) come before any creates (70 and up), so old objects are removed
		/// before their replacements are added.
		/// </summary>
		DeleteTrigger = 10,
		DeleteIndex = 20,
		DeleteConstraint = 30,
		RenameConstraint = 40,
		DeleteColumn = 50,
		DeleteSchema = 60,
		CreateSchema = 70,
		RenameSchema = 80,
		EditSchema = 90,
		CreateColumn = 100,
		RenameColumn = 110,
		/// <summary>
		/// Checked after columns are created or renamed (100, 110) and before they are edited
		/// (130).
		/// </summary>
		NotNullColumnValidate = 120,
		EditColumn = 130,
		UniqueDataValidate = 140,
		CreateIndex = 150,
		CreatePrimaryKey = 160,
		CreateTrigger = 170,
		CreateDefValue = 180,
		RenameIndex = 190,
		/// <summary>
		/// Dangling references are checked (200) just before foreign keys are created (210).
		/// </summary>
		DanglingReferenceValidate = 200,
		CreateForeignKey = 210,
		RenameTrigger = 220,
		/// <summary>
		/// Unknown has the highest value, so unclassified actions run last.
		/// </summary>
		Unknown = 230
	}

	/// <summary>
	/// Настройки выполнения действий.
	/// </summary>
	[Flags]
	public enum ActionsConfig
	{
		/// <summary>
		/// Flags whose powers of two combine; for example SkipValidateAction | SkipConstraintAction
		/// is 5. Default is 0, with nothing set.
		/// </summary>
		Default = 0,
		SkipValidateAction = 1,
		ExecuteValidateAction = 2,
		SkipConstraintAction = 4
	}

	/// <summary>
	/// Тип вычисления агрегации.
	/// </summary>
	public enum AggregationEvalType
	{
		None,
		All,
		Distinct
	}

	/// <summary>
	/// Тип назначения элемента метаданных БД.
	/// </summary>
	public enum DBMetaInfoItemDestinationType
	{
		Schema,
		Column
	}

	/// <summary>
	/// Тип элемента метаданных БД.
	/// </summary>
	[Flags]
	public enum DBMetaInfoItemType
	{
		/// <summary>
		/// All is 1+2+4+8+16+32 = 63, every item type combined; a new type needs its own power of
		/// two and a matching update to All.
		/// </summary>
		All = 63,
		Schema = 1,
		Column = 2,
		Index = 4,
		PrimaryKey = 8,
		ForeignKey = 16,
		DefValue = 32
	}

	/// <summary>
	/// Интервал функции разницы дат.
	/// </summary>
	public enum DateDiffQueryFunctionInterval
	{
		/// <summary>
		/// Values are implicit, starting with Year at 0.
		/// </summary>
		Year,
		Month,
		Day,
		Hour,
		Minute
	}

	/// <summary>
	/// Интервал функции части даты.
	/// </summary>
	public enum DatePartQueryFunctionInterval
	{
		Day,
		Week,
		Month,
		Year,
		Weekday,
		Hour,
		HourMinute
	}

	/// <summary>
	/// Операция с записью схемы объекта.
	/// </summary>
	public enum EntitySchemaRecordOperation
	{
		Read,
		Edit,
		Delete
	}

	/// <summary>
	/// Тип использования элемента группы.
	/// </summary>
	public enum GroupItemUsageType
	{
		All,
		Switch
	}

	/// <summary>
	/// Тип иерархической выборки.
	/// </summary>
	public enum HierarchicalSelectType
	{
		Children,
		Parents
	}

	/// <summary>
	/// Тип подсказки запроса.
	/// </summary>
	public enum HintType
	{
		/// <summary>
		/// None is 0, so an unset hint adds nothing to the query.
		/// </summary>
		None,
		ForceSeek,
		NoLock,
		Index,
		RowLock
	}
}
