using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Norlelia.Common;

namespace Norlelia.Core.ServiceModelContract
{
	#region Class: AccessibleAuthFlowsResponse

	/// <summary>
	/// Ответ с информацией о доступных потоках аутентификации.
	/// </summary>
	[DataContract]
	public class AccessibleAuthFlowsResponse
	{

		/// <summary>
		/// Доступные потоки аутентификации
		/// </summary>
		[DataMember(Name = "codes")]
		public string[] Codes { get; set; }
	}

	#endregion

	#region Class: ApplicationDependencyRequest

	/// <summary>
	/// Запрос на актуализацию зависимостей приложения.
	/// </summary>
	[DataContract]
	public class ApplicationDependencyRequest : BaseAppRequest
	{
		/// <summary>
		/// Свойство, хранящее сведения о зависимостях приложений, которые нужно добавить или обновить.
		/// </summary>
		/// <remarks>Если null, то коллекция зависимостей приложений будет очищена от всех зависимостей.</remarks>
		[DataMember(Name = "applicationDependenciesToAdd")]
		public IEnumerable<ApplicationDependencyInfo> ApplicationDependenciesToAdd { get; set; }

		/// <summary>
		/// Свойство, хранящее сведения о зависимостях пакетов, которые нужно добавить или обновить.
		/// </summary>
		/// <remarks>Если null, то коллекция зависимостей пакетов будет очищена от всех зависимостей.</remarks>
		[DataMember(Name = "packageDependenciesToAdd")]
		public IEnumerable<PackageDependencyInfo> PackageDependenciesToAdd { get; set; }
	}
	#endregion

	#region Class: ApplicationDependencyInfo

	/// <summary>
	/// Контракт описывает сведения о зависимостях приложений.
	/// </summary>
	[DataContract]
	public class ApplicationDependencyInfo
	{
		/// <summary>
		/// Свойство, хранящее идентификатор приложения, от которого установленное приложение зависит.
		/// </summary>
		[DataMember(Name = "id")]
		public Guid Id { get; set; }

		/// <summary>
		/// Свойство, хранящее диапазон версии приложения, от которого установленное приложение зависит.
		/// </summary>
		[DataMember(Name = "version")]
		public string Version { get; set; }
	}

	#endregion

	#region Class: PackageDependencyInfo

	/// <summary>
	/// Контракт описывает сведения о зависимостях пакетов.
	/// </summary>
	[DataContract]
	public class PackageDependencyInfo
	{
		/// <summary>
		///Свойство, хранящее идентификатор пакета, от которого установленное приложение зависит.
		/// </summary>
		[DataMember(Name = "id")]
		public Guid Id { get; set; }
	}

	#endregion

	#region Class: ApplicationValidationInfo

	/// <summary>
	/// Контракт описывает информацию, необходимую для установки приложения в конфигурацию.
	/// </summary>
	[DataContract]
	public class ApplicationValidationInfo
	{
		/// <summary>
		/// Свойство, хранящее  имя приложения.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Свойство, хранящее  код приложения.
		/// </summary>
		[DataMember(Name = "code")]
		public string Code { get; set; }

		/// <summary>
		/// Свойство, хранящее версия платформы, необходимая для корректной работы приложения.
		/// </summary>
		[DataMember(Name = "requiredPlatformVersion")]
		public string RequiredPlatformVersion { get; set; }
	}

	#endregion

	#region Class: StaticFileContentInfo

	/// <summary>
	/// Описывает информацию, необходимую для доступа к статическим ресурсам платформы.
	/// </summary>
	[DataContract]
	public class StaticFileContentInfo
	{

		[DataMember(Name = "schemasRuntimePath")]
		public string SchemasRuntimePath { get; set; }

		/// <summary>
		/// This sits next to SchemasRuntimePath. Both are sent as plain strings, and either may be
		/// null when not set.
		/// </summary>
		[DataMember(Name = "resourcesRuntimePath")]
		public string ResourcesRuntimePath { get; set; }
	}

	#endregion

	#region Class: LookupValue

