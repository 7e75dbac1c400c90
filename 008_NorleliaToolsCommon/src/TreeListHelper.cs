/*
 * Lets a user pick entity schemas and their columns in a DevExpress TreeList, and turns the
 * checked selection into an ADO.NET DataSet with relations; it can also rebuild the checked tree
 * from such a DataSet. Tree nodes carry schema or column items from EntitySchemaDataItemManager in
 * their Tag, and children are loaded lazily by AddSubNodes when a node is first expanded.
 * GenerateDataSet runs a TreeListOperation over every node: checked tables, columns and lookup
 * links become DataTables, DataColumns and DataRelations. ResoreTree reverses this by reading the
 * "UId" extended properties and the relation names written during generation.
 */
namespace Norlelia.Tools.Common
{
	using System;
	using System.Data;
	using System.Windows.Forms;
	using DevExpress.Utils;
	using DevExpress.XtraEditors;
	using DevExpress.XtraTreeList;
	using DevExpress.XtraTreeList.Nodes;
	using DevExpress.XtraTreeList.Nodes.Operations;
	using DevExpress.XtraTreeList.StyleFormatConditions;
	using Norlelia.Common;
	using Norlelia.Core.ServiceModelContract;
	

	/// <summary>
	/// Shared tree-building logic for schema and column nodes; derived classes decide how the
	/// checked tree maps to and from a DataSet.
	/// </summary>
	public abstract class TreeListHelper
	{
		#region Constants: Protected

		/// <summary>
		/// Key of the extended property holding a schema's UId on each generated DataTable;
		/// ForceGetDataTable writes the same "UId" key and RestoreTableNodes reads it back.
		/// </summary>
		protected const string UIdExtendedPropertyName = "UId";
		protected const string GeneratorTypeExtendedPropertyName = "GeneratorType";

		#endregion

		#region Fields: Private

		private readonly EntitySchemaDataItemManager _entitySchemaDataItemManager;
		private readonly TreeList _treeList;
		private readonly ImageCollection _imageCollection;

		#endregion

		#region Constructors: Protected

		protected TreeListHelper(TreeList treeList, ImageCollection imageCollection, EntitySchemaDataItemManager entitySchemaDataItemManager)
		{
			_treeList = treeList;
			_imageCollection = imageCollection;
			_entitySchemaDataItemManager = entitySchemaDataItemManager;
		}

		#endregion

		#region Properties: Public

		public EntitySchemaDataItemManager EntitySchemaDataItemManager
		{
			get { return _entitySchemaDataItemManager; }
		}

		public TreeList TreeList
		{
			get { return _treeList; }
		}

