/*
 * Builds a DataSet schema from a DevExpress tree of entity schemas and their columns, and rebuilds
 * the tree from such a DataSet. GenerateDataSet walks the tree's nodes with the nested operation.
 * Each checked root node becomes a DataTable tagged with its schema UId. Each checked column node
 * becomes a column of its root's table, named by its dot-joined name path below the root and
 * carrying the full UId path in the "ColumnPath" property. ResoreTree reads that same property
 * back to find and re-check linked columns, so both directions depend on its format.
 */
namespace Norlelia.Tools.Common
{
	using System;
	using System.Data;
	using System.Windows.Forms;
	using DevExpress.Utils;
	using DevExpress.XtraTreeList;
	using DevExpress.XtraTreeList.Nodes;
	using DevExpress.XtraTreeList.Nodes.Operations;
	using Norlelia.Common;
	using Norlelia.Core.ServiceModelContract;

	/// <summary>
	/// Хелпер для работы с <see cref="DevExpress.XtraTreeList.TreeList" />
	/// </summary>
	public class MetaPathBasedTreeListHelper : TreeListHelper
	{
		#region Constant: ColumnPathExtendedPropertyName

		/// <summary>
		/// Имя свойства таблицы, хранящего путь к таблице.
		/// </summary>
		protected const string ColumnPathExtendedPropertyName = "ColumnPath";

		#endregion

		#region Constructors: Public

		public MetaPathBasedTreeListHelper(TreeList treeList, ImageCollection imageCollection,
			EntitySchemaDataItemManager entitySchemaDataItemManager)
			: base(treeList, imageCollection, entitySchemaDataItemManager) {
		}

		#endregion

		#region Methods: Private

		private void RestoreRootTable(DataTable table, TreeListNode parentNode) {
			// A table without the schema id property is skipped silently. A table whose id the
			// manager no longer knows shows an error box and is skipped, so restoring goes on with
			// the next table.
			if (!table.ExtendedProperties.ContainsKey(UIdExtendedPropertyName)) {
				return;
			}
			var tableId = new Guid(table.ExtendedProperties[UIdExtendedPropertyName].ToString());
			var tableSchema = EntitySchemaDataItemManager.FindEntitySchemaDataItem(tableId);
			if (tableSchema == null) {
				MessageBox.Show(string.Format(
					new LocalizableString("Norlelia.Tools.Common", "ReportDataSetEditForm.ItemNotFoundException"),
					table.TableName), new LocalizableString("Norlelia.Tools.Common", "ErrorMessage.Caption"));
				return;
			}
			// SetColumnNodesChecked searches tableNode.Nodes, so it runs only after AddSubNodes
			// and expanding the node.
			TreeListNode tableNode = TreeList.AppendNode(tableSchema, parentNode);
			SetColumnsValue(tableNode, tableSchema);
			tableNode.HasChildren = true;
			tableNode.CheckState = CheckState.Checked;
			AddSubNodes(tableNode);
			tableNode.Expanded = true;
			SetColumnNodesChecked(tableNode, table);
		}