	/// <summary>
	/// Значение типа LookupValue.
	/// </summary>
	/// <typeparam name="T">Тип значения значения.</typeparam>
	[DataContract]
	public class LookupValue<T>
	{
		/// <summary>
		/// Значение.
		/// </summary>
		[DataMember(Name = "value")]
		public T Value { get; set; }

		/// <summary>
		/// Отображаемое значение.
		/// </summary>
		[DataMember(Name = "displayValue")]
		public string DisplayValue { get; set; }
	}

	#endregion

	#region Class: LookupWithCodeValue

	/// <summary>
	/// Значение типа LooukpWithCodeValue.
	/// </summary>
	[DataContract]
	public class LookupWithCodeValue : LookupValue<Guid>
	{
		/// <summary>
		/// Текстовый код.
		/// </summary>
		[DataMember(Name = "codeValue")]
		public string CodeValue { get; set; }
	}

	#endregion

	#region Class: LookupWithImageValue

	/// <summary>
	/// Значение типа LookupWithImageValue
	/// </summary>
	[DataContract]
	public class LookupWithImageValue : LookupValue<Guid>
	{
		/// <summary>
		/// Изображение.
		/// </summary>
		[JsonProperty("primaryImageValue")]
		public Guid PrimaryImageValue { get; set; }
	}

	#endregion

	#region Class: SysValuesDataContract

	/// <summary>
	/// Значения параметров приложения.
	/// </summary>
	[DataContract]
	public class SysValuesDataContract
	{

		/// <summary>
		/// Свойство, хранящее информацию о пользователе.
		/// </summary>
		[DataMember(Name = "user")]
		public LookupValue<Guid> User { get; set; }

		/// <summary>
		/// Свойство, хранящее информацию о культуре пользователя.
		/// </summary>
		[DataMember(Name = "userCulture")]
		public LookupValue<Guid> UserCulture { get; set; }

		/// <summary>
		/// Свойство, хранящее информацию о основной культуре.
		/// </summary>
		[DataMember(Name = "primaryCulture")]
		public LookupValue<Guid> PrimaryCulture { get; set; }

		/// <summary>
		/// The wire names of these members are fixed by the DataMember Name values. Renaming a
		/// property is safe, but changing Name breaks clients that read the old key.
		/// </summary>
		[DataMember(Name = "primaryLanguage")]
		public LookupWithCodeValue PrimaryLanguage { get; set; }

		/// <summary>
		/// LookupWithImageValue marks PrimaryImageValue only with JsonProperty.
		/// DataContractSerializer skips that member, and only a Json.NET serializer emits
		/// "primaryImageValue".
		/// </summary>
		[DataMember(Name = "userContact")]
		public LookupWithImageValue UserContact { get; set; }

		/// <summary>
		/// This is an int, so any fractional offset cannot be carried. The unit is whatever the
		/// producer uses and is not fixed by this contract.
		/// </summary>
		[DataMember(Name = "userTimezoneOffset")]
		public int UserTimezoneOffset { get; set; }

		[DataMember(Name = "userTimezoneCode")]
		public string UserTimezoneCode { get; set; }

		[DataMember(Name = "customer")]
		public string Customer { get; set; }

		/// <summary>
		/// This is a separate lookup from "user" and "userContact". All three are sent side by side
		/// and may each be null.
		/// </summary>
		[DataMember(Name = "userAccount")]
		public LookupValue<Guid> UserAccount { get; set; }

		[DataMember(Name = "workspace")]
		public LookupValue<Guid> Workspace { get; set; }

		/// <summary>
		/// Свойство, хранящее имя поставщика платформы.
		/// </summary>
		[DataMember(Name = "maintainer")]
		public LookupValue<string> Maintainer { get; set; }

		/// <summary>
		/// Свойство, хранящее значение точности округления денег при отображении.
		/// </summary>
		[DataMember(Name = "moneyDisplayPrecision")]
		public int MoneyDisplayPrecision { get; set; }

		/// <summary>
		/// Свойство, хранящее максимальную длину имени схемы объекта.
		/// </summary>
		[DataMember(Name = "maxEntitySchemaNameLength")]
		public int MaxEntitySchemaNameLength { get; set; }