		public ImageCollection ImageCollection
		{
			get { return _imageCollection; }
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Finds the image by its key in the collection and returns its position, which TreeList
		/// nodes use as ImageIndex.
		/// </summary>
		private int GetImageIndex(string imageName)
		{
			var image = ImageCollection.Images[imageName];
			return ImageCollection.Images.IndexOf(image);
		}

		#endregion

		#region Methods: Protected

		protected void AddColumnsNodes(TreeListNode parentTableNode, EntitySchemaItem parentTable)
		{
			// Looks the schema up again by UId and builds the nodes from the manager's item; if it
			// is missing, an error box is shown and no column nodes are added.
			var entitySchema = EntitySchemaDataItemManager.FindEntitySchemaDataItem(parentTable.UId);
			if (entitySchema == null) {
				MessageBox.Show(
					string.Format(new LocalizableString("Norlelia.Tools.Common", "ReportDataSetEditForm.ItemNotFoundException"),
						parentTable.Caption), new LocalizableString("Norlelia.Tools.Common", "ErrorMessage.Caption"));
				return;
			}
			parentTable = entitySchema;
			TreeListNode columnNode;
			foreach (EntitySchemaColumnItem column in parentTable.Columns) {
				columnNode = TreeList.AppendNode(column, parentTableNode);
				SetColumnsValue(columnNode, column);
				if (column.IsLookupType) {
					// Only lookup columns get an expand button; their children are loaded later by
					// AddSubNodes.
					columnNode.HasChildren = true;
				}
			}
		}

		protected void AddReferenceEntitiesNodes(TreeListNode node)
		{
			var column = (EntitySchemaColumnItem)node.Tag;
			EntitySchemaItem referenceTable;
			TreeListNode referenceTableNode;
			// Appends a schema node under the column for each referenced schema UId, each marked
			// expandable so its columns load on demand.
			foreach (Guid referenceSchemaUId in column.ReferenceSchemaList) {
				referenceTable = EntitySchemaDataItemManager.FindEntitySchemaDataItem(referenceSchemaUId);
				if (referenceTable == null) {
					MessageBox.Show(
						string.Format(new LocalizableString("Norlelia.Tools.Common", "ReportDataSetEditForm.ItemNotFoundException"),
							column.Caption), new LocalizableString("Norlelia.Tools.Common", "ErrorMessage.Caption"));
					// Stops at the first schema that cannot be found, so nodes already appended
					// for earlier UIds stay in the tree.
					return;
				}
				referenceTableNode = TreeList.AppendNode(referenceTable, node);
				SetColumnsValue(referenceTableNode, referenceTable);
				referenceTableNode.HasChildren = true;
			}
		}

		/// <summary>
		/// Установка значений для ячейки в дереве.
		/// </summary>
		/// <param name="node">Узел таблицы.</param>
		protected void SetColumnsValue(TreeListNode node, EntitySchemaItem item)
		{
			// Casting to DataItem sends schema nodes to the general overload, which gives them the
			// schema-manager icon instead of a column-type icon.
			SetColumnsValue(node, item as DataItem);
		}

		/// <summary>
		/// Установка значений для ячейки в дереве.
		/// </summary>
		/// <param name="node">Узел таблицы.</param>
		protected void SetColumnsValue(TreeListNode node, DataItem item)
		{
			// Needs TreeList columns named "Caption", "Name" and "UIdTreeListColumn"; the Tag set
			// below is what every other method reads to tell schema nodes from column nodes.
			node.SetValue(TreeList.Columns["Caption"].AbsoluteIndex, item.Caption.ToString());
			node.SetValue(TreeList.Columns["Name"].AbsoluteIndex, item.Name);
			node.SetValue(TreeList.Columns["UIdTreeListColumn"].AbsoluteIndex, item.UId);
			node.ImageIndex = GetImageIndex("solutionexplorermodule-entityschemamanager.png");
			node.SelectImageIndex = node.ImageIndex;
			node.Tag = item;
		}

		protected void SetColumnsValue(TreeListNode node, EntitySchemaColumnItem column)
		{
			node.SetValue(TreeList.Columns["Caption"].AbsoluteIndex, column.Caption.ToString());
			node.SetValue(TreeList.Columns["Name"].AbsoluteIndex, column.Name);
			node.SetValue(TreeList.Columns["UIdTreeListColumn"].AbsoluteIndex, column.UId);
			node.Tag = column;
			// The contract's DataValueType names these LookupDataValueType, GuidDataValueType, NumericDataValueType.
			if (column.DataValueType == DataValueType.LookupDataValueType) {
				// Lookup is tested first, then Guid, then numeric; any other value type, such as
				// text or date, falls through to the text-column icon.
				node.ImageIndex = GetImageIndex("entityschemadesigner-lookupcolumn.png");
			} else {
				if (column.DataValueType == DataValueType.GuidDataValueType) {
					node.ImageIndex = GetImageIndex("entityschemadesigner-guidcolumn.png");
				} else {
					if (column.DataValueType == DataValueType.NumericDataValueType) {
						node.ImageIndex = GetImageIndex("entityschemadesigner-integercolumn.png");
					} else {
						node.ImageIndex = GetImageIndex("entityschemadesigner-textcolumn.png");
					}
				}
			}
			node.SelectImageIndex = node.ImageIndex;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Метод загрузки детей выбранной ноды.
		/// </summary>
		/// <param name="node">Родительский узел.</param>
		public void AddSubNodes(TreeListNode node)
		{
			// A node that already has children was loaded before, so this check stops columns
			// being appended twice on repeated expansion.
			if (node.Nodes.Count > 0) {
				return;
			}
			var entitySchemaTreeLIstItem = node.Tag as EntitySchemaItem;
			if (entitySchemaTreeLIstItem != null) {
				AddColumnsNodes(node, ((EntitySchemaItem)node.Tag));
				return;
			}
			// A column node only gets children when it is a lookup: the columns of the schema it
			// references are added directly under it, with no schema node in between.
			var columnTreeLIstItem = node.Tag as EntitySchemaColumnItem;
			if (columnTreeLIstItem != null) {
				var column = (EntitySchemaColumnItem)node.Tag;
				if (column.IsLookupType) {
					var referenceTable = EntitySchemaDataItemManager.FindEntitySchemaDataItem(column.ReferenceSchemaUId);
					if (referenceTable == null) {
						MessageBox.Show(
							string.Format(new LocalizableString("Norlelia.Tools.Common", "ReportDataSetEditForm.ItemNotFoundException"),
								column.Caption), new LocalizableString("Norlelia.Tools.Common", "ErrorMessage.Caption"));
						return;
					}
					AddColumnsNodes(node, referenceTable);
				}
			}
		}

		/// <summary>
		/// Добавляет узел TreeList-а с выбраным EntitySchema.
		/// </summary>
		public void AddTreeListRootNode(DataItem item)
		{
			int uidTreeListColumnIndex = TreeList.Columns["UIdTreeListColumn"].AbsoluteIndex;
			// Every root node's Tag is cast to EntitySchemaItem, so roots must all be schema
			// nodes; a schema whose UId is already a root is not added again.
			foreach (TreeListNode nodeTableNode in TreeList.Nodes) {
				var tableTLNode = (EntitySchemaItem)nodeTableNode.Tag;
				if (tableTLNode.UId.Equals(item.UId)) {
					return;
				}
			}
			EntitySchemaItem entitySchema = EntitySchemaDataItemManager.FindEntitySchemaDataItem(item.UId);
			if (entitySchema == null) {
				MessageBox.Show(
					string.Format(new LocalizableString("Norlelia.Tools.Common", "ReportDataSetEditForm.ItemNotFoundException"),
						item.Caption), new LocalizableString("Norlelia.Tools.Common", "ErrorMessage.Caption"));
				return;
			}
			var rootNodeNode = TreeList.AppendNode(entitySchema, null);
			SetColumnsValue(rootNodeNode, entitySchema);
			// Marked expandable without loading its columns; they appear when AddSubNodes runs for
			// this node.
			rootNodeNode.HasChildren = true;
		}

		public void CheckNode(TreeListNode node, CheckState state)
		{
			// Visits every node in the tree and applies the state only to those that have the
			// given node as an ancestor.
			TreeListOperationDelegate worker =
				delegate(TreeListNode subNode) {
				if (subNode.HasAsParent(node)) {
					subNode.CheckState = state;
				}
				};
			TreeList.NodesIterator.DoOperation(worker);
		}


		/// <summary>
		/// Загружает в дерево структуру раннее выгруженную в DataSet.
		/// </summary>
		public abstract void ResoreTree(DataSet dataSet);

		/// <summary>
		/// Генерирует DataSet по выбраной структуре таблиц.
		/// </summary>
		public abstract DataSet GenerateDataSet();

		#endregion
	}

	/// <summary>
	/// Помощник для работы с TreeList.
	/// Использует связи между родительскими и дочерними EntitySchema для генерирования DataSet.
	/// </summary>
	public class RelationBasedTreeListHelper : TreeListHelper
	{
		public RelationBasedTreeListHelper(TreeList treeList, ImageCollection imageCollection, EntitySchemaDataItemManager entitySchemaDataItemManager)
			: base(treeList, imageCollection, entitySchemaDataItemManager)
		{}

		/// <summary>
		/// Операция TreeList-а, формирующая DataSet по отмеченным узлам.
		/// </summary>
		public class GenerateDataSetWithRelationsOperation : TreeListOperation
		{
			#region Fields: Private

			private readonly EntitySchemaDataItemManager _entitySchemaDataItemManager;
			/// <summary>
			/// Created lazily by the DataSet property, so the same instance collects tables across
			/// all Execute calls of one iteration.
			/// </summary>
			private DataSet _dataSet;

			#endregion

			#region Constructors: Public

			public GenerateDataSetWithRelationsOperation(EntitySchemaDataItemManager entitySchemaDataItemManager)
			{
				_entitySchemaDataItemManager = entitySchemaDataItemManager;
			}

			#endregion

			#region Properties: Public

			public EntitySchemaDataItemManager EntitySchemaDataItemManager
			{
				get { return _entitySchemaDataItemManager; }
			}

			public DataSet DataSet
			{
				get
				{
					if (_dataSet == null) {
						_dataSet = new DataSet();
						// Extended property marking which generator built this DataSet.
						_dataSet.ExtendedProperties.Add("DataSetCreator", DataSetCreator.RelationBasedgenerator.ToString());
					}
					return _dataSet;
				}
			}

			#endregion

			#region Methods: Private

			/// <summary>
			/// Проверяет, есть ли у узла отмеченные дочерние узлы.
			/// </summary>
			/// <param name="node">Текущий узел.</param>
			/// <returns>Отмечен ли хотя бы один дочерний узел.</returns>
			private static bool HasCheckedChild(TreeListNode node)
			{
				// Looks only at direct children; a checked grandchild under an unchecked child
				// does not count.
				TreeListNode childNode;
				foreach (var item in node.Nodes) {
					childNode = (TreeListNode)item;
					if (childNode.CheckState == CheckState.Checked) {
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Получает Datatable для EntitySchema по его Name. Если таблицы нету, то она создаётся.
			/// </summary>
			/// <returns>DataTable.</returns>
			private DataTable ForceGetDataTable(EntitySchemaItem entitySchema)
			{
				// Tables are matched by schema Name, so two schemas with the same Name share one
				// DataTable.
				var table = DataSet.Tables[entitySchema.Name];
				if (table == null) {
					table = DataSet.Tables.Add();
					table.ExtendedProperties.Add("UId", entitySchema.UId);
					// The name must be set before the primary column is added: ForceGetDataColumn
					// calls back into ForceGetDataTable, which then finds this table by name
					// instead of creating it again without end.
					table.TableName = entitySchema.Name;
					// Every new table gets its schema's primary column at once, so relations to it
					// always have a parent column to point at.
					ForceGetDataColumn(entitySchema.PrimaryColumn);
				}
				return table;
			}

			/// <summary>
			/// Получает Datacolumn для EntitySchemaColumn и родительской EntitySchema по их Name.
			/// Если таблица или колонка отсутствует, то они создаются.
			/// </summary>
			/// <param name="entitySchemaColumn">Колонка EntitySchema.</param>
			/// <returns>DataColumn.</returns>
			private DataColumn ForceGetDataColumn(EntitySchemaColumnItem entitySchemaColumn)
			{
				// The owning table comes from the column's ParentItemUId, not from the tree, so a
				// column always lands in its own schema's table.
				var entitySchema = EntitySchemaDataItemManager.FindEntitySchemaDataItem(entitySchemaColumn.ParentItemUId);
				if (entitySchema == null) {
					MessageBox.Show(
						string.Format(new LocalizableString("Norlelia.Tools.Common", "ReportDataSetEditForm.ItemNotFoundException"),
							entitySchemaColumn.Caption), new LocalizableString("Norlelia.Tools.Common", "ErrorMessage.Caption"));
					return null;
				}
				var table = ForceGetDataTable(entitySchema);
				// Columns are keyed by ColumnValueName; a column already present is returned
				// unchanged.
				var column = table.Columns[entitySchemaColumn.ColumnValueName];
				if (column == null) {
					column = table.Columns.Add();
					column.ExtendedProperties.Add("UId", entitySchemaColumn.UId);
					column.ColumnName = entitySchemaColumn.ColumnValueName;
					column.DataType = Type.GetType(entitySchemaColumn.ValueType);
					SetDataColumnCaption(entitySchemaColumn, column);
				}
				return column;
			}

			/// <summary>
			/// Добавляет связь, а также таблицу и колонки, которых нет.
			/// </summary>
			private void AddTableRelation(EntitySchemaColumnItem entitySchemaColumn, EntitySchemaItem referenceEntitySchema)
			{
				// Relations are identified only by the "Schema.Column" name, so checking the same
				// lookup column again in another branch adds nothing new.
				string relationName = GetRelationName(entitySchemaColumn, EntitySchemaDataItemManager);
				bool relationExists = false;
				foreach (DataRelation relation in DataSet.Relations) {
					if (relation.RelationName == relationName) {
						relationExists = true;
						break;
					}
				}
				if (!relationExists) {
					// Both columns are fetched or created first, which also creates either table
					// if the user did not check it as a root.
					DataColumn parentColumn = ForceGetDataColumn(referenceEntitySchema.PrimaryColumn);
					DataColumn childColumn = ForceGetDataColumn(entitySchemaColumn);
					// The referenced primary column is the parent side and the lookup column is the
					// child side. SetColumnNodesChecked picks the referenced table accordingly.
					DataSet.Relations.Add(relationName, parentColumn, childColumn);
				}
			}

			private void SetDataColumnCaption(EntitySchemaColumnItem entitySchemaColumn, DataColumn dc)
			{
				// If reading or assigning the caption throws, the column gets its Name followed by
				// a localized suffix instead.
				try {
					dc.Caption = entitySchemaColumn.Caption;
				} catch {
					dc.Caption = entitySchemaColumn.Name + new LocalizableString("Norlelia.Tools.Common", "SelectDataSource.ColumnCaptionNotFound");
				}
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// Добавляет в DataSet для отмеченных нод.
			/// </summary>
			public override void Execute(TreeListNode node)
			{
				// Unchecked nodes add nothing, and their descendants are skipped because each node
				// is checked on its own.
				if (node.CheckState != CheckState.Checked) {
					return;
				}
				// A checked root creates only its table and primary column; the other columns come
				// from their own checked nodes.
				if (node.ParentNode == null) {
					var tableEntitySchema = (EntitySchemaItem)node.Tag;
					ForceGetDataTable(tableEntitySchema);
				} else {
					// A schema node under a column node came from AddReferenceEntitiesNodes; it
					// links the referenced schema to the lookup column above it.
					var entitySchemaTreeLIstItem = node.Tag as EntitySchemaItem;
					if (entitySchemaTreeLIstItem != null) {
						var parentColumn = (EntitySchemaColumnItem)node.ParentNode.Tag;
						var table = (EntitySchemaItem)node.Tag;
						AddTableRelation(parentColumn, table);
					} else {
						var columnTreeLIstItem = node.Tag as EntitySchemaColumnItem;
						if (columnTreeLIstItem != null) {
							var column = (EntitySchemaColumnItem)node.Tag;
							ForceGetDataColumn(column);
							// A lookup column links to its referenced table only when at least one
							// child under it is checked; with no checked child it stays a plain
							// column.
							if (column.IsLookupType && HasCheckedChild(node)) {
								var referenceEntitySchema = EntitySchemaDataItemManager.FindEntitySchemaDataItem(column.ReferenceSchemaUId);
								if (referenceEntitySchema == null) {
									MessageBox.Show(
										string.Format(
											new LocalizableString("Norlelia.Tools.Common", "ReportDataSetEditForm.ItemNotFoundException"),
											column.Caption), new LocalizableString("Norlelia.Tools.Common", "ErrorMessage.Caption"));
									return;
								}
								AddTableRelation(column, referenceEntitySchema);
							}
						}
					}
				}
			}

			#endregion
		}

		private static string GetRelationName(EntitySchemaColumnItem entitySchemaColumn, EntitySchemaDataItemManager manager)
		{
			// For example, column "Customer" in schema "Order" gives "Order.Customer";
			// SetColumnNodesChecked rebuilds the same name to find saved relations.
			return string.Format("{0}.{1}", manager.FindEntitySchemaDataItem(entitySchemaColumn.ParentItemUId).Name, entitySchemaColumn.Name);
		}

		private static bool HasAncestorColumn(TreeListNode node, EntitySchemaColumnItem column)
		{
			// Walks up to the root and returns true if the same column UId appears higher in the
			// branch; this stops restoring from looping on self-references or cyclic lookups.
			for (var parent = node.ParentNode; parent != null; parent = parent.ParentNode) {
				var item = parent.Tag as EntitySchemaColumnItem;
				if (item != null && item.UId.Equals(column.UId)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Добавляет в дерево узлы с таблицей и отмечает выбранные колонки.
		/// </summary>
		/// <param name="table">Добавляемая таблица.</param>
		/// <param name="parentNode">Родительский узел.</param>
		private void RestoreTableNodes(DataTable table, TreeListNode parentNode)
		{
			// Reads the UId written by ForceGetDataTable; a table without it throws here, and one
			// whose schema is not found is skipped after an error box.
			var uid = new Guid(table.ExtendedProperties[UIdExtendedPropertyName].ToString());
			var entitySchema = EntitySchemaDataItemManager.FindEntitySchemaDataItem(uid);
			if (entitySchema == null) {
				MessageBox.Show(
					string.Format(new LocalizableString("Norlelia.Tools.Common", "ReportDataSetEditForm.ItemNotFoundException"),
						table.TableName), new LocalizableString("Norlelia.Tools.Common", "ErrorMessage.Caption"));
				return;
			}
			var tableNode = TreeList.AppendNode(entitySchema, parentNode);
			SetColumnsValue(tableNode, entitySchema);
			tableNode.HasChildren = true;
			tableNode.CheckState = CheckState.Checked;
			tableNode.Expanded = true;
			// Columns are loaded at once so SetColumnNodesChecked has child nodes to mark.
			AddSubNodes(tableNode);
			SetColumnNodesChecked(tableNode, table);
		}

		private void SetColumnNodesChecked(TreeListNode tableNode, DataTable table)
		{
			TreeListNode columnNode;
			EntitySchemaColumnItem column;
			string relationName;
			DataRelation relation;
			foreach (TreeListNode node in tableNode.Nodes) {
				columnNode = node;
				column = (EntitySchemaColumnItem)columnNode.Tag;
				// A column node is checked when the DataTable holds a column with its
				// ColumnValueName; every child here must be a column node because of the cast
				// above.
				if (table.Columns.Contains(column.ColumnValueName)) {
					columnNode.CheckState = CheckState.Checked;
					if (column.IsLookupType) {
						relationName = GetRelationName(column, EntitySchemaDataItemManager);
						// Only lookups whose relation was saved are expanded, and the
						// HasAncestorColumn test keeps the recursion finite.
						if (table.DataSet.Relations.Contains(relationName) && !HasAncestorColumn(columnNode, column)) {
							relation = table.DataSet.Relations[relationName];
							// Loads the referenced schema's columns under the lookup node, then
							// marks them from the table on the relation's other side.
							AddSubNodes(columnNode);
							if (column.IsLookupType) {
								// The referenced schema's table is the side of the relation other
								// than this table. The recursion goes down one level for each saved
								// relation.
								SetColumnNodesChecked(columnNode, relation.ChildTable == table ? relation.ParentTable : relation.ChildTable);
							}
							columnNode.Expanded = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Загружает в дерево структуру раннее выгруженную в DataSet.
		/// </summary>
		public override void ResoreTree(DataSet dataSet)
		{
			// Each table in the DataSet becomes its own root node, including tables that are also
			// restored below a lookup column.
			foreach (DataTable table in dataSet.Tables) {
				RestoreTableNodes(table, null);
			}
		}

		/// <summary>
		/// Генерирует DataSet по выбраной структуре таблиц.
		/// </summary>
		public override DataSet GenerateDataSet()
		{
			///По основной таблице структура данных подтягивается автоматически путём перебора связей.
			var generatorHelperTreeListElement = new GenerateDataSetWithRelationsOperation(EntitySchemaDataItemManager);
			// The operation's Execute runs once per node; the DataSet it fills builds up across
			// those calls.
			TreeList.NodesIterator.DoOperation(generatorHelperTreeListElement);
			DataSet set = generatorHelperTreeListElement.DataSet;
			// The DataSet is named after the current user's workspace from the service connection.
			set.DataSetName = EntitySchemaDataItemManager.ServiceModelConnection.User.WorkspaceName;
			return set;
		}
	}
}
