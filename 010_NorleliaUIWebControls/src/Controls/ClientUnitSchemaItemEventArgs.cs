namespace Norlelia.UI.WebControls.Controls
{

	/// <summary>
	/// Класс аргументов элемента схемы клиентских модулей.
	/// </summary>
	public class ClientUnitSchemaItemEventArgs : BaseSchemaItemEventArgs
	{

	}
}