		/// <summary>
		/// Свойство, хранящее название версии ядра платформы.
		/// </summary>
		[DataMember(Name = "coreVersion")]
		public string CoreVersion { get; set; }

		/// <summary>
		/// Свойство, хранящее версию схем разделяемых между платформами "ОРМ" и "Фронт".
		/// </summary>
		[DataMember(Name = "freedomUiSchemaVersion")]
		public int FreedomUiSchemaVersion { get; set; }

		/// <summary>
		/// Свойство, хранящее тип окружения.
		/// </summary>
		[DataMember(Name = "environmentType")]
		public string EnvironmentType { get; set;}
	}

	#endregion

	#region Class: ApplicationInfo

	/// <summary>
	/// Информация о приложении.
	/// </summary>
	[DataContract]
	public class ApplicationInfo
	{

		/// <summary>
		/// Свойство, хранящее путь до сервиса приложения.
		/// </summary>
		[DataMember(Name = "serviceUrl")]
		public string ServiceUrl { get; set; }

		/// <summary>
		/// Свойство, хранящее имя класса исполнителя запросов.
		/// </summary>
		[DataMember(Name = "clientConnectionClassName")]
		public string ClientConnectionClassName { get; set; }

		/// <summary>
		/// Свойство, хранящее признак, указывающий возможность использования 
		/// статического контента платформы вместо динамического.
		/// </summary>
		[DataMember(Name = "useStaticFileContent")]
		public bool UseStaticFileContent { get; set; }

		/// <summary>
		/// Свойство, хранящее хэш сумма конфигурационного контента.
		/// </summary>
		[DataMember(Name = "configurationContentHash")]
		public string ConfigurationContentHash { get; set; }

		/// <summary>
		/// Свойство, хранащее информацию для доступа к статическим ресурсам платформы.
		/// </summary>
		[DataMember(Name = "staticFileContent")]
		public StaticFileContentInfo StaticFileContentInfo { get; set; }

		/// <summary>
		/// Свойство, хранящее путь до статических файлов платформы.
		/// </summary>
		[DataMember(Name = "coreModulesPath")]
		public string CoreModulesPath { get; set; }

		/// <summary>
		/// Свойство, хранащее параметры приложения.
		/// </summary>
		[DataMember(Name = "sysValues")]
		public SysValuesDataContract SysValues { get; set; }

	}

	#endregion

	#region Class: ApplicationInfoResponse

	/// <summary>
	/// Ответ с информацией о приложении.
	/// </summary>
	[DataContract]
	public class ApplicationInfoResponse : BaseResponse
	{
		/// <summary>
		/// Свойство, хранащее информацию о приложении.
		/// </summary>
		[DataMember(Name = "applicationInfo")]
		public ApplicationInfo ApplicationInfo { get; set; }
	}

	#endregion

	#region Class: PackageHierarchyInfoResponse

	/// <summary>
	/// Ответ о топологическая сортировка идентификаторов пакетов.
	/// </summary>
	[DataContract]
	public class PackageHierarchyInfoResponse : BaseResponse
	{
		/// <summary>
		/// Свойство, список идентификаторов пакетов.
		/// </summary>
		[DataMember(Name = "packageTopologicalOrder")]
		public List<Guid> PackageTopologicalOrder { get; set; }
	}

	#endregion

	#region Class: ApplicationResourceDto

	/// <summary>
	/// Ресурсы приложения.
	/// </summary>
	[DataContract]
	public class ApplicationResourceDto
	{
		/// <summary>
		/// Ключ.
		/// </summary>
		[DataMember(Name = "key")]
		public string Key { get; set; }

		/// <summary>
		/// Значение.
		/// </summary>
		[DataMember(Name = "value")]
		public string Value { get; set; }
	}

	#endregion

	#region Class: TwoFactorAuthFlowDto

