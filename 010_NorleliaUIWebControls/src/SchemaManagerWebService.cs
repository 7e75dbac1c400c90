namespace Norlelia.UI.WebControls {
	#region Class: SchemaManagerWebService

	/// <summary>
	/// Web-сервис доступа к схемам.
	/// </summary>
	public abstract class SchemaManagerWebService : SessionWebService {
	}
	#endregion
}
