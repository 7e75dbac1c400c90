namespace Norlelia.Core.Packages
{
	using SharpSvn;

	/// <summary>
	/// Определяет сущность состояния элемент репозитория.
	/// </summary>
	public class SvnItemStatus : ISvnItemStatus
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="SvnItemStatus"/>.
		/// </summary>
		/// <param name="status">Данные для инициализации экземпляра.</param>
		public SvnItemStatus(SvnStatusEventArgs status) {
			// Values are copied once at construction, so later changes to the SharpSvn event args
			// are not seen here.
			Path = status.Path;
			FullPath = status.FullPath;
			LocalContentStatus = status.LocalContentStatus;
			NodeKind = status.NodeKind;
			Conflicted = status.Conflicted;
		}

		/// <summary>
		/// Определяет тип элемента репозитория.
		/// </summary>
		public SvnNodeKind NodeKind { get; private set; }

		/// <summary>
		/// Состояние содержимого элемента репозитория.
		/// </summary>
		public SvnStatus LocalContentStatus { get; private set; }

		/// <summary>
		/// Относительный путь к элементу репозитория.
		/// </summary>
		public string Path { get; private set; }

		/// <summary>
		/// Полный путь к элементу репозитория.
		/// </summary>
		public string FullPath { get; private set; }

		/// <summary>
		/// Возвращает или задает значение, определяющее, есть ли конфликт фиксации.
		/// </summary>
		public bool Conflicted { get; private set; }

	}
}