		/// <summary>
		/// Доступные потоки двухфакторной аутентификации.
		/// </summary>
		[DataContract]
		public class TwoFactorAuthFlowDto
		{
			/// <summary>
			/// Название потока.
			/// </summary>
			[DataMember(Name = "name")]
			public string Name { get; set; }

			/// <summary>
			/// Код потока.
			/// </summary>
			[DataMember(Name = "code")]
			public string Code { get; set; }
		}

	#endregion
	#region Class: LogoImageUrls

	/// <summary>
	/// Пути до изображений логотипа различных типов авторизации.
	/// </summary>
		[DataContract]
		public class LogoImageUrls
		{
			/// <summary>
			/// Путь до изображения логотипа в NUI.
			/// </summary>
			[DataMember(Name = "NuiLogin")]
			public string NuiLogin { get; set; }

			/// <summary>
			/// Путь до изображения логотипа в SSP.
			/// </summary>
			[DataMember(Name = "SspLogin")]
			public string SspLogin { get; set; }
		}

	#endregion
	#region Class: AuthenticationSettingsResponse

	/// <summary>
	/// Ответ с информацией настроек аутентификации.
	/// </summary>
	[DataContract]
	public class AuthenticationSettingsResponse
	{
		/// <summary>
		/// Основной поток двухфакторной авторизации.
		/// </summary>
		[DataMember(Name = "primaryTwoFactorAuthFlowCode")]
		public string PrimaryTwoFactorAuthFlowCode { get; set; }

		/// <summary>
		/// Доступные потоки двухфакторной авторизации.
		/// </summary>
		[DataMember(Name = "enabledTwoFactorAuthFlows")]
		public IEnumerable<TwoFactorAuthFlowDto> EnabledTwoFactorAuthFlowCodes { get; set; }

		/// <summary>
		/// Пути до изображений логотипа различных типов авторизации.
		/// </summary>
		[DataMember(Name = "logoImageUrls")]
		public LogoImageUrls LogoImageUrls { get; set; }

		/// <summary>
		/// Фреймворк работы приложения.
		/// </summary>
		[DataMember(Name = "appFramework")]
		public string AppFramework { get; set; }
	}

	#endregion

	#region Class: ClaimDto

	/// <summary>
	/// DTO для получения информации о доступном пользователю действии.
	/// </summary>
	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel/")]
	public class ClaimDto
	{
		/// <summary>
		/// Ключ действия.
		/// </summary>
		[DataMember]
		public string Key { get; set; }

		/// <summary>
		/// Значение действия.
		/// </summary>
		[DataMember]
		public object Value { get; set; }
	}

	#endregion

	#region Class: ErrorInfo

	/// <summary>
	/// Сведения об ошибке.
	/// </summary>
	[DataContract]
	public class ErrorInfo
	{
		/// <summary>
		/// Код ошибки.
		/// </summary>
		[DataMember(Name = "errorCode")]
		public string ErrorCode { get; set; }

		/// <summary>
		/// Описание ошибки.
		/// </summary>
		[DataMember(Name = "message")]
		public string Message { get; set; }

		/// <summary>
		/// Стек вызовов.
		/// </summary>
		[DataMember(Name = "stackTrace")]
		public string StackTrace { get; set; }
	}

	#endregion

	#region Class: ValueResponse<TValue>

	/// <summary>
	/// Ответ с информацией со значением. 
	/// </summary>
	/// <typeparam name="TValue">Тип значения элементов ответа.</typeparam>
	[DataContract]
	public class ValueResponse<TValue> : BaseResponse
	{
		/// <summary>
		/// Значение.
		/// </summary>
		[DataMember(Name = "value")]
		public TValue Value { get; set; }
	}

	#endregion

	#region Class: BoolResponse

	/// <summary>
	/// Ответ с информацией со значением типа bool. 
	/// </summary>
	[DataContract]
	public class BoolResponse : ValueResponse<bool>
	{ }

	#endregion

	#region Class: ObjectChangeLogSettings

	/// <summary>
	/// Предоставляет доступ к настройкам журнала изменений.
	/// </summary>
	[DataContract]
	public class ObjectChangeLogSettings
	{
		/// <summary>
		/// UId-схемы сущности. 
		/// </summary>
		[DataMember(Name = "schemaUId")]
		public Guid SchemaUId { get; set; }

