namespace Norlelia.Core.DB
{
	using System;

	/// <summary>
	/// Информация по источнику прав на запись объекта.
	/// </summary>
	public class EntitySchemaRecordRightSource {
		/// <summary>
		/// Источник прав: автор записи.
		/// </summary>
		public Guid Author { get; set; }

		/// <summary>
		/// Источник прав по умолчанию.
		/// </summary>
		public Guid Def { get; set; }

		/// <summary>
		/// Источник прав: ручная раздача доступа.
		/// </summary>
		public Guid Manual { get; set; }

		/// <summary>
		/// Источник прав: владелец записи.
		/// </summary>
		public Guid Owner { get; set; }
	}
}
