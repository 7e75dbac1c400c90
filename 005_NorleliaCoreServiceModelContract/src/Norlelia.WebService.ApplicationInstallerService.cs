using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract
{

#region Class: AppInstallerResponse

/// <summary>
/// Ответ сервиса установки приложений.
/// </summary>
[DataContract]
public class AppInstallerResponse : BaseResponse
{

	/// <summary>
	/// Признак перезапуска приложения.
	/// </summary>
	[DataMember(Name = "needRestartApp")]
	public bool NeedRestartApp { get; set; }

}
#endregion

}
