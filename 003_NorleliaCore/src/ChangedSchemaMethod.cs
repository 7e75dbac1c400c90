namespace Norlelia.Core
{
	using System;

	/// <summary>
	/// Схема метода, был модифиицирован или добавлен в пакет.
	/// </summary>
	[Serializable]
	public class ChangedSchemaMethod
	{
		public ChangedSchemaMethod() {}

		/// <summary>
		/// Name identifies the method; isNew separates an added method from a changed one.
		/// </summary>
		public ChangedSchemaMethod(string name, bool isNew) {
			Name = name;
			IsNew = isNew;
		}

		/// <summary>
		/// Название схемы метода.
		/// </summary>
		public string Name {
			get;
			set;
		}

		/// <summary>
		/// Добавлен.
		/// </summary>
		public bool IsNew {
			get;
			set;
		}
	}
}