		/// <summary>
		/// Checks nodes in two passes: direct columns are matched by name, then linked columns are
		/// reached by walking their stored UId path.
		/// </summary>
		private void SetColumnNodesChecked(TreeListNode tableNode, DataTable table) {
			foreach (TreeListNode node in tableNode.Nodes) {
				// Only direct children that are column items are matched here; a link child of
				// another type is skipped.
				var schemaColumn = node.Tag as EntitySchemaColumnItem;
				if (schemaColumn != null && table.Columns.Contains(schemaColumn.Name)) {
					node.CheckState = CheckState.Checked;
				}
			}
			foreach (DataColumn dataColumn in table.Columns) {
				// если имя колонки содержит только один элемент, то это колонка из этой таблицы.
				// пропускаю ее,потому что она уже отмечена.
				string[] path = dataColumn.ColumnName.Split(new[] { '.' });
				if (path == null || path.Length == 1) {
					continue;
				}
				// For a multi-part name, the stored UId path is used instead. Its first element is
				// the root table's UId, so the walk starts at index 1; for "{A}.{B}.{C}" it finds
				// child B under the table node and then child C under B.
				TreeListNode currentNode = tableNode;
				path = dataColumn.ExtendedProperties[ColumnPathExtendedPropertyName].ToString().Split(new[] { '.' });
				for (int j = 1; j < path.Length; j++) {
					Guid nextNodeId = new Guid(path[j]);
					// When no child carries the UId, the walk stays on the current node for the
					// next element.
					foreach (TreeListNode node in currentNode.Nodes) {
						if (((DataItem)node.Tag).UId.Equals(nextNodeId)) {
							// Each matched link node is filled and expanded before the next
							// element is searched among its children.
							AddSubNodes(node);
							node.Expanded = true;
							currentNode = node;
							break;
						}
					}
				}
				currentNode.CheckState = CheckState.Checked;
			}
		}

