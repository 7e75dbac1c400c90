namespace Norlelia.UI.WebControls
{
	using System.Web.Services;

	/// <summary>
	/// Базовый класс для сервисов приложений.
	/// </summary>
	public abstract class BaseWebService : WebService
	{
	}
}
