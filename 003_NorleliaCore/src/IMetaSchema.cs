/*
 * Base metadata contracts. IMetaItem carries an item's identity and name, the schema and package
 * it was created in, the schema it was last modified in and its parent schema. IMetaSchema is
 * itself an item and adds its manager, its schema manager provider and two initializers.
 */
namespace Norlelia.Core
{
	using System;

	#region Interface: IMetaItem

	public interface IMetaItem
	{

		#region Properties: Public

		Guid UId { get; set; }

		string Name { get; set; }

		Guid CreatedInSchemaUId { get; set; }

		Guid ModifiedInSchemaUId { get; set; }

		IMetaSchema ParentMetaSchema { get; set; }

		Guid CreatedInPackageId { get; set; }

		/// <summary>
		/// Read-only, unlike the identity and origin members above it, which all have setters.
		/// </summary>
		bool IsSerializedFromMetaData { get; }

		string NamePrefix { get; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Метод обработки переименования элемента из метаданных.
		/// </summary>
		/// <param name="oldName">Старое имя элемента метаданных.</param>
		void HandleNameChanging(string oldName);

		#endregion
	}

	#endregion

	#region Interface: IMetaSchema

	/// <summary>
	/// A schema is also an item, so it carries its own parent schema link as well.
	/// </summary>
	public interface IMetaSchema : IMetaItem {

		IManager Manager { get; }

		SchemaManagerProvider SchemaManagerProvider { get; }

		#region Methods: Public
		void InitializeCreatedInSchemaUId();

		void InitializeModifiedInSchemaUId();

		#endregion

	}

	#endregion
}