		/// <summary>
		/// Название схемы сущности. 
		/// </summary>
		[DataMember(Name = "schemaName", EmitDefaultValue = false)]
		public string SchemaName { get; set; }

		/// <summary>
		/// Заголовок схемы сущности. 
		/// </summary>
		[DataMember(Name = "schemaCaption")]
		public string SchemaCaption { get; set; }

		/// <summary>
		/// Признак отслеживания изменений сущности в БД. 
		/// </summary>
		[DataMember(Name = "isTrackChangesInDb")]
		public bool IsTrackChangesInDb { get; set; }

		/// <summary>
		/// Настройки отслеживаемых колонок. 
		/// </summary>
		[DataMember(Name = "trackedColumns")]
		public TrackedColumn[] TrackedColumns { get; set; }
	}

	#endregion

	#region Class: TrackedColumn

	/// <summary>
	/// Предоставляет доступ к настройкам отслеживания для колонки схемы сущности.
	/// </summary>
	[DataContract]
	public class TrackedColumn
	{
		/// <summary>
		/// Уникальный идентификатор атрибута сущности. 
		/// </summary>
		[DataMember(Name = "uId")]
		public Guid UId { get; set; }

		/// <summary>
		/// Название атрибута. 
		/// </summary>
		[DataMember(Name = "caption")]
		public string Caption { get; set; }

		/// <summary>
		/// Имя атрибута.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }
	}

	#endregion

	#region Class: ChangeLogRecord

	/// <summary>
	/// Предоставляет доступ к информации, которая хранится в записи журнала.
	/// </summary>
	[DataContract]
	public class ChangeLogRecord
	{
		/// <summary>
		/// Дата изменения записи.
		/// </summary>
		[DataMember(Name = "changeTrackedOn")]
		public string ChangeTrackedOn { get; set; }

		/// <summary>
		/// Пользователь, который изменил запись.
		/// </summary>
		[DataMember(Name = "changeTrackedBy")]
		public LookupValue ChangeTrackedBy { get; set; }

		/// <summary>
		/// Тип действия. 
		/// </summary>
		[DataMember(Name = "changeTypeCode")]
		public string ChangeTypeCode { get; set; }

		/// <summary>
		/// Отслеживаемый объект.
		/// </summary>
		[DataMember(Name = "changeTracked")]
		public LookupValue ChangeTracked { get; set; }

		/// <summary>
		/// Измененные колонки записи.
		/// </summary>
		[DataMember(Name = "changedColumns")]
		public ChangedColumn[] ChangedColumns { get; set; }
	}

	#endregion

	#region Class: ChangedColumn

	/// <summary>
	/// Предоставляет доступ к колонке с информацией об изменениях колонки.
	/// </summary>
	[DataContract]
	public class ChangedColumn
	{
		/// <summary>
		/// Имя колонки.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Тип данных колонки.
		/// </summary>
		[DataMember(Name = "dataValueType")]
		public int DataValueType { get; set; }

		/// <summary>
		/// Старое значение колонки.
		/// </summary>
		[DataMember(Name = "oldValue")]
		public object OldValue { get; set; }

		/// <summary>
		/// Новое значение колонки.
		/// </summary>
		[DataMember(Name = "newValue")]
		public object NewValue { get; set; }
	}

	#endregion

	#region Class: ChangeLogPagingOptions

	/// <summary>
	/// Предоставляет доступ к настройкам постаничной загрузки данных журнала изменений.
	/// </summary>
	[DataContract]
	public class ChangeLogPagingOptions
	{
		/// <summary>
		/// DataContractSerializer creates instances without running constructors, so this
		/// descending default applies only to objects built in code or by serializers that call the
		/// constructor. Under DataContractSerializer, a payload without "orderDirection" leaves the
		/// enum at its zero value. The DefaultValue attribute below does not assign anything by
		/// itself.
		/// </summary>
		public ChangeLogPagingOptions() {
			// The type name is qualified through Common because the property has the same name as
			// its enum type.
			OrderDirection = Common.OrderDirection.Descending;
		}

