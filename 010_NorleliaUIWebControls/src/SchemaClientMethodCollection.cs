namespace Norlelia.UI.WebControls {
	using Norlelia.Core;
	using Norlelia.Core.Factories;

	/// <summary>
	/// Предоставляет методы для работы со списком клиентских методов.
	/// </summary>
	public class SchemaClientMethodCollection : FactoryMetaItemCollection<SchemaClientMethod> {
		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		public SchemaClientMethodCollection() {
		}
	}
}