		/// <summary>
		/// Depth-first search by DataItem name: it tests the node itself, then each subtree in
		/// order, and returns the first match or null.
		/// </summary>
		private TreeListNode FindNode(TreeListNode rootNode, string name) {
			if (((DataItem)rootNode.Tag).Name == name) {
				return rootNode;
			}
			if (rootNode.Nodes.Count == 0) {
				return null;
			}
			foreach (TreeListNode node in rootNode.Nodes) {
				TreeListNode findedNode = FindNode(node, name);
				if (findedNode != null) {
					return findedNode;
				}
			}
			return null;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Восстанавливает состояние дерева по датасету.
		/// </summary>
		/// <param name="dataSet">Датасет, содержащий схему.</param>
		public override void ResoreTree(DataSet dataSet) {
			// Each table becomes its own root node, hence the null parent.
			foreach (DataTable table in dataSet.Tables) {
				RestoreRootTable(table, null);
			}
		}

		/// <summary>
		/// Создает датасет на основании содержимого дерева. 
		/// </summary>
		/// <returns>Датасет.</returns>
		public override DataSet GenerateDataSet() {
			// A new operation is created on each call, so every call returns a fresh DataSet,
			// named after the current user's workspace.
			GenerateDataSetOnlyWithRootTablesOperation generateDataSetOperation =
				new GenerateDataSetOnlyWithRootTablesOperation(EntitySchemaDataItemManager);
			TreeList.NodesIterator.DoOperation(generateDataSetOperation);
			DataSet dataSet = generateDataSetOperation.DataSet;
			dataSet.DataSetName = EntitySchemaDataItemManager.ServiceModelConnection.User.WorkspaceName;
			return dataSet;
		}

		#endregion

		#region Nested: GenerateDataSetOnlyWithRootTablesOperation

		/// <summary>
		/// Операция, генерирующая DataSet только с корневыми таблицами.
		/// </summary>
		public class GenerateDataSetOnlyWithRootTablesOperation : TreeListOperation
		{
			#region Fields: Private

			/// <summary>
			/// Менеджер схем данных системы
			/// </summary>
			private readonly EntitySchemaDataItemManager _entitySchemaDataItemManager;
			/// <summary>
			/// Created on first access through the DataSet property, which also records the
			/// MetaPathBasedGenerator name under "DataSetCreator".
			/// </summary>
			private DataSet _dataSet;

			#endregion

			#region Constructors: Public

			public GenerateDataSetOnlyWithRootTablesOperation(EntitySchemaDataItemManager entitySchemaDataItemManager) {
				_entitySchemaDataItemManager = entitySchemaDataItemManager;
			}

			#endregion

			#region Properties: Public

			public EntitySchemaDataItemManager EntitySchemaDataItemManager {
				 get { return _entitySchemaDataItemManager; }
			}

			public DataSet DataSet {
				get {
					if (_dataSet == null) {
						_dataSet = new DataSet();
						_dataSet.ExtendedProperties.Add("DataSetCreator", DataSetCreator.MetaPathBasedGenerator.ToString());
					}
					return _dataSet;
				}
			}

			#endregion

			#region Methods: Private

			/// <summary>
			/// If reading the caption throws, the caption becomes the column name plus a localized
			/// not-found suffix.
			/// </summary>
			private void SetDataColumnCaption(EntitySchemaColumnItem entitySchemaColumn, DataColumn dc) {
				try {
					dc.Caption = entitySchemaColumn.Caption;
				} catch {
					dc.Caption = entitySchemaColumn.Name + (string)new LocalizableString("Norlelia.Tools.Common", "SelectDataSource.ColumnCaptionNotFound");
				}
			}

			private DataTable CreateDataTable(EntitySchemaItem schema) {
				DataTable result = DataSet.Tables.Add();
				result.TableName = schema.Name;
				result.ExtendedProperties.Add("UId", schema.UId);
				return result;
			}

			/// <summary>
			/// The first path segment is the root table's name and is cut off, so
			/// "Contact.Account.Name" becomes column "Account.Name" in table "Contact". If that
			/// table was not created because its root node is not checked, a NullReferenceException
			/// with a localized message is thrown. Type.GetType is called with throwOnError set, so
			/// an unknown ValueType also throws.
			/// </summary>
			private void AddColumn(EntitySchemaColumnItem entitySchemaColumn, string columnPath, string columnUIdPath) {
				string tableName = columnPath.Split(new[] { '.' })[0];
				columnPath = columnPath.Substring(tableName.Length + 1);
				if (DataSet.Tables[tableName] == null) {
					throw new NullReferenceException(string.Format(
						new LocalizableString("Norlelia.Tools.Common", "ReportDataSetEditForm.SelectRootObjectException"), tableName));
				}
				DataColumn dataColumn = DataSet.Tables[tableName].Columns.Add();
				dataColumn.ExtendedProperties.Add("UId", entitySchemaColumn.UId);
				dataColumn.ExtendedProperties.Add(ColumnPathExtendedPropertyName, columnUIdPath);
				dataColumn.ColumnName = columnPath;
				dataColumn.DataType = Type.GetType(entitySchemaColumn.ValueType, true);
				SetDataColumnCaption(entitySchemaColumn, dataColumn);
			}

			/// <summary>
			/// Recurses up to the root first and appends this node's name and UId on the way back,
			/// so both paths run from root to node. UIds use the braced "B" format, which new Guid
			/// parses again during restore.
			/// </summary>
			private string GetColumnPath(TreeListNode node, out string fullUIdPath) {
				string path = string.Empty;
				string fullUidPath = string.Empty;
				if (node.ParentNode != null) {
					path = GetColumnPath(node.ParentNode, out fullUidPath);
				}
				var dataItem = (DataItem)node.Tag;
				path = path + (!string.IsNullOrEmpty(path) ? "." : string.Empty) + dataItem.Name;
				fullUidPath = fullUidPath + (!string.IsNullOrEmpty(fullUidPath) ? "." : string.Empty) + dataItem.UId.ToString("B");
				fullUIdPath = fullUidPath;
				return path;
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// Unchecked nodes add nothing. A checked root adds its table. Non-root schema items,
			/// which are links, add nothing themselves; checked columns beneath them add columns
			/// through their full path. Other tag types are ignored.
			/// </summary>
			public override void Execute(TreeListNode node) {
				if (node.CheckState != CheckState.Checked) {
					return;
				}
				if (node.ParentNode == null) {
					var schema = (EntitySchemaItem)node.Tag;
					CreateDataTable(schema);
					return;
				}
				if (node.Tag is EntitySchemaItem) {
					return;
				}
				if (node.Tag is EntitySchemaColumnItem) {
					var entitySchemaColumn = (EntitySchemaColumnItem)node.Tag;
					string fullUidPath;
					string path = GetColumnPath(node, out fullUidPath);
					AddColumn(entitySchemaColumn, path, fullUidPath);
				}
			}

			#endregion
		}

		#endregion
	}
}
