namespace Norlelia.Tools.Common
{
	using System.Windows.Forms;
	using Norlelia.Core.ServiceModelClient;

	/// <summary>
	/// Специализированный интерфейс для <see cref="Norlelia.Tools.Common.ServiceModelConnection" />
	/// </summary>
	public interface IServiceModelConnection : IClientConnection
	{
		/// <summary>
		/// Информация о текущем пользователе.
		/// </summary>
		UserSettings User { get; }

		/// <summary>
		/// Аутентифицировать пользователя и установить соединение с указанным
		/// сервером приложения.
		/// </summary>
		/// <param name="userName">Имя пользователя.</param>
		/// <param name="userPassword">Пароль пользователя.</param>
		/// <param name="server">Сервер приложения.</param>
		/// <param name="workspaceName">Название рабочей области.</param>
		/// <returns>Признак успешного выполнения операции. Истина при успешной
		/// аунтификации пользователя, ложь - при неверных параметрах входа.</returns>
		bool Login(string userName, string userPassword, Server server, string workspaceName);

		/// <summary>
		/// Отображает форму логина. При успешном входе, пользователь, рабочая область
		/// и соединение с сервером будут установлены в созданном <see cref="Norlelia.Tools.Common.ServiceModelConnection" />.
		/// </summary>
		/// <returns>Признак успешного выполнения операции, в случае отмены
		/// пользователем <see cref="DialogResult.Cancel" /> в случае удачного входа
		/// <see cref="DialogResult.OK" />.
		/// </returns>
		DialogResult ShowLoginForm();
	}
}