		/// <summary>
		/// Время последней записи. 
		/// </summary>
		[DataMember(Name = "lastRecordDate")]
		private String _lastRecordDate
		{
			// The empty string is sent for a missing date so that clients always receive a string
			// under "lastRecordDate".
			get
			{
				return LastRecordDate.HasValue ? LastRecordDate.ToString() : String.Empty;
			}
			// This private property carries the wire value "lastRecordDate".
			// DataContractSerializer reads and writes private members marked with DataMember,
			// while LastRecordDate itself is ignored.
			set {
				// Null or empty text becomes a null date. Any other text is parsed with
				// GeneralResourceStorage.CurrentCulture, so the sender must use that culture's
				// date format. Text that does not parse throws FormatException during
				// deserialization.
				LastRecordDate = (value.IsNotNullOrEmpty()) ? DateTime.Parse(value, GeneralResourceStorage.CurrentCulture) : null;
			}
		}

		/// <summary>
		/// Количество записей.
		/// </summary>
		[DataMember(Name = "rowCount")]
		public int RowCount { get; set; }

		/// <summary>
		/// Метка времени записи.
		/// </summary>
		[IgnoreDataMember]
		public DateTime? LastRecordDate { get; set; }

		/// <summary>
		/// Порядок.
		/// </summary>
		[DataMember(Name = "orderDirection")]
		[DefaultValue(OrderDirection.Descending)]
		public OrderDirection OrderDirection { get; set; }
	}

	#endregion

	#region Class: ChangeLogFilters

	/// <summary>
	/// Фильтры для выборки записей из журнала изменения.
	/// </summary>
	[DataContract]
	public class ChangeLogFilters
	{
		/// <summary>
		/// Дата начала. 
		/// </summary>
		[DataMember(Name = "startDate")]
		[DefaultValue(null)]
		private string StartDateString { get; set; }

		/// <summary>
		/// Дата окончания.  
		/// </summary>
		[DataMember(Name = "endDate")]
		[DefaultValue(null)]
		private string EndDateString { get; set; }

		/// <summary>
		/// Дата начала. 
		/// </summary>
		[IgnoreDataMember]
		public DateTime? StartDate { get; set; }

		/// <summary>
		/// Дата окончания. 
		/// </summary>
		[IgnoreDataMember]
		public DateTime? EndDate { get; set; }

		/// <summary>
		/// Фильтр по строковому значению для колонок, по которым можно выполнить поиск. 
		/// </summary>
		[DataMember(Name = "searchValue")]
		public String SearchValue { get; set; }

		/// <summary>
		/// Runs after every member has been read, so both date strings are already set here.
		/// StartDate and EndDate are filled only in this step; assigning them later does not change
		/// the strings that are sent.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// The culture is read once so both dates are parsed with the same format rules.
			var currentCulture = GeneralResourceStorage.CurrentCulture;

