namespace Norlelia.Core
{
	#region Attribute: DesignModePropertyChangeHandlerAttribute

	/// <summary>
	/// Действие, выполняемое в дизайнер-модуле при изменении свойства.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
	public sealed class DesignModePropertyChangeHandlerAttribute: System.Attribute
	{

		#region Constants: Internal

		/// <summary>
		/// Имя поля, в котором хранится имя действия, выполняемого при изменении свойства.
		/// </summary>
		internal const string NameField = nameof(Name);

		/// <summary>
		/// Имя поля, в котором хранится имя свойства.
		/// </summary>
		internal const string PropertyField = nameof(Property);

		/// <summary>
		/// Имя поля, в котором хранятся значения, разделенные точкой с запятой.
		/// </summary>
		internal const string ValuesField = nameof(Values);

		/// <summary>
		/// Имя поля, в котором хранится идентификатор действия, выполняемого при изменении свойства.
		/// </summary>
		internal const string ActionField = nameof(Action);

		/// <summary>
		/// Имя поля, в котором хранится значение действия, выполняемого при изменении свойства.
		/// </summary>
		internal const string ActionValueField = nameof(ActionValue);

		/// <summary>
		/// Имя поля, в котором хранятся системные имена запрашиваемых свойств.
		/// </summary>
		internal const string DependedPropertiesField = nameof(DependedProperties);

		/// <summary>
		/// Имя поля, в котором хранится признак двустороннего обработчика.
		/// </summary>
		internal const string TwoDirectionalField = nameof(TwoDirectional);

		/// <summary>
		/// Имя поля, в котором хранится фильтр для запроса элемента списка.
		/// </summary>
		internal const string ListFilterField = nameof(ListFilter);

		#endregion

		#region Properties: Public

		/// <summary>
		/// Имя обработчика действия.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Системное имя свойства.
		/// </summary>
		public string Property { get; set; }

		/// <summary>
		/// Значения, разделенные точкой с запятой, при которых происходит действие.
		/// </summary>
		public string Values { get; set; }

		/// <summary>
		/// Идентификатор действия, выполняемого при изменении свойства.
		/// </summary>
		public DesignModePropertyChangeHandlerAction Action { get; set; }

		/// <summary>
		/// Значение действия, выполняемого при изменении свойства.
		/// </summary>
		public object ActionValue { get; set; }

		/// <summary>
		/// Системные имена запрашиваемых свойств.
		/// </summary>
		public string DependedProperties { get; set; }

		/// <summary>
		/// Двусторонний ли обработчик.
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		public bool TwoDirectional { get; set; }

		/// <summary>
		/// Система, код и значение свойства в формате
		/// SysModel;12e9b67b-1cb1-418c-adcf-dbfcf1ff4d35;Name=null
		/// 1. Имя системы, которая содержит элемент списка.
		/// 2. UId элемента списка.
		/// 3. Имя поля списка.
		/// 4. Значение поля списка.
		/// </summary>
		public string ListFilter { get; set; }

		#endregion

	}

	#endregion

}
