using System;
using System.Runtime.Serialization;
using Norlelia.Core.Applications.Abstractions.Installation;

namespace Norlelia.Core.ServiceModelContract
{

#region Class: InstalledAppInfo

/// <summary>
/// Информация об установленном приложении.
/// </summary>
[DataContract]
public class InstalledAppInfo : IInstalledAppInfo
{

	#region Properties: Public

	/// <summary>
	/// Название приложения.
	/// </summary>
	[DataMember]
	public string Name { get; set; }

	/// <summary>
	/// Описание приложения.
	/// </summary>
	[DataMember]
	public string Description { get; set; }

	/// <summary>
	/// This holds the code after percent-decoding. The getter returns the decoded form, so
	/// serializing sends the decoded text.
	/// </summary>
	private string _code;

	/// <summary>
	/// Код приложения.
	/// </summary>
	[DataMember]
	public string Code {
		get {
			return _code;
		}
		// Every assignment decodes, including assignments from deserialization. For example,
		// "my%20app" is stored as "my app". Assigning an already decoded value decodes it again,
		// so a literal "%41" would become "A".
		set {
			// Uri.UnescapeDataString throws ArgumentNullException on null, so a null or missing
			// "Code" fails deserialization whenever the setter is called with null.
			_code = Uri.UnescapeDataString(value);
		}
	}

	/// <summary>
	/// Имя архива с пакетами, на основе которого произведена установка.
	/// </summary>
	[DataMember]
	public string ZipPackageName { get; set; }

	/// <summary>
	/// Правообладатель.
	/// </summary>
	[DataMember]
	public string Maintainer { get; set; }

	/// <summary>
	/// Почта для поддержки.
	/// </summary>
	[DataMember]
	public string SupportEmail { get; set; }

	/// <summary>
	/// Дата установки.
	/// </summary>
	public DateTime LastUpdate { get; set; }

	/// <summary>
	/// This is the raw millisecond count that was received. It is kept so the same number is sent
	/// back unchanged.
	/// </summary>
	private double _lastUpdateString;

	/// <summary>
	/// Свойство для сериализации даты.
	/// </summary>
	[DataMember]
	public double LastUpdateString {
		get {
			return _lastUpdateString;
		}
		// Only this setter fills LastUpdate. Assigning LastUpdate directly does not update the
		// value that is serialized.
		set {
			_lastUpdateString = value;
			// The value is counted in milliseconds from 1970-01-01 at midnight. For example,
			// 86400000 gives one day after that point and 0 gives the start itself. The result has
			// DateTimeKind.Unspecified.
			LastUpdate = new DateTime(1970, 1, 1).AddMilliseconds(value);
		}
	}

	/// <summary>
	/// Версия.
	/// </summary>
	[DataMember]
	public string Version { get; set; }

	/// <summary>
	/// Код приложения приложения на странице с информацией.
	/// </summary>
	[DataMember]
	public string MarketplaceAppId { get; set; }

	/// <summary>
	/// Ссылку на страницу приложения маркетплейса.
	/// </summary>
	[DataMember]
	public string MarketplaceLink { get; set; }

	/// <summary>
	/// The wire name of this member and the two below is the CLR property name, because no Name is
	/// set.
	/// </summary>
	[DataMember]
	public string FileLink { get; set; }

	[DataMember]
	public string HelpLink { get; set; }
		
	[DataMember]
	public string OrderLink { get; set; }

	/// <summary>
	/// Флаг является ли приложение лицензионным.
	/// </summary>
	[DataMember]
	public bool IsLicenseRequired { get; set; }

	/// <summary>
	/// Флаг является ли приложение скрытым.
	/// </summary>
	[DataMember(EmitDefaultValue = false)]
	public bool IsHidden { get; set; }

	#endregion

}
#endregion

#region Class: InstalledAppInfoFromFile

/// <summary>
/// Информация об устанавливаемом приложении.
/// </summary>
[DataContract]
public class InstalledAppInfoFromFile : InstalledAppInfo
{
	/// <summary>
	/// Флаг - игнорировать проверку зависимостей на уровне имен пакетов.
	/// </summary>
	[DataMember]
	public bool IgnoreAdvancedDependencyCheck { get; set; }

	/// <summary>
	/// Флаг проверки ошибок в скрипте.
	/// </summary>
	[DataMember]
	public bool CheckCompilationErrors { get; set; }
}
#endregion

#region Class: ExecuteLibraryInfo

/// <summary>
/// Информация об устанавливаемом приложении.
/// </summary>
[DataContract]
public class ExecuteLibraryInfo
{
	/// <summary>
	/// Сборка.
	/// </summary>
	[DataMember]
	public string Body { get; set; }

	/// <summary>
	/// Тип библиотеки.
	/// </summary>
	[DataMember]
	public string LibraryType { get; set; }

	/// <summary>
	/// Выгрузить AppDomain.
	/// </summary>
	[DataMember]
	public bool NeedUnloadAppDomain { get; set; }
}
#endregion

}