			// A null or empty "startDate" leaves StartDate null, meaning the filter has no lower
			// bound in this object. Malformed text throws FormatException and fails the whole
			// deserialization.
			StartDate = StartDateString.IsNotNullOrEmpty() ? DateTime.Parse(StartDateString, currentCulture) : null;
			// This follows the same rule as the start date. The two dates are parsed
			// independently, with no check that the end comes after the start.
			EndDate = EndDateString.IsNotNullOrEmpty() ? DateTime.Parse(EndDateString, currentCulture) : null;
		}
	}

	#endregion

	#region Class: ObjectChangeLogResponse

	/// <summary>
	/// Ответ с информацией об объекте журнала изменений. 
	/// </summary>
	[DataContract]
	public class ObjectChangeLogResponse : BaseResponse
	{
		/// <summary>
		/// Журнал изменений.
		/// </summary>
		[DataMember(Name = "changeLog")]
		public ChangeLogRecord[] ChangeLog { get; set; }
	}

	#endregion

	#region Class: RecordChangeLogResponse

	/// <summary>
	/// Предоставляет доступ к информации об объекте журнала изменений и его записях.
	/// </summary>
	[DataContract]
	public class RecordChangeLogResponse : ObjectChangeLogResponse
	{
		/// <summary>
		/// Название схемы.
		/// </summary>
		[DataMember(Name = "schemaName")]
		public string SchemaName { get; set; }

		/// <summary>
		/// Название записи.
		/// </summary>
		[DataMember(Name = "recordTitle")]
		public string RecordTitle { get; set; }
	}

	#endregion

	#region Class: ObjectChangeLogSettingsResponse
	/// <summary>
	/// Ответ с информацией об объекте настроек журнала изменений. 
	/// </summary>
	[DataContract]
	public class ObjectChangeLogSettingsResponse : BaseResponse
	{
		/// <summary>
		/// Настройка журнала изменений.
		/// </summary>
		[DataMember(Name = "changeLogSettings")]
		public ObjectChangeLogSettings ChangeLogSettings { get; set; }
	}

	#endregion

	#region Class: ChangeLogObjectsResponse

	/// <summary>
	/// Ответ с информацией об объекте настроек журнала изменений. 
	/// </summary>
	[DataContract]
	public class ChangeLogObjectsResponse : BaseResponse
	{
		/// <summary>
		/// Настройки журнала изменений.
		/// </summary>
		[DataMember(Name = "objectsChangeLogSettings")]
		public ObjectChangeLogSettings[] ObjectsChangeLogSettings { get; set; }
	}

	#endregion

	#region Class: LoggedObjectsResponse

	/// <summary>
	/// Ответ с информацией об объекте настроек журнала изменений. 
	/// </summary>
	[DataContract]
	public class LoggedObjectsResponse : BaseResponse
	{
		/// <summary>
		/// Объекты настроек журнала изменений.
		/// </summary>
		[DataMember(Name = "loggedObjects")]
		public LookupValue[] LoggedObjects { get; set; }
	}

	#endregion

	#region Class: ClientUnitSchemaPath

	/// <summary>
	/// Путь до схемы клиентского модуля.
	/// </summary>
	[DataContract]
	public class ClientUnitSchemaPath
	{
		/// <summary>
		/// Имя схемы.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Путь до схем клиентских модулей.
		/// </summary>
		[DataMember(Name = "path")]
		public string Path { get; set; }
	}

	#endregion

	#region Class: GetPathsBySchemaNameResponse

	/// <summary>
	/// Результат запроса на получение путей до найденных схем.
	/// </summary>
	[DataContract]
	public class GetPathsBySchemaNameResponse : BaseResponse
	{
		/// <summary>
		///  Пути до схем клиентских модулей.
		/// </summary>
		[DataMember(Name = "paths")]
		public List<ClientUnitSchemaPath> Paths { get; set; }
	}

	#endregion

	#region Class: DataContractQuery

	/// <summary>
	/// This type has no DataContract attribute. If it is passed through DataContractSerializer, all
	/// public read/write properties are serialized under their CLR names rather than camelCase
	/// names.
	/// </summary>
	public class DataContractQuery
	{
		public string SchemaName { get; set; }
		public string SerializedFilters { get; set; }
		public int? TopRecords { get; set; }
		public int? SkipRecords { get; set; }
		public string SerializedSortingColumns { get; set; }
		/// <summary>
		/// The collection types are read-only, so a consumer receives the sorting columns as given
		/// and cannot add to them through this property.
		/// </summary>
		public IReadOnlyCollection<SortingColumn> SortingColumns { get; set; }
		public IReadOnlyCollection<Guid> ExcludedPrimaryColumnValues { get; set; }
	}

	#endregion

	#region Class: EntitySchemaResponse

	/// <summary>
	/// Результат запроса о схеме сущности.
	/// </summary>
	[DataContract]
	public class EntitySchemaResponse : BaseResponse
	{
		/// <summary>
		/// Схема сущности.
		/// </summary>
		[DataMember(Name = "entitySchema")]
		public EntitySchemaItem EntitySchema{ get; set; }
	}

	#endregion
}
