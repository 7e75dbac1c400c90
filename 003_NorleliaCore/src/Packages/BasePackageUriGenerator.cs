namespace Norlelia.Core.Packages {

	using System;

	/// <summary>
	/// Базовый класс генератора URI для путей к пакетам.
	/// </summary>
	internal abstract class BasePackageUriGenerator {

		#region Constants: Public

		/// <summary>
		/// Имя стандартного каталога ветвей.
		/// </summary>
		public const string BranchesName = "branches";

		/// <summary>
		/// Имя стандартного каталога тегов.
		/// </summary>
		public const string TagsName = "tags";

		#endregion
		
		#region Methods: Public

		/// <summary>
		/// Возвращает <see cref="Uri"/> на пакет.
		/// </summary>
		/// <param name="repositoryUri">Корневой каталог репозитория.</param>
		/// <param name="packageName">Имя пакета.</param>
		/// <param name="version">Версия пакета.</param>
		public abstract Uri GetPackageUri(Uri repositoryUri, string packageName, string version);

		/// <summary>
		/// Возвращает <see cref="Uri"/> на корневой каталог пакета.
		/// </summary>
		/// <param name="repositoryUri">Корневой каталог репозитория.</param>
		/// <param name="packageName">Имя пакета.</param>
		public abstract Uri GetPackageRootUri(Uri repositoryUri, string packageName);

		/// <summary>
		/// Возвращает <see cref="Uri"/> на каталог ветвей пакета.
		/// </summary>
		/// <param name="repositoryUri">Корневой каталог репозитория.</param>
		/// <param name="packageName">Имя пакета.</param>
		public abstract Uri GetPackageBranchesUri(Uri repositoryUri, string packageName);

		#endregion

	}

}
