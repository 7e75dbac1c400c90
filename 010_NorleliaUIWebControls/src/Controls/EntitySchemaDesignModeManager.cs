/*
 * Builds and edits an entity schema as a tree over AJAX. The tree has a root schema node and a
 * Columns node holding the columns, with columns from the parent schema grouped under an Inherited
 * Columns node. An optional Indexes node holds the indexes and their index columns. Tree rows live
 * in SchemaDataSource keyed by UId strings, and FindItemByUId turns a UId sent by the client back
 * into the schema object and its tree parent. Each handler for select, property change, move,
 * remove and add starts from that lookup, changes the Schema, updates the matching row, raises
 * OnSchemaChanged and queues a client script response. The select and move handlers also report
 * the selected item's add, remove and move permissions to OnSelectedItem subscribers.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Globalization;
	using System.Web;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: EntitySchemaDesignModeManager

	/// <summary>
	/// Компонент менеджер для работы с деревом свойств схемы сущности и их свойств.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.EntitySchemaDesignModeManager")]
	public class EntitySchemaDesignModeManager: SchemaDesignModeManager<EntitySchema, EntitySchemaDesignerSettings>
	{
		#region Constants: Private 

		/// <summary>
		/// Наименование сборки ресурсов.
		/// </summary>
		protected static readonly string ResourceManagerName = "Norlelia.WebApp";

		#endregion

		#region Events

		#region Delegate: SelectEventHandler

		/// <summary>
		/// Делегат события выделения элемента в дереве.
		/// </summary>
		public delegate void SelectEventHandler(object sender, EntitySchemaItemEventArgs e);

		#endregion

		#region Event

		/// <summary>
		/// Backing delegate for OnSelectedItem. The handlers below read it directly and invoke it
		/// only when it is non-null, so with no subscribers no item event args are delivered.
		/// </summary>
		private SelectEventHandler _selectedItem;

		/// <summary>
		/// Событие на выделении элемента в дереве.
		/// </summary>
		public event SelectEventHandler OnSelectedItem {
			// Lock-free add: reads the current delegate, combines the new handler in and stores
			// the result with CompareExchange only if no other thread replaced the field
			// meanwhile. Otherwise the loop retries with the fresh value.
			add {
				SelectEventHandler oldEvent, curEvent;
				do {
					oldEvent = _selectedItem;
					var newEvent = (SelectEventHandler)Delegate.Combine(oldEvent, value);
					curEvent = System.Threading.Interlocked.CompareExchange<SelectEventHandler>(ref _selectedItem, newEvent, oldEvent);
				}
				while (curEvent != oldEvent);
			}
			// Same loop as add, using Delegate.Remove. When the last handler goes, Remove yields
			// null, CompareExchange stores it, and the handlers treat the event as having no
			// subscribers again.
			remove {
				SelectEventHandler oldEvent, curEvent;
				do {
					oldEvent = _selectedItem;
					var newEvent = (SelectEventHandler)Delegate.Remove(oldEvent, value);
					curEvent = System.Threading.Interlocked.CompareExchange<SelectEventHandler>(ref _selectedItem, newEvent, oldEvent);
				}
				while (curEvent != oldEvent);
			}
		}

		#endregion

		#endregion

		#region Properties: Public

		/// <inheritdoc />
		public override bool UseForeignPackageEditMode { get { return true; } }

		/// <summary>
		/// Наименование типа элемента управления.
		/// </summary>
		public override string XTypeName { get { return "entityschemadesignmodemanager"; }}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Returns the text shown for a meta item node. In Name mode this is always the Name read
		/// by reflection. Otherwise the Caption property is used when the type has one and it is
		/// not null or empty, falling back to Name. Example: a column named Owner with an empty
		/// caption shows Owner in both modes.
		/// </summary>
		private string GetCaption(MetaItem item) {
			String name = ReflectionUtilities.GetPropertyValue(item, "Name") as string;
			if (Settings.StructureCaptionMode == StructureCaptionMode.Name) {
				return name;
			}
			// Types without a Caption property fall back to the name before the reflective read
			// and the cast to LocalizableString are attempted.
			PropertyInfo property = item.GetType().GetProperty("Caption");
			if (property == null) {
				return name;
			}
			var caption = (LocalizableString)ReflectionUtilities.GetPropertyValue(item, "Caption");
			return LocalizableString.IsNullOrEmpty(caption) ? name : caption.Value;
		}

		/// <summary>
		/// Builds a tree row that stands for no schema item; it is used for the Inherited Columns
		/// group node. The row is marked inherited and immovable, and its caption follows the
		/// caption mode just as real items do.
		/// </summary>
		private Entity GetNodeRow(string nodeUId, string nodeCaption, string nodeName, string nodeType, string nodeParentId) {
			var result = SchemaDataSource.CreateRow(true);
			var caption = Settings.StructureCaptionMode == StructureCaptionMode.Name ? nodeName : nodeCaption;
			result.SetColumnValue("UId", nodeUId);
			result.SetColumnValue("Caption", caption);
			result.SetColumnValue("Name", nodeName);
			result.SetColumnValue("NodeType", nodeType);
			result.SetColumnValue("TypeName", nodeType);
			result.SetColumnValue("ParentId", nodeParentId);
			result.SetColumnValue("IsInherited", true);
			result.SetColumnValue("CanMove", false);
			return result;
		}

		/// <summary>
		/// Row for a schema column, parented under either the Columns node or the Inherited Columns
		/// node, as the caller chooses. Whether the row can be dragged depends on the foreign
		/// package edit mode of the schema's Columns property descriptor, as evaluated by
		/// GetCanMoveItem.
		/// </summary>
		private Entity GetNodeRow(EntitySchemaColumn entitySchemaColumn, string parentId) {
			string uId = entitySchemaColumn.UId.ToString();
			var result = SchemaDataSource.CreateRow(true);
			result.SetColumnValue("UId", uId);
			result.SetColumnValue("Caption", GetCaption(entitySchemaColumn));
			result.SetColumnValue("Name", entitySchemaColumn.Name);
			result.SetColumnValue("NodeType", entitySchemaColumn.GetType().Name);
			result.SetColumnValue("TypeName", entitySchemaColumn.GetType().Name);
			result.SetColumnValue("ParentId", parentId);
			result.SetColumnValue("IsInherited", entitySchemaColumn.IsInherited);
			var columnsDescriptor = DesignItemDescriptor.Properties.GetByName("Columns");
			var foreignPackageEditMode = columnsDescriptor.ForeignPackageEditMode;
			result.SetColumnValue("CanMove", GetCanMoveItem(foreignPackageEditMode));
			return result;
		}

		/// <summary>
		/// Row for a reference-schema entry of a column. The caption comes from the referenced
		/// schema when ReferenceSchemaUId is set, and from the entry's own Caption when it is
		/// empty. This overload sets no IsInherited value and never allows moving.
		/// </summary>
		private Entity GetNodeRow(EntitySchemaColumnReferenceSchema entitySchemaColumnReferenceSchema, string parentId) {
			string uId = entitySchemaColumnReferenceSchema.UId.ToString();
			var result = SchemaDataSource.CreateRow(true);
			result.SetColumnValue("UId", uId);
			string caption = (
				GuidUtilities.IsEmpty(entitySchemaColumnReferenceSchema.ReferenceSchemaUId)
					? entitySchemaColumnReferenceSchema.Caption
					: entitySchemaColumnReferenceSchema.ReferenceSchema.Caption
			).ToString();
			result.SetColumnValue("Caption", caption);
			result.SetColumnValue("Name", entitySchemaColumnReferenceSchema.Name);
			result.SetColumnValue("NodeType", entitySchemaColumnReferenceSchema.GetType().Name);
			result.SetColumnValue("TypeName", entitySchemaColumnReferenceSchema.GetType().Name);
			result.SetColumnValue("ParentId", parentId);
			result.SetColumnValue("CanMove", false);
			return result;
		}

		/// <summary>
		/// Row for an index under the Indexes node. As with columns, move permission comes from the
		/// foreign package edit mode of the Indexes property descriptor.
		/// </summary>
		private Entity GetNodeRow(EntitySchemaIndex entitySchemaIndex, string parentId) {
			string uId = entitySchemaIndex.UId.ToString();
			var result = SchemaDataSource.CreateRow(true);
			result.SetColumnValue("UId", uId);
			result.SetColumnValue("Caption", GetCaption(entitySchemaIndex));
			result.SetColumnValue("Name", entitySchemaIndex.Name);
			result.SetColumnValue("NodeType", entitySchemaIndex.GetType().Name);
			result.SetColumnValue("TypeName", entitySchemaIndex.GetType().Name);
			result.SetColumnValue("ParentId", parentId);
			var indexDescriptor = DesignItemDescriptor.Properties.GetByName("Indexes");
			var foreignPackageEditMode = indexDescriptor.ForeignPackageEditMode;
			result.SetColumnValue("CanMove", GetCanMoveItem(foreignPackageEditMode));
			return result;
		}

		/// <summary>
		/// Row for an index column; parentId must be the owning index UId in Guid form. It is
		/// parsed back to find that index and read the index's own Columns descriptor for the move
		/// permission.
		/// </summary>
		private Entity GetNodeRow(EntitySchemaIndexColumn entitySchemaIndexColumn, string parentId) {
			string uId = entitySchemaIndexColumn.UId.ToString();
			var result = SchemaDataSource.CreateRow(true);
			result.SetColumnValue("UId", uId);
			// An index column not yet bound to a schema column shows its own Name. Once bound, it
			// shows the schema column's caption whatever the caption mode.
			string caption = entitySchemaIndexColumn.Column == null
				? entitySchemaIndexColumn.Name
				: entitySchemaIndexColumn.Column.Caption.ToString();
			result.SetColumnValue("Caption", caption);
			result.SetColumnValue("Name", entitySchemaIndexColumn.Name);
			result.SetColumnValue("NodeType", entitySchemaIndexColumn.GetType().Name);
			result.SetColumnValue("TypeName", entitySchemaIndexColumn.GetType().Name);
			result.SetColumnValue("ParentId", parentId);
			var index = Schema.Indexes.GetByUId(new Guid(parentId));
			var item = GetClassDescriptor(index.GetType(), DesignModeUsageType.DesignModeAndRuntime, index);
			var columnsDescriptor = item.Properties.GetByName("Columns");
			var foreignPackageEditMode = columnsDescriptor.ForeignPackageEditMode;
			result.SetColumnValue("CanMove", GetCanMoveItem(foreignPackageEditMode));
			return result;
		}

		/// <summary>
		/// Row for a collection node of the schema itself, such as Columns or Indexes. Its UId
		/// comes from MetaUtilities.GetObjectPropertyUId, the same call FindItemByUId uses to
		/// recognise clicks on these group nodes.
		/// </summary>
		private Entity GetNodeRow(string propertyName) {
			var result = SchemaDataSource.CreateRow(true);
			PropertyInfo property = Schema.GetType().GetProperty(propertyName);
			DesignModePropertyDescriptor propertyDescriptor = DesignItemDescriptor.Properties.FindByName(propertyName);
			Guid uId = MetaUtilities.GetObjectPropertyUId(Schema, propertyName);
			// Name mode shows the CLR property name; otherwise the descriptor caption is used
			// unless it is empty. Outside Name mode the descriptor from FindByName is
			// dereferenced, so the property must be described on the schema's design descriptor.
			string caption = Settings.StructureCaptionMode == StructureCaptionMode.Name
				? property.Name
				: (!LocalizableString.IsNullOrEmpty(propertyDescriptor.Caption)
					? propertyDescriptor.Caption.Value
					: property.Name
				);
			string stringUId = uId.ToString();
			result.SetColumnValue("UId", stringUId);
			result.SetColumnValue("Caption", caption);
			result.SetColumnValue("Name", property.Name);
			// NodeType and TypeName hold the runtime type name of the collection instance read
			// from the schema, not the property's declared type.
			result.SetColumnValue("NodeType", ReflectionUtilities.ForceGetValue(property, Schema).GetType().Name);
			result.SetColumnValue("TypeName", ReflectionUtilities.ForceGetValue(property, Schema).GetType().Name);
			result.SetColumnValue("ParentId", Schema.UId.ToString());
			result.SetColumnValue("CanMove", false);
			return result;
		}

		/// <summary>
		/// Adds the Indexes group node, then each index with its index columns through
		/// CreateEntitySchemaIndexNodeRow. The group row is added first, so the children follow
		/// their parent in the data source.
		/// </summary>
		private void CreateSchemaIndexesNodeRow() {
			Entity entity = GetNodeRow("Indexes");
			SchemaDataSource.Add(entity);
			foreach (var entitySchemaIndex in Schema.Indexes) {
				CreateEntitySchemaIndexNodeRow(entitySchemaIndex);
			}
		}

		/// <summary>
		/// Adds one column row. Columns whose CreatedInSchemaUId differs from the UId of their
		/// owning schema came from a parent schema and go under the Inherited Columns node; the
		/// rest go directly under Columns.
		/// </summary>
		private void AddColumnNodeRow(string columnsUId, string inheritedColumnsUId, EntitySchemaColumn entitySchemaColumn) {
			// Non-standard columns are skipped unless system columns are shown.
			// EntitySchemaColumnUsageType has no Standard: its standard usage is General.
			if (!Settings.ShowSystemColumns && entitySchemaColumn.UsageType != EntitySchemaColumnUsageType.General) {
				return;
			}
			// Example: in a schema whose UId is S, a column created in S hangs under columnsUId,
			// while a column created in parent schema P hangs under inheritedColumnsUId.
			string uId = columnsUId;
			if (entitySchemaColumn.CreatedInSchemaUId != entitySchemaColumn.ParentMetaSchema.UId) {
				uId = inheritedColumnsUId;
			}
			Entity entity = GetNodeRow(entitySchemaColumn, uId);
			SchemaDataSource.Add(entity);
		}

		/// <summary>
		/// Root row for the schema itself. Its ParentId is the empty Guid string, because the
		/// schema has no tree parent; FindItemByUId likewise reports an empty parent for it.
		/// </summary>
		private Entity GetRootNodeRow() {
			var entity = SchemaDataSource.CreateRow(true);
			String uId = Schema.UId.ToString();
			entity.SetColumnValue("UId", uId);
			entity.SetColumnValue("Caption", GetCaption(Schema));
			entity.SetColumnValue("Name", Schema.Name);
			entity.SetColumnValue("NodeType", Schema.GetType().Name);
			entity.SetColumnValue("TypeName", Schema.GetType().Name);
			entity.SetColumnValue("ParentId", Guid.Empty.ToString());
			entity.SetColumnValue("CanMove", false);
			return entity;
		}

		/// <summary>
		/// Rebuilds the whole tree in a fixed order and loads the rows for the request at the end.
		/// The order is root, Columns group, optional Inherited Columns group, each column, then
		/// indexes, so parents are always added before their children.
		/// </summary>
		private void CreateEntitySchemaTree(DataSourceRequest request) {
			Entity rootNodeRow = GetRootNodeRow();
			// Any row already stored under the schema UId is removed first, so rebuilding replaces
			// the root row instead of adding a second one with the same UId.
			SchemaDataSource.Remove(Schema.UId);
			SchemaDataSource.Add(rootNodeRow);
			Entity columnsNodeRow = GetNodeRow("Columns");
			SchemaDataSource.Add(columnsNodeRow);
			// The Columns group UId is read back from the new row, so each column is parented
			// under exactly the UId GetNodeRow stored.
			var columnsUId = columnsNodeRow.GetTypedColumnValue<string>("UId");
			// The Inherited Columns group gets a random UId on every rebuild. It is not a schema
			// item, so FindItemByUId finds no match for it and returns null with an empty parent.
			var inheritedColumnsUId = Guid.NewGuid().ToString();
			// The group node is shown only when there is a parent schema with at least one column.
			if (Schema.ParentSchema != null && Schema.ParentSchema.Columns.Count > 0) {
				SchemaDataSource.Add(GetNodeRow(inheritedColumnsUId, (string)new LocalizableString(ResourceManagerName, "EntitySchemaDesigner.InheritedColumnsCaption"),
					"Inherited Columns", "InheritedColumns", columnsUId));
			}
			foreach (EntitySchemaColumn column in Schema.Columns) {
				AddColumnNodeRow(columnsUId, inheritedColumnsUId, column);
			}
			// Index rows are built only while the ShowIndexes setting is on; ApplySettings updates
			// that flag.
			if (Settings.ShowIndexes) {
				CreateSchemaIndexesNodeRow();
			}
			SchemaDataSource.LoadRows(request);
		}

		/// <summary>
		/// Resolves a client tree UId to the schema object it stands for and returns the UId of its
		/// tree parent through parentUId. The Columns and Indexes group nodes return null with the
		/// schema as parent, and the schema returns itself with an empty parent. Otherwise columns,
		/// then indexes, then each index's columns are searched in that order. Own columns report
		/// the Columns node as parent, inherited columns the empty Guid, indexes the Indexes node
		/// and index columns their index. An unknown UId returns null with an empty parent, and a
		/// string that is not a Guid makes the Guid constructor throw.
		/// </summary>
		private object FindItemByUId(string selectedItemUId, out Guid parentUId) {
			var columnsIdGuid = MetaUtilities.GetObjectPropertyUId(Schema, "Columns");
			var indexesIdGuid = MetaUtilities.GetObjectPropertyUId(Schema, "Indexes");
			if (selectedItemUId == columnsIdGuid.ToString() || selectedItemUId == indexesIdGuid.ToString()) {
				parentUId = Schema.UId;
				return null;
			}
			object result = null;
			parentUId = Guid.Empty;
			if (selectedItemUId.Equals(Schema.UId.ToString())) {
				result = Schema;
			} else {
				var selectedItemIdGuid = new Guid(selectedItemUId);
				EntitySchemaColumn resultColumn = Schema.Columns.FindByUId(selectedItemIdGuid);
				if (resultColumn != null) {
					result = resultColumn;
					if (!resultColumn.IsInherited) {
						parentUId = columnsIdGuid;
					}
				} else {
					EntitySchemaIndex resultIndex = Schema.Indexes.FindByUId(selectedItemIdGuid);
					if (resultIndex != null) {
						result = resultIndex;
						parentUId = indexesIdGuid;
					} else {
						// Index columns are searched index by index and the first match wins; its
						// index UId becomes the parent.
						foreach (var schemaIndexItem in Schema.Indexes) {
							var resultIndexColumn = schemaIndexItem.Columns.FindByUId(selectedItemIdGuid);
							if (resultIndexColumn != null) {
								result = resultIndexColumn;
								parentUId = schemaIndexItem.UId;
								break;
							}
						}
						if (result != null) {
							return result;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Handles a drag in the tree. The selected item and the optional drop target are resolved
		/// by UId, and the position field of the JSON data gives the ItemMovePosition. Columns and
		/// indexes are reordered within their own collections, while index columns can also move
		/// into another index. Each branch updates the schema collection, moves the tree row and
		/// raises OnSchemaChanged. The finally block notifies OnSelectedItem subscribers even when
		/// the move throws, and then the item is reselected.
		/// </summary>
		private void OnItemMove(object sender, AjaxEventArgs e) {
			var selectedItemUId = e.ExtraParameters["itemId"];
			Guid parentUId;
			var selectedDesignModeItem = FindItemByUId(selectedItemUId, out parentUId);
			Guid targetParentUId = Guid.Empty;
			// targetParentUId stays empty when no target is given; the index-column branch uses it
			// to find the destination index.
			object targetDesignModeItem = string.IsNullOrEmpty(e.ExtraParameters["targetId"]) ? null : FindItemByUId(e.ExtraParameters["targetId"], out targetParentUId);
			var dataJson = (JObject)Json.Deserialize(e.ExtraParameters["data"]);
			// The position is kept as text with its quotes stripped and parsed by name in each
			// branch, so an unknown name makes Enum.Parse throw there.
			var position = dataJson.Property("position").Value.ToString().Trim(new [] { '"' });
			var schemaChangedEventArgs = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.ItemsMove
			};
			if (selectedDesignModeItem != null) {
				var eventArgs = new EntitySchemaItemEventArgs();
				int itemCount = 0;
				try {
					var itemType = selectedDesignModeItem.GetType();
					// Type names are compared ordinally against the exact class name, so an item
					// of a type with a different Name matches none of the branches and nothing
					// moves.
					if (string.CompareOrdinal(typeof(EntitySchemaColumn).Name, itemType.Name) == 0) {
						EntitySchemaColumn selectedEntitySchemaColumn = (EntitySchemaColumn)selectedDesignModeItem;
						int selectedIndex = Schema.Columns.IndexOf(selectedEntitySchemaColumn);
						ItemMovePosition movePosition = (ItemMovePosition)Enum.Parse(typeof(ItemMovePosition), position);
						EntitySchemaColumn targetEntitySchemaColumn = targetDesignModeItem as EntitySchemaColumn;
						// Without a drop target, the neighbour in the move direction becomes the
						// target: the previous column for Above, the next one for Below.
						if (targetEntitySchemaColumn == null) {
							if (movePosition == ItemMovePosition.Above) {
								targetEntitySchemaColumn = Schema.Columns[selectedIndex - 1];
							} else if (movePosition == ItemMovePosition.Below) {
								targetEntitySchemaColumn = Schema.Columns[selectedIndex + 1];
							}
						}
						int targetIndex = Schema.Columns.IndexOf(targetEntitySchemaColumn);
						// Removal happens after the target index is taken, so for a target below
						// the selected column its stored index is lowered by one to match the
						// shortened collection.
						Schema.Columns.RemoveAt(selectedIndex);
						if (targetIndex > selectedIndex) {
							targetIndex--;
						}
						// For Below, the insert point moves one past the target, bounded by the
						// collection count. Example with columns A,B,C,D: moving A below C gives
						// selectedIndex 0 and targetIndex 2. After removal B,C,D remain, the index
						// drops to 1, Below raises it to 2, and A is inserted to give B,C,A,D.
						// Moving D above B gives selectedIndex 3 and targetIndex 1, which stays 1,
						// so the result is A,D,B,C.
						if (movePosition == ItemMovePosition.Below && targetIndex + 1 <= Schema.Columns.Count) {
							targetIndex++;
						}
						Schema.Columns.Insert(targetIndex, selectedEntitySchemaColumn);
						schemaChangedEventArgs.Items.Add(selectedEntitySchemaColumn);
						// The tree row is moved relative to the target row with the same position,
						// so the data source mirrors the new collection order.
						SchemaDataSource.Move(selectedEntitySchemaColumn.UId.ToString(), targetEntitySchemaColumn.UId.ToString(), movePosition);
						OnSchemaChanged(schemaChangedEventArgs);
					} else if (string.CompareOrdinal(typeof(EntitySchemaIndex).Name, itemType.Name) == 0) {
						EntitySchemaIndex selectedEntitySchemaIndex = (EntitySchemaIndex)selectedDesignModeItem;
						int selectedIndex = Schema.Indexes.IndexOf(selectedEntitySchemaIndex);
						ItemMovePosition movePosition = (ItemMovePosition)Enum.Parse(typeof(ItemMovePosition), position);
						// Indexes use the same steps as columns. The one difference: without a
						// target, any position other than Above takes the next index as the
						// neighbour.
						EntitySchemaIndex targetEntitySchemaIndex = targetDesignModeItem as EntitySchemaIndex ??
							(movePosition == ItemMovePosition.Above ? Schema.Indexes[selectedIndex - 1] : Schema.Indexes[selectedIndex + 1]);
						int targetIndex = Schema.Indexes.IndexOf(targetEntitySchemaIndex);
						Schema.Indexes.RemoveAt(selectedIndex);
						if (targetIndex > selectedIndex) {
							targetIndex--;
						}
						if (movePosition == ItemMovePosition.Below && targetIndex + 1 <= Schema.Indexes.Count) {
							targetIndex++;
						}
						Schema.Indexes.Insert(targetIndex, selectedEntitySchemaIndex);
						schemaChangedEventArgs.Items.Add(selectedEntitySchemaIndex);
						SchemaDataSource.Move(selectedEntitySchemaIndex.UId.ToString(), targetEntitySchemaIndex.UId.ToString(), movePosition);
						OnSchemaChanged(schemaChangedEventArgs);
					} else if (string.CompareOrdinal(typeof(EntitySchemaIndexColumn).Name, itemType.Name) == 0) {
						// Index columns may be dropped on another index column or on an index.
						// oldParentUId ends up holding the UId of the row the tree move is
						// anchored to: the target column or, when the drop is on an index, that
						// index.
						EntitySchemaIndexColumn selectedEntitySchemaIndexColumn = (EntitySchemaIndexColumn)selectedDesignModeItem;
						object targetEntitySchemaIndexColumn = targetDesignModeItem as EntitySchemaIndexColumn;
						var oldParentUId = Guid.Empty;
						ItemMovePosition movePosition = (ItemMovePosition)Enum.Parse(typeof(ItemMovePosition), position);
						if (targetEntitySchemaIndexColumn == null) {
							targetEntitySchemaIndexColumn = targetDesignModeItem as EntitySchemaIndex;
							if (targetEntitySchemaIndexColumn != null) {
								oldParentUId = (targetEntitySchemaIndexColumn as EntitySchemaIndex).UId;
							}
						} else {
							oldParentUId = (targetEntitySchemaIndexColumn as EntitySchemaIndexColumn).UId;
						}
						// parentUId from FindItemByUId is the UId of the index that currently owns
						// the selected column.
						var selectedEntitySchemaIndex = Schema.Indexes.FindByUId(parentUId);
						var selectedIndex = selectedEntitySchemaIndex.Columns.IndexOf(selectedEntitySchemaIndexColumn);
						var isNormalMove = true;
						// With no target item, the move is one step within the same index. The
						// neighbour in the move direction becomes the target, the source index is
						// also the destination, and isNormalMove is cleared so neither adjustment
						// below applies. Example with X,Y,Z and Y selected: Below takes Z at 2,
						// removal leaves X,Z, and inserting at 2 gives X,Z,Y. Above takes X at 0
						// and gives Y,X,Z.
						if (targetEntitySchemaIndexColumn == null) {
							if (movePosition == ItemMovePosition.Above) {
								targetEntitySchemaIndexColumn = selectedEntitySchemaIndex.Columns[selectedIndex - 1];
							} else if (movePosition == ItemMovePosition.Below) {
								targetEntitySchemaIndexColumn = selectedEntitySchemaIndex.Columns[selectedIndex + 1];
							}
							oldParentUId = ((EntitySchemaIndexColumn)targetEntitySchemaIndexColumn).UId;
							targetParentUId = parentUId;
							isNormalMove = false;
						}
						var targetEntitySchemaIndex = Schema.Indexes.FindByUId(targetParentUId);
						int targetIndex;
						// When the drop target is an index rather than an index column, the column
						// is appended after that index's existing columns.
						if (targetEntitySchemaIndexColumn is EntitySchemaIndexColumn) {
							targetIndex = targetEntitySchemaIndex.Columns.IndexOf((EntitySchemaIndexColumn)targetEntitySchemaIndexColumn);
						} else {
							targetEntitySchemaIndex = (EntitySchemaIndex)targetEntitySchemaIndexColumn;
							targetIndex = targetEntitySchemaIndex.Columns.Count;
						}
						// itemCount is the source index's column count before removal. The finally
						// block uses it only to decide whether moving down is reported as
						// possible.
						itemCount = selectedEntitySchemaIndex.Columns.Count;
						selectedEntitySchemaIndex.Columns.RemoveAt(selectedIndex);
						// Within one index, a target below the source shifts up by one after
						// removal; across indexes, the target positions are unaffected.
						if (isNormalMove && targetEntitySchemaIndex == selectedEntitySchemaIndex && targetIndex > selectedIndex) {
							targetIndex--;
						}
						if (isNormalMove && movePosition == ItemMovePosition.Below && targetIndex + 1 <= targetEntitySchemaIndex.Columns.Count) {
							targetIndex++;
						}
						targetEntitySchemaIndex.Columns.Insert(targetIndex, selectedEntitySchemaIndexColumn);
						schemaChangedEventArgs.Items.Add(selectedEntitySchemaIndexColumn);
						// The tree row is moved relative to oldParentUId, which is either the
						// target column row or the target index row.
						SchemaDataSource.Move(selectedEntitySchemaIndexColumn.UId.ToString(), oldParentUId.ToString(), movePosition);
						OnSchemaChanged(schemaChangedEventArgs);
					}
				} finally {
					// Subscribers always get CanMoveUpItem false here. CanMoveDownItem is true
					// only when itemCount is at least 1, which only the index-column branch sets,
					// so after a column or index move it is false.
					if (_selectedItem != null) {
						eventArgs.CanMoveUpItem = false;
						eventArgs.CanMoveDownItem = itemCount - 1 > -1;
						_selectedItem(this, eventArgs);
					}
				}
			}
			// The item is reselected using the parent UId found before the move; for an index
			// column moved into another index, this is still the old index UId.
			SelectItem(parentUId.ToString(), selectedItemUId);
		}

		/// <summary>
		/// Lists the properties whose change alters what a tree row shows, such as caption, name or
		/// type. ChangeProperty rebuilds the item's row only for these.
		/// </summary>
		private static bool GetIsNodeProperty(string propertyName) {
			switch (propertyName) {
				case "Caption":
				case "DataValueType":
				case "Name":
				case "IsAutoName":
				case "IsUnique":
				case "ParentSchemaUId":
				case "Column":
				case "PrimaryColumn":
				case "IsSystem":
				case "ReferenceSchemaUId":
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Applies one property edit from the grid to a schema item and reports whether the client
		/// should receive the new value. Inherited columns refuse edits the descriptor does not
		/// allow, and IsSystem needs the AllowCreateSystemColumns setting. Setter failures raise
		/// OnSchemaChangedCanceled and return false. After a successful set, OnSchemaChanged is
		/// raised; for properties not listed by GetIsNodeProperty, false is returned although the
		/// change was made. For listed properties the tree row is refreshed and true is returned.
		/// </summary>
		private bool ChangeProperty(object item, Guid parentUId, string propertyName, string propertyValue,
				BaseDesignModeItemDescriptor propertyDescriptor, out object value) {
			var descriptor = (DesignModePropertyDescriptor)propertyDescriptor;
			var column = item as EntitySchemaColumn;
			var entitySchema = item as EntitySchema;
			value = null;
			if (column != null) {
				var columnSchema = (EntitySchema)column.ParentMetaSchema;
				EntitySchema parentSchema = columnSchema.ParentSchema;
				// A virtual parent schema lets inherited columns be edited, unless the column also
				// exists in the parent's table under one-to-one parent association.
				bool isParentVirtual = parentSchema != null && parentSchema.IsVirtual;
				// EntitySchemaDBInheritanceType has no Table: inheriting the parent's table is OneToOneParentAssociation.
				bool isParentTableColumn = columnSchema.DBInheritanceType == EntitySchemaDBInheritanceType.OneToOneParentAssociation
					&& parentSchema != null && parentSchema.Columns.FindByUId(column.UId) != null;
				if (column.IsInherited && !descriptor.AllowEditInherited && (!isParentVirtual || isParentTableColumn)) {
					return false;
				}
				if (propertyName.Equals("IsSystem") && !Settings.AllowCreateSystemColumns) {
					return false;
				}
			} else if (entitySchema != null) {
				entitySchema.SystemUserConnection = UserConnection;
				// Renaming the schema also renames its events process when the process name
				// contains the old schema name, by substring replacement. Schema.Name still holds
				// the old name here. Example: renaming Account to Client turns
				// AccountEventsProcess into ClientEventsProcess.
				if (propertyName.Equals("Name") && Schema.EventsProcessSchema != null
						&& Schema.EventsProcessSchema.Name.Contains(Schema.Name)) {
					Schema.EventsProcessSchema.Name = Schema.EventsProcessSchema.Name.Replace(Schema.Name, propertyValue);
				}
			}
			// The raw client string is converted to the property's type by the descriptor
			// converter before it is set.
			value = DesignModePropertyDescriptorJsonConverter.DeserializeValue(UserConnection, descriptor, item, propertyValue);
			var stringValue = value as string;
			// A blank string for a Guid property becomes Guid.Empty, and for a column-valued
			// property it becomes null, so clearing the field in the grid clears the value.
			if (stringValue != null && string.IsNullOrWhiteSpace(stringValue)) {
				Type propertyType = descriptor.PropertyInfo.PropertyType;
				if (propertyType == typeof(Guid)) {
					value = Guid.Empty;
				} else if (propertyType == typeof(EntitySchemaColumn)) {
					value = null;
				}
			}
			try {
				ReflectionUtilities.SetPropertyValue(item, propertyName, value);
				// A column that references its own schema gets its ReferenceSchema pointed at the
				// live Schema object. The column is looked up again by UId in Schema.Columns, so
				// the item must be a column of this schema.
				if (propertyName == "ReferenceSchemaUId" && (Guid)value == Schema.UId) {
					EntitySchemaColumn referenceColumn = Schema.Columns.FindByUId(((EntitySchemaColumn)item).UId);
					referenceColumn.ReferenceSchema = Schema;
				}
			} catch (Exception ex) {
				var canceledEventArgs = new SchemaChangedCanceledEventArgs {
					ProperyName = propertyName,
					ProperyValue = value,
					MessageType = MessageType.Error,
					Message = ex.Message
				};
				OnSchemaChangedCanceled(canceledEventArgs);
				return false;
			}
			Entity row = null;
			// The root row is refreshed on any schema property change, before the node-property
			// check, because the root caption and name come from the schema.
			if (item is Norlelia.Core.Schema) {
				row = GetRootNodeRow();
				SchemaDataSource.Update(row);
			}
			var changedEventArgs = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.PropertyChanged,
				ProperyName = propertyName,
				ProperyValue = propertyValue
			};
			changedEventArgs.Items.Add(item);
			OnSchemaChanged(changedEventArgs);
			// Properties not listed by GetIsNodeProperty stop here with false, so
			// OnPropertyChanged queues no response script for them.
			if (!GetIsNodeProperty(propertyName)) {
				return false;
			}
			if (column != null) {
				row = GetNodeRow(column, parentUId.ToString());
				// Changing the data type of an own column sets IsIndexed to whether the new type
				// is a lookup. An ImageLookup type also points the reference at the SysImage
				// schema when that schema exists. The row built above was taken before these
				// changes.
				if (propertyName.Equals("DataValueType") && column.DataValueType != null) {
					if (!column.IsInherited) {
						column.IsIndexed = column.DataValueType.IsLookup;
					}
					if (column.DataValueType.Name == "ImageLookup") {
						SetImageLookupColumnReferenceSchemaUId(column);
					}
				}
			} else if (item is EntitySchemaIndex) {
				row = GetNodeRow(item as EntitySchemaIndex, parentUId.ToString());
			} else if (item is EntitySchemaIndexColumn) {
				row = GetNodeRow(item as EntitySchemaIndexColumn, parentUId.ToString());
			} else if (item is EntitySchemaColumnReferenceSchema) {
				row = GetNodeRow(item as EntitySchemaColumnReferenceSchema, parentUId.ToString());
			}
			if (row != null) {
				SchemaDataSource.Update(row);
			}
			// The value is HTML-encoded as text and then serialized for the property type, since
			// it is placed inside a quoted argument of the client script built in
			// OnPropertyChanged.
			value = HttpUtility.HtmlEncode(value != null ? value.ToString() : string.Empty);
			value = DesignModePropertyDescriptorJsonConverter.SerializeValue(descriptor.PropertyType,
				descriptor.ExtendedPropertyType, value);
			var index = item as EntitySchemaIndex;
			// Switching IsAutoName on an index can change its Name, so the current name is pushed
			// to the client as a second property-change response.
			if (index != null && propertyName == "IsAutoName") {
				ScriptManager.AddScript("{0}.onPropertyChangedResponse('{1}', '{2}', '{3}');",
					new object[] { ClientID, index.UId, "Name", Json.Serialize(HttpUtility.HtmlEncode(index.Name)) });
			}
			return true;
		}

		/// <summary>
		/// Handles schema event edits from the property grid. For any item that is not a schema it
		/// returns false, and no response is sent. A non-empty value marks the event as handled by
		/// the events process and creates that process on first use. An empty or null value clears
		/// the flag. The response is the JSON form of the value, and the change is raised with the
		/// flag as invariant text.
		/// </summary>
		private bool ChangeAjaxEvent(object item, string propertyName, string propertyValue,
				BaseDesignModeItemDescriptor eventDescriptor, out object value) {
			if (!(item is Norlelia.Core.Schema)) {
				value = null;
				return false;
			}
			var descriptor = eventDescriptor as DesignModeEventDescriptor;
			value = DesignModeEventDescriptorJsonConverter.DeserializeValue(descriptor, item, propertyValue);
			var schemaEvents = ReflectionUtilities.GetPropertyValue(item, "Events") as EntitySchemaEvents;
			var schemaEvent = (EntitySchemaEvent)ReflectionUtilities.GetPropertyValue(schemaEvents, propertyName);
			if (value == null) {
				value = string.Empty;
			}
			if (!string.IsNullOrEmpty(value as string) && Schema.EventsProcessSchema == null) {
				Schema.EventsProcessSchema = (ProcessSchema)UserConnection.ProcessSchemaManager
					.CreateDefEventHandlerSchema(Schema, new DesignModeEventDescriptor());
				// Example: a schema named Account gets an events process named
				// AccountEventsProcess, and the rename step in ChangeProperty keeps that name in
				// line with the schema name.
				Schema.EventsProcessSchema.Name = Schema.Name + "EventsProcess";
			}
			schemaEvent.IsProcessEventHandler = !string.IsNullOrEmpty(value as string);
			value = Json.Serialize(value);
			var changedEventArgs = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.EventChanged,
				ProperyName = propertyName,
				ProperyValue = schemaEvent.IsProcessEventHandler.ToString(CultureInfo.InvariantCulture)
			};
			changedEventArgs.Items.Add(schemaEvent);
			OnSchemaChanged(changedEventArgs);
			return true;
		}

		/// <summary>
		/// Entry point for a property grid edit. The item UId comes from the JSON data and the
		/// value is HTML-decoded. The name is looked up first among the item's property
		/// descriptors, then among its event descriptors. The response script is queued only when
		/// the change method returns true. The UId must resolve to an item, since item.GetType() is
		/// called on the result; group nodes and unknown UIds resolve to null.
		/// </summary>
		private void OnPropertyChanged(object sender, AjaxEventArgs e) {
			var data = (JObject)Json.Deserialize(e.ExtraParameters["data"]);
			string itemUId = data.Property("itemId").Value.ToString().Trim(new[] { '"' });
			Guid parentUId;
			object item = FindItemByUId(itemUId, out parentUId);
			string propertyName = e.ExtraParameters["propertyName"];
			string propertyValue = HttpUtility.HtmlDecode(e.ExtraParameters["propertyValue"]);
			object value;
			BaseDesignModeItemDescriptor descriptor =
				GetClassDescriptor(item.GetType(), item as IMetaItem).Properties.FindByName(propertyName);
			if (descriptor == null) {
				descriptor = GetClassDescriptor(item.GetType(), item as IMetaItem).Events.FindByName(propertyName);
				if (!ChangeAjaxEvent(item, propertyName, propertyValue, descriptor, out value)) {
					return;
				}
			} else if (!ChangeProperty(item, parentUId, propertyName, propertyValue, descriptor, out value)) {
				return;
			}
			ScriptManager.AddScript("{0}.onPropertyChangedResponse('{1}', '{2}', '{3}');",
				new object[] { ClientID, itemUId, propertyName, value });
		}

		/// <summary>
		/// Removes every item whose UId is in the JSON Ids array from the schema, and its row from
		/// the tree, collecting the items into one ItemsRemove change. UIds that resolve to
		/// nothing, such as group nodes, are skipped. OnSchemaChanged is raised only when at least
		/// one item was collected.
		/// </summary>
		private void OnItemRemove(object sender, AjaxEventArgs e) {
			var ids = (JArray)Json.Deserialize(e.ExtraParameters["Ids"]);
			var changedEventArgs = new SchemaChangedEventArgs();
			foreach (JValue idValue in ids.Children()) {
				string itemUId = idValue.ToString().Trim(new[] { '"' });
				Guid parentUId;
				object item = FindItemByUId(itemUId, out parentUId);
				changedEventArgs.Cause = SchemaChangeCause.ItemsRemove;
				if (item == null) {
					continue;
				}
				changedEventArgs.Items.Add(item);
				Type itemType = item.GetType();
				var column = item as EntitySchemaColumn;
				// Inherited columns are neither removed from Schema.Columns nor from the tree.
				if (column != null && !column.IsInherited) {
					Schema.Columns.Remove(column);
					SchemaDataSource.Remove(new Guid(itemUId));
				} else if (string.CompareOrdinal(typeof(EntitySchemaIndex).Name, itemType.Name) == 0) {
					Schema.Indexes.Remove((EntitySchemaIndex)item);
					SchemaDataSource.Remove(new Guid(itemUId));
				} else if (string.CompareOrdinal(typeof(EntitySchemaIndexColumn).Name, itemType.Name) == 0) {
					// For an index column, parentUId from FindItemByUId is the owning index.
					EntitySchemaIndex index = Schema.Indexes.FindByUId(parentUId);
					index.Columns.Remove((EntitySchemaIndexColumn)item);
					SchemaDataSource.Remove(new Guid(itemUId));
				} else if (string.CompareOrdinal(typeof(EntitySchemaColumnReferenceSchema).Name, itemType.Name) == 0) {
					var referenceSchema = (EntitySchemaColumnReferenceSchema)item;
					// A reference-schema entry is removed through its column's
					// ReferenceSchemaList, reached through the collection that holds the entry.
					EntitySchemaColumn parentColumn = referenceSchema.ParentCollection.ParentColumn;
					parentColumn.ReferenceSchemaList.RemoveByUId(new Guid(itemUId));
					SchemaDataSource.Remove(new Guid(itemUId));
				}
			}
			if (changedEventArgs.Items.Count > 0) {
				OnSchemaChanged(changedEventArgs);
			}
		}

		/// <summary>
		/// Chooses what to add in the index group. The type name index creates a new index.
		/// Otherwise a new index column goes into the selected index, or into the parent index when
		/// an index column is selected. Any other selection, or none, adds nothing and returns
		/// null.
		/// </summary>
		private MetaItem AddIndex(string itemTypeName, object selectedItem, string selectedItemUId, Guid parentUId) {
			if (string.CompareOrdinal(itemTypeName, "index") == 0) {
				return AddEntitySchemaIndex();
			}
			if (selectedItem == null) {
				return null;
			}
			string selectedItemTypeName = selectedItem.GetType().Name;
			if (string.CompareOrdinal(typeof(EntitySchemaIndex).Name, selectedItemTypeName) == 0) {
				return AddEntitySchemaIndexColumn(new Guid(selectedItemUId));
			}
			if (string.CompareOrdinal(typeof(EntitySchemaIndexColumn).Name, selectedItemTypeName) == 0) {
				return AddEntitySchemaIndexColumn(parentUId);
			}
			return null;
		}

		/// <summary>
		/// Handles the add command. The entityGroup field of the data chooses between the index
		/// path and adding a column of the given typeName; parentId only guides the index path.
		/// When something was added, OnSchemaChanged is raised with it and it is selected using the
		/// parent UId of the clicked node.
		/// </summary>
		private void OnItemsAdd(object sender, AjaxEventArgs e) {
			string parentItemUId = e.ExtraParameters["parentId"];
			Guid parentUId;
			object parentItem = FindItemByUId(parentItemUId, out parentUId);
			var data = (JObject)Json.Deserialize(e.ExtraParameters["data"]);
			string typeName = data.Property("typeName").Value.ToString().Trim(new[] { '"' });
			string entityGroup = data.Property("entityGroup").Value.ToString().Trim(new[] { '"' });
			var changedEventArgs = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.ItemsAdd
			};
			MetaItem newItem = string.CompareOrdinal(entityGroup, "index") == 0
				? AddIndex(typeName, parentItem, parentItemUId, parentUId)
				: AddEntitySchemaColumn(typeName);
			if (newItem == null) {
				return;
			}
			string newItemUId = newItem.UId.ToString();
			changedEventArgs.Items.Add(newItem);
			OnSchemaChanged(changedEventArgs);
			SelectItem(parentUId.ToString(), newItemUId);
		}

		/// <summary>
		/// Makes a property descriptor read-only according to the selected item's context; it only
		/// ever sets IsReadOnly to true. For columns this covers: every property except Caption and
		/// Description of the one-to-one parent association column; on inherited columns a set
		/// DefValue or ReferenceSchemaUId; references of ImageLookup columns; IsLocalizable on
		/// non-localizable types; and other inherited-column properties the descriptor does not
		/// allow. A virtual parent relaxes these inherited rules, except for DefValue.
		/// </summary>
		private void SetPropertyReadOnly(object selectedItem, string selectedItemUId, DesignModePropertyDescriptor property) {
			bool isParentVirtual = Schema.ParentSchema != null && Schema.ParentSchema.IsVirtual;
			if (selectedItem is EntitySchemaColumn) {
				var column = (EntitySchemaColumn)selectedItem;
				bool isInherited = column.IsInherited;
				if (Schema.OneToOneParentAssociationColumn != null
						&& new Guid(selectedItemUId) == Schema.OneToOneParentAssociationColumn.UId
						&& property.Name != "Caption" && property.Name != "Description") {
					property.IsReadOnly = true;
				}
				if (property.Name == "DefValue") {
					object defValue = ReflectionUtilities.GetPropertyValue(selectedItem, property.Name);
					// DefValue is compared with a fresh EntitySchemaColumnDef, so an inherited
					// column keeps an editable default only while its default equals an empty one,
					// or when extend-parent edit mode is on.
					if (!UseExtendParentEditMode && !defValue.Equals(new EntitySchemaColumnDef()) && isInherited) {
						property.IsReadOnly = true;
					}
				} else if (property.Name == "ReferenceSchemaUId") {
					object referenceSchemaUId = ReflectionUtilities.GetPropertyValue(selectedItem, property.Name);
					if (!referenceSchemaUId.Equals(Guid.Empty) && isInherited && !isParentVirtual
							|| column.DataValueType.Name == "ImageLookup") {
						property.IsReadOnly = true;
					}
				} else if (property.Name == "IsLocalizable") {
					if (!column.DataValueType.IsLocalizableText) {
						property.IsReadOnly = true;
					}
				} else if (!property.AllowEditInherited && isInherited && !isParentVirtual) {
					property.IsReadOnly = true;
				}
			} else if (selectedItem is EntitySchema) {
				object schemaPropertyValue = ReflectionUtilities.GetPropertyValue(Schema, property.Name);
				// Schema properties not editable when inherited become read-only as soon as the
				// value is not equal to the descriptor default.
				if (!property.AllowEditInherited && !Equals(property.DefValue, schemaPropertyValue)) {
					property.IsReadOnly = true;
				}
			} else if (selectedItem is EntitySchemaIndex && ((EntitySchemaIndex)selectedItem).IsInherited
					&& Schema.DBInheritanceType == EntitySchemaDBInheritanceType.OneToOneParentAssociation) {
				property.IsReadOnly = true;
			}
		}

		/// <summary>
		/// Fills the extra parameters a property's values provider sends with its lookup requests.
		/// The schema UId is always set, and columns add their data type. Each provider type then
		/// adds filters on allowed data value types and virtual columns. These filters are added
		/// only when their key is not yet present, so a repeated selection does not add them again.
		/// </summary>
		private void SetValuesProviderParameters(object selectedItem, DesignModePropertyDescriptor property) {
			var valuesProvider = property.ValuesProvider;
			Dictionary<string, string> extraParameters = valuesProvider.ExtraParameters;
			extraParameters["SchemaId"] = Schema.UId.ToString();
			var column = selectedItem as EntitySchemaColumn;
			if (column != null) {
				extraParameters["dataValueTypeId"] = column.DataValueTypeUId.ToString();
				// Inherited columns also pass the group and the name of their current data type.
				if (column.IsInherited) {
					extraParameters["DataValueGroupName"] =
						UserConnection.DataValueTypeManager.GetGroupNameByType(column.DataValueType);
					extraParameters["DataValueTypeName"] = column.DataValueType.Name;
				}
			}
			// This provider reads the selected column's value list schema, so it applies only when
			// a column is selected.
			if (valuesProvider is ControlEntitySchemaColumnDefProvider) {
				extraParameters["valueListSchemaUId"] = column.ReferenceValueListSchemaUId.ToString();
			}
			if (valuesProvider is EntitySchemaPrimaryColumnProvider
					|| valuesProvider is EntitySchemaOneToOneParentAssociationColumnProvider) {
				if (!extraParameters.ContainsKey("FilteredTypes")) {
					extraParameters.Add("FilteredTypes", "Guid");
					extraParameters.Add("IncludeVirtual", "False");
				}
			} else if (valuesProvider is EntitySchemaIndexColumnsProvider) {
				if (!extraParameters.ContainsKey("IncludeVirtual")) {
					extraParameters.Add("IncludeVirtual", "False");
				}
			} else if (valuesProvider is EntitySchemaHierarchyColumnProvider) {
				if (!extraParameters.ContainsKey("IncludeVirtual")) {
					extraParameters.Add("FilteredTypes", "Lookup");
					extraParameters.Add("IncludeVirtual", "False");
				}
			} else if (valuesProvider is EntitySchemaPrimaryDisplayColumnProvider) {
				if (!extraParameters.ContainsKey("IncludeVirtual")) {
					extraParameters.Add("FilteredTypes", "Text,ShortText,MediumText,LongText");
					extraParameters.Add("IncludeVirtual", "False");
				}
			} else if (valuesProvider is EntitySchemaPrimaryImageColumnProvider) {
				if (!extraParameters.ContainsKey("IncludeVirtual")) {
					extraParameters.Add("FilteredTypes", "Image,Binary,ImageLookup");
					extraParameters.Add("IncludeVirtual", "False");
				}
			} else if (valuesProvider is EntitySchemaManagerUIdValuesProvider
					|| valuesProvider is DesignModeManagerExceptedUIdValuesProvider) {
				// Schema manager pickers are scoped by the schema's package UId.
				extraParameters["PackageUId"] = Schema.PackageUId.ToString();
			}
		}

		/// <summary>
		/// Computes the add, remove and move flags sent to OnSelectedItem subscribers; every flag
		/// starts true except for the root schema. Columns from a foreign package take their rights
		/// from the ForeignPackageEditMode bits of the Columns descriptor. For items not from a
		/// foreign package, move up is allowed when upIndex is above 0, and move down when
		/// downIndex is below count - 1.
		/// </summary>
		private void SetItemEventArgs(object selectedItem, string selectedItemUId, Guid parentUId,
				EntitySchemaItemEventArgs eventArgs) {
			eventArgs.CanMoveUpItem = eventArgs.CanMoveDownItem = eventArgs.CanAddItem = eventArgs.CanRemoveItem =
				selectedItemUId != Schema.UId.ToString();
			int upIndex = -1;
			int downIndex = -1;
			int count = 0;
			bool isForeignPackageItem = GetIsMetaItemCreatedInForeignPackage((MetaItem)selectedItem);
			if (selectedItem is EntitySchemaColumn) {
				var column = (EntitySchemaColumn)selectedItem;
				DesignModePropertyDescriptor columnsDescriptor = DesignItemDescriptor.Properties.GetByName("Columns");
				if (isForeignPackageItem) {
					ForeignPackageEditMode editMode = columnsDescriptor.ForeignPackageEditMode;
					eventArgs.CanRemoveItem =
						(editMode & ForeignPackageEditMode.AllowRemove) == ForeignPackageEditMode.AllowRemove;
					eventArgs.CanAddItem =
						(editMode & ForeignPackageEditMode.AllowAdd) == ForeignPackageEditMode.AllowAdd;
					eventArgs.CanMoveDownItem = eventArgs.CanMoveUpItem =
						(editMode & ForeignPackageEditMode.AllowMove) == ForeignPackageEditMode.AllowMove;
				} else if (!column.IsInherited) {
					upIndex = Schema.Columns.IndexOf(column);
					downIndex = upIndex;
					if (upIndex < 1 || Schema.Columns[upIndex - 1].IsInherited) {
						upIndex = 0;
					}
					count = Schema.Columns.Count;
					if (downIndex < count - 1 && Schema.Columns[downIndex + 1].IsInherited) {
						downIndex = count - 1;
					}
				} else {
					eventArgs.CanRemoveItem = false;
					eventArgs.CanAddItem = false;
				}
			}
			// Indexes and index columns move within their own collection: up unless first, down
			// unless last.
			if (selectedItem is EntitySchemaIndex) {
				upIndex = Schema.Indexes.IndexOf(selectedItem as EntitySchemaIndex);
				downIndex = upIndex;
				count = Schema.Indexes.Count;
			}
			if (selectedItem is EntitySchemaIndexColumn) {
				EntitySchemaIndex index = Schema.Indexes.FindByUId(parentUId);
				upIndex = index.Columns.IndexOf(selectedItem as EntitySchemaIndexColumn);
				downIndex = upIndex;
				count = index.Columns.Count;
			}
			if (!isForeignPackageItem) {
				eventArgs.CanMoveUpItem = upIndex > 0;
				eventArgs.CanMoveDownItem = downIndex < count - 1;
			}
		}

		/// <summary>
		/// Handles a tree selection. A null item, such as a group node, gets an empty response and
		/// a cleared property grid. Otherwise, when the client asks for the type descriptor, each
		/// property is made read-only where needed and its values provider gets its parameters
		/// before the descriptor is serialized. Subscribers are notified in the finally block, then
		/// the selection response is queued and the item's values are loaded into the property
		/// grid.
		/// </summary>
		private void OnSelectionChanged(object sender, AjaxEventArgs e) {
			string selectedItemUId = e.ExtraParameters["selectedItemId"];
			string usageTypeName = e.ExtraParameters["usageType"] ?? string.Empty;
			// Only the token availiable, compared without regard to case, adds Use to the Advanced
			// usage type; any other value, or none, gives Advanced alone.
			DesignModeUsageType usageType = usageTypeName.Equals("availiable", StringComparison.InvariantCultureIgnoreCase)
				? DesignModeUsageType.Advanced | DesignModeUsageType.Use
				: DesignModeUsageType.Advanced;
			Guid parentUId;
			object selectedItem = FindItemByUId(selectedItemUId, out parentUId);
			DesignModeClassDescriptor classDescriptor;
			string descriptorJson = Json.Serialize(null);
			string className;
			var eventArgs = new EntitySchemaItemEventArgs();
			try {
				if (selectedItem == null) {
					eventArgs.CanMoveUpItem = false;
					eventArgs.CanMoveDownItem = false;
					eventArgs.CanRemoveItem = false;
					ScriptManager.AddScript("{0}.onSelectionChangedResponse('{1}', '{2}', {3});",
						new object[] { ClientID, selectedItemUId, null, descriptorJson });
					PropertyDataSource.Clear();
					return;
				}
				Type itemType = selectedItem.GetType();
				// requireTypeDescriptor must be true or false as text; bool.Parse throws for
				// anything else, including a missing value.
				bool requireTypeDescriptor = bool.Parse(e.ExtraParameters["requireTypeDescriptor"]);
				classDescriptor = GetClassDescriptor(itemType, usageType, selectedItem as IMetaItem);
				if (requireTypeDescriptor) {
					foreach (DesignModePropertyDescriptor property in classDescriptor.Properties) {
						if (!property.IsReadOnly) {
							SetPropertyReadOnly(selectedItem, selectedItemUId, property);
						}
						if (property.ValuesProvider != null) {
							SetValuesProviderParameters(selectedItem, property);
						}
					}
					descriptorJson = Json.Serialize(classDescriptor, new DesignModeClassDescriptorJsonConverter(UserConnection));
				}
				if (_selectedItem != null) {
					SetItemEventArgs(selectedItem, selectedItemUId, parentUId, eventArgs);
				}
				className = classDescriptor.ClassType.Name;
			} finally {
				if (_selectedItem != null) {
					_selectedItem(this, eventArgs);
				}
			}
			ScriptManager.AddScript("{0}.onSelectionChangedResponse('{1}', '{2}', {3});",
				new object[] { ClientID, selectedItemUId, className, descriptorJson });
			LoadPropertyValues(selectedItem, classDescriptor);
		}

		/// <summary>
		/// Adds a column of the given type name to the schema, adds its row under the Columns node
		/// and reloads the rows. Lookup columns are indexed, and ImageLookup columns reference
		/// SysImage when it exists, matching what ChangeProperty does when a data type changes to
		/// these.
		/// </summary>
		private EntitySchemaColumn AddEntitySchemaColumn(string typeName) {
			EntitySchemaColumn column = Schema.AddColumn(typeName);
			if (column.DataValueType.IsLookup) {
				column.IsIndexed = true;
				if (column.DataValueType.Name == "ImageLookup") {
					SetImageLookupColumnReferenceSchemaUId(column);
				}
			}
			string columnsUId = MetaUtilities.GetObjectPropertyUId(Schema, "Columns").ToString();
			SchemaDataSource.Add(GetNodeRow(column, columnsUId));
			SchemaDataSource.LoadRows(null);
			return column;
		}

		/// <summary>
		/// Creates an index with a fresh UId and IsAutoName off, appends it to Schema.Indexes and
		/// adds its row under the Indexes node.
		/// </summary>
		private EntitySchemaIndex AddEntitySchemaIndex() {
			EntitySchemaIndexCollection indexes = Schema.Indexes;
			var index = new EntitySchemaIndex {
				UId = Guid.NewGuid(),
				IsAutoName = false
			};
			indexes.Add(index);
			string indexesUId = MetaUtilities.GetObjectPropertyUId(Schema, "Indexes").ToString();
			SchemaDataSource.Add(GetNodeRow(index, indexesUId));
			SchemaDataSource.LoadRows(null);
			return index;
		}

		/// <summary>
		/// Adds a new index column to the index with the given UId, or returns null when no such
		/// index exists. Its name is the index name plus IndexColumn, made unique within the index
		/// by GenerateItemUniqueName.
		/// </summary>
		private EntitySchemaIndexColumn AddEntitySchemaIndexColumn(Guid indexId) {
			EntitySchemaIndexCollection indexes = Schema.Indexes;
			EntitySchemaIndex index = indexes.FindByUId(indexId);
			if (index == null) {
				return null;
			}
			var indexColumn = new EntitySchemaIndexColumn {
				UId = Guid.NewGuid(),
				Name = index.Columns.GenerateItemUniqueName(index.Name + "IndexColumn")
			};
			index.Columns.Add(indexColumn);
			SchemaDataSource.Add(GetNodeRow(indexColumn, indexId.ToString()));
			SchemaDataSource.LoadRows(null);
			return indexColumn;
		}

		/// <summary>
		/// Lists the column properties that stay editable on inherited columns when extend-parent
		/// edit mode is on; GetClassDescriptor makes all other properties of an inherited column
		/// read-only.
		/// </summary>
		private bool CanEditInheritedColumnProperty(string propertyName) {
			switch (propertyName) {
				case "Caption":
				case "DataValueType":
				case "DefValue":
				case "IsValueCloneable":
				case "RequirementType":
				case "UsageType":
				case "IsTrackChangesInDB":
				case "IsLocalizable":
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Points a column at the SysImage schema, found by name through the entity schema manager.
		/// When no such schema is found, the reference is left unchanged.
		/// </summary>
		private void SetImageLookupColumnReferenceSchemaUId(EntitySchemaColumn column) {
			var sysImageSchemaItem = UserConnection.EntitySchemaManager.FindItemByName("SysImage");
			if (sysImageSchemaItem != null) {
				column.ReferenceSchemaUId = sysImageSchemaItem.UId;
			}
		}

		#endregion

		#region Methods: Protected

		/// <inheritdoc />
		protected override void InitializeSchemaDataSourceColumns() {
			// Extends the tree row structure with the hidden IsInherited boolean that the
			// GetNodeRow overloads fill, then marks the structure as initialized.
			base.InitializeSchemaDataSourceColumns();
			DataValueTypeManager dataValueTypeManager =
				(DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			DataSourceStructure dss = SchemaDataSource.DefStructure;
			var isInheritedColumn = new DataSourceStructureColumn {
				Name = "IsInherited",
				ValueColumnName = "IsInherited",
				DataValueType = dataValueTypeManager.GetInstanceByName("Boolean"),
				Caption = "Унаследовано",
				IsVisible = false
			};
			dss.AddColumn(isInheritedColumn);
			_isSchemaDataSourceDefStructureInitialized = true;
		}

		/// <inheritdoc />
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// The client script include is registered only on full page loads, not on AJAX
			// requests.
			if (Ext.IsAjaxRequest) {
				return;
			}
			ScriptManager.RegisterClientScriptIncludeInternal(typeof(PageSchemaDesignModeManager), "rm=Norlelia.UI.WebControls&r=schemadesignmodemanager.js");
		}

		/// <inheritdoc />
		protected override void InitializeInternalAjaxEvents() {
			// Subscribes each AJAX event to its handler and declares the client parameters it
			// sends. The first argument of each Parameter is the key the handler reads from
			// ExtraParameters; for example, ItemMove reads targetId, itemId and data.
			base.InitializeInternalAjaxEvents();
			AjaxEvents.PropertyChanged.Event += OnPropertyChanged;
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("data", "itemId", ParameterMode.Raw));
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("propertyName", "propertyName", ParameterMode.Raw));
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("propertyValue", "propertyValue", ParameterMode.Raw));
			AjaxEvents.ItemMove.Event += OnItemMove;
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("targetId", "parentId", ParameterMode.Raw));
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("data", "position", ParameterMode.Raw));
			AjaxEvents.ItemRemove.Event += OnItemRemove;
			AjaxEvents.ItemRemove.ExtraParameters.Add(new Parameter("Ids", "itemId", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.Event += OnItemsAdd;
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("parentId", "parentId", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("data", "data", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("position", "position", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.Event += OnSelectionChanged;
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("selectedItemId", "selectedItemId", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("requireTypeDescriptor", "requireTypeDescriptor", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("usageType", "usageType", ParameterMode.Raw));
		}

		/// <inheritdoc />
		protected override void OnSettingChanged(object sender, AjaxEventArgs e) {
			// Copies the boolean settings sent by the client into the first settings row, then
			// runs the base handling. Each entry of changedSettingsList has a column and a value,
			// and unknown columns are ignored. Values go through Convert.ToBoolean, which accepts
			// only True or False text in any case.
			var row = SettingsDataSource.Rows[0];
			var values = (JArray)Json.Deserialize(e.ExtraParameters["changedSettingsList"]);
			for (int i = 0; i < values.Count; i++) {
				var columnName = values[i].Value<string>("column").Trim(new[] { '"' });
				var stringValue = values[i].Value<string>("value").Trim(new[] { '"' });
				bool value;
				switch (columnName) {
					case "ShowIndexes":
					case "ShowSystemColumns":
					case "ShowObjectCode":
					case "ShowSqlText":
					case "ShowSkipReason":
					case "ShowWarnings":
					case "ShowAllActions":
					case "AllowCreateSystemColumns":
					case "ShowAdvancedColumnTypes":
						value = Convert.ToBoolean(stringValue, CultureInfo.InvariantCulture);
						row.SetColumnValue(columnName, value);
						break;
				}
			}
			base.OnSettingChanged(sender, e);
		}

		/// <inheritdoc />
		protected override bool ApplySettings(ref SettingEventArgs args) {
			// Applies the changed boolean columns of each settings row to Settings. A setting
			// counts as changed, sets result to true and is recorded in args.ChangedSettings only
			// when its value differs from the current one. Non-boolean values and unknown columns
			// are skipped. result also stays true when the base call reported a change.
			bool result = base.ApplySettings(ref args);
			foreach (var row in SettingsDataSource.Rows) {
				foreach (var columnValue in row.GetChangedColumnValues()) {
					var isBool = columnValue.Value is bool;
					if (isBool) {
						var value = Convert.ToBoolean(columnValue.Value);
						var columnName = columnValue.Name;
						switch (columnName)
						{
							case "ShowIndexes":
								bool showIndexes = value;
								if (Settings.ShowIndexes != showIndexes) {
									// ShowIndexes decides whether CreateEntitySchemaTree adds the
									// index nodes on the next rebuild.
									Settings.ShowIndexes = showIndexes;
									result = true;
									args.ChangedSettings.Add(columnName, showIndexes);
								}
								break;
							case "ShowSystemColumns":
								bool showSystemColumns = value;
								if (Settings.ShowSystemColumns != showSystemColumns) {
									// ShowSystemColumns is the flag AddColumnNodeRow checks before
									// skipping non-General columns.
									Settings.ShowSystemColumns = showSystemColumns;
									result = true;
									args.ChangedSettings.Add(columnName, showSystemColumns);
								}
								break;
							case "ShowObjectCode":
								bool showObjectCode = value;
								if (Settings.ShowObjectCode != showObjectCode) {
									Settings.ShowObjectCode = showObjectCode;
									result = true;
									args.ChangedSettings.Add(columnName, showObjectCode);
								}
								break;
							case "ShowSqlText":
								bool showSqlText = value;
								if (Settings.ShowSqlText != showSqlText) {
									Settings.ShowSqlText = showSqlText;
									result = true;
									args.ChangedSettings.Add(columnName, showSqlText);
								}
								break;
							case "ShowSkipReason":
								bool showSkipReason = value;
								if (Settings.ShowSkipReason != showSkipReason) {
									Settings.ShowSkipReason = showSkipReason;
									result = true;
									args.ChangedSettings.Add(columnName, showSkipReason);
								}
								break;
							case "ShowWarnings":
								bool showWarnings = value;
								if (Settings.ShowWarnings != showWarnings) {
									Settings.ShowWarnings = showWarnings;
									result = true;
									args.ChangedSettings.Add(columnName, showWarnings);
								}
								break;
							case "ShowAllActions":
								bool showAllActions = value;
								if (Settings.ShowAllActions != showAllActions) {
									Settings.ShowAllActions = showAllActions;
									result = true;
									args.ChangedSettings.Add(columnName, showAllActions);
								}
								break;
							case "AllowCreateSystemColumns":
								bool allowCreateSystemColumns = value;
								if (Settings.AllowCreateSystemColumns != allowCreateSystemColumns) {
									// AllowCreateSystemColumns gates edits of the IsSystem column
									// property in ChangeProperty.
									Settings.AllowCreateSystemColumns = allowCreateSystemColumns;
									result = true;
									args.ChangedSettings.Add(columnName, allowCreateSystemColumns);
								}
								break;
							case "ShowAdvancedColumnTypes":
								bool showAdvancedColumnTypes = value;
								if (Settings.ShowAdvancedColumnTypes != showAdvancedColumnTypes) {
									Settings.ShowAdvancedColumnTypes = showAdvancedColumnTypes;
									result = true;
									args.ChangedSettings.Add(columnName, showAdvancedColumnTypes);
								}
								break;
						}
					}
				}
			}
			return result;
		}

		/// <inheritdoc />
		protected override void SetPropertyDataSourceStructure(DesignModeClassDescriptor descriptor, IEnumerable<string> skipPropertiesNames) {
			// Rebuilds the property grid's structure for one descriptor. It has a hidden UId key
			// and one column per non-skipped property: a lookup column when the property has a
			// values provider, otherwise a column typed from the CLR property type. Each
			// non-skipped event adds a text column plus a boolean column with the _Handled suffix.
			// UId is the primary column and Caption the display column.
			DataSourceStructure dss = PropertyDataSource.DefStructure;
			dss.Columns.Clear();
			DataValueTypeManager dataValueTypeManager =
				(DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			var uIdColumn = new DataSourceStructureColumn {
				Name = "UId",
				DataValueType = dataValueTypeManager.GetInstanceByName("Guid"),
				Caption = "Идентификатор",
				IsVisible = false
			};
			dss.AddColumn(uIdColumn);
			foreach (var property in descriptor.Properties) {
				if (GetIsPropertyNameInSkipped(property.Name, skipPropertiesNames)) {
					continue;
				}
				if (property.ValuesProvider != null) {
					AddPropertyLookupColumn(dss, property, dataValueTypeManager);
				} else {
					var dataValueType = dataValueTypeManager.GetDataValueTypeByValueType(property.PropertyInfo.PropertyType);
					var column = new DataSourceStructureColumn {
						Name = property.Name,
						DataValueType = dataValueType,
						Caption = property.Caption
					};
					dss.AddColumn(column);
				}
			}
			var textType = dataValueTypeManager.GetInstanceByName("Text");
			var booleanType = dataValueTypeManager.GetInstanceByName("Boolean");
			foreach (var eventDescriptor in descriptor.Events) {
				if (GetIsPropertyNameInSkipped(eventDescriptor.Name, skipPropertiesNames)) {
					continue;
				}
				DataSourceStructureColumn column = new DataSourceStructureColumn {
					Name = eventDescriptor.Name,
					DataValueType = textType,
					Caption = eventDescriptor.Caption
				};
				dss.AddColumn(column);
				column = new DataSourceStructureColumn {
					Name = eventDescriptor.Name + "_Handled",
					DataValueType = booleanType,
					Caption = eventDescriptor.Caption
				};
				dss.AddColumn(column);
			}
			dss.PrimaryColumnName = "UId";
			dss.PrimaryDisplayColumnName = "Caption";
			// The data source gets no schema, so its columns are only those defined above.
			PropertyDataSource.Schema = null;
		}

		/// <inheritdoc />
		protected override void UpdatePropertyDataSourceEventsStructure(object sourceObject, DesignModeClassDescriptor descriptor, IEnumerable<string> skipPropertiesNames, Entity row) {
			// Fills the event columns of a property grid row. When the event is handled by the
			// events process, the text column gets the item's name followed by the event name;
			// otherwise it gets an empty string. The _Handled column gets the flag as JSON.
			// Example: a handled event named Saved on a schema named Account shows AccountSaved.
			foreach (var eventDescriptor in descriptor.Events) {
				if (GetIsPropertyNameInSkipped(eventDescriptor.Name, skipPropertiesNames)) {
					continue;
				}
				var schemaEvents = ReflectionUtilities.GetPropertyValue(sourceObject, "Events") as EntitySchemaEvents;
				if (schemaEvents != null) {
					var schemaEvent = ReflectionUtilities.GetPropertyValue(schemaEvents, eventDescriptor.Name) as EntitySchemaEvent;
					if (schemaEvent != null) {
						var eventValue = string.Empty;
						if (schemaEvent.IsProcessEventHandler) {
							eventValue = ReflectionUtilities.GetPropertyValue(sourceObject, "Name").ToString() + eventDescriptor.Name;
						}
						row.SetColumnValue(eventDescriptor.Name, eventValue);
						row.SetColumnValue(eventDescriptor.Name + "_Handled", Json.Serialize(schemaEvent.IsProcessEventHandler));
					}
				}
			}
		}
		#endregion

		#region Methods: Public

		/// <inheritdoc />
		public override void Initialize() {
			// On a full page request, the tree structure is initialized and the property data
			// source is set to call the client's onPropertyDataSourceDataChanged on data changes;
			// AJAX requests skip both.
			base.Initialize();
			if (Ext.IsAjaxRequest) {
				return;
			}
			InitializeSchemaDataSourceDefStructure();
			PropertyDataSource.AjaxEvents.DataChanged.OnClientEvent = ClientID + ".onPropertyDataSourceDataChanged(row, columnName);";
		}

		/// <inheritdoc />
		public override DesignModeClassDescriptor GetClassDescriptor(Type type, DesignModeUsageType usageType, IMetaItem item) {
			// Returns the base descriptor unchanged unless extend-parent edit mode is on. With it
			// on, schema identity and inheritance properties become read-only and a parent schema
			// becomes required. For an inherited column, only the properties in
			// CanEditInheritedColumnProperty stay editable. For indexes and index columns, every
			// property follows IsInherited. These are plain assignments, so every property of an
			// own column, index or index column is made editable here.
			DesignModeClassDescriptor classDescriptor = base.GetClassDescriptor(type, usageType, item);
			if (!UseExtendParentEditMode) {
				return classDescriptor;
			}
			if (item is EntitySchema) {
				foreach (DesignModePropertyDescriptor property in classDescriptor.Properties) {
					switch (property.Name) {
						case "Name":
						case "TrackChangesSchemaName":
						case "RightSchemaName":
						case "DesignLocalizationSchemaName":
						case "DBInheritanceType":
						case "PrimaryColumn":
						case "IsVirtual":
							property.IsReadOnly = true;
							break;
						case "ParentSchemaUId":
							property.IsRequired = true;
							break;
						case "HierarchyColumn":
							// UseExtendParentEditMode is true at this point, so HierarchyColumn is
							// always read-only here.
							property.IsReadOnly = UseExtendParentEditMode;
							break;
					}
				}
			} else if (item is EntitySchemaColumn) {
				EntitySchemaColumn schemaColumn = (EntitySchemaColumn) item;
				foreach (var property in classDescriptor.Properties) {
					property.IsReadOnly = (schemaColumn.IsInherited && !CanEditInheritedColumnProperty(property.Name));
				}
			} else if (item is EntitySchemaIndex) {
				EntitySchemaIndex schemaIndex = (EntitySchemaIndex) item;
				foreach (var property in classDescriptor.Properties) {
					property.IsReadOnly = schemaIndex.IsInherited;
				}
			} else if (item is EntitySchemaIndexColumn) {
				EntitySchemaIndexColumn schemaIndexColumn = (EntitySchemaIndexColumn) item;
				foreach (var property in classDescriptor.Properties) {
					property.IsReadOnly = schemaIndexColumn.IsInherited;
				}
			}
			return classDescriptor;
		}

		/// <summary>
		/// Редактирует индекс сущности.
		/// </summary>
		/// <param name="indexId">Идентификатор индекса сущности.</param>
		public void EditEntitySchemaIndex(Guid indexId) {
			// Refreshes the tree row of an index and reloads the rows; unknown UIds are ignored.
			// The rows of the index's columns are not rebuilt.
			EntitySchemaIndex editEntitySchemaIndex = Schema.Indexes.FindByUId(indexId);
			if (editEntitySchemaIndex == null) {
				return;
			}
			var indexesUId = MetaUtilities.GetObjectPropertyUId(Schema, "Indexes").ToString();
			SchemaDataSource.Update(GetNodeRow(editEntitySchemaIndex, indexesUId));
			SchemaDataSource.LoadRows(null);
		}

		/// <summary>
		/// Добавляет в ДС узел индекса сущности.
		/// </summary>
		/// <param name="index">Индекс сущности.</param>
		public void CreateEntitySchemaIndexNodeRow(EntitySchemaIndex index) {
			// Adds an index row under the Indexes node, then a row under it for each of its
			// columns. Rows are only added, not loaded; CreateEntitySchemaTree loads them at its
			// end.
			string indexUId = index.UId.ToString();
			string indexesUId = MetaUtilities.GetObjectPropertyUId(Schema, "Indexes").ToString();
			Entity indexRow = GetNodeRow(index, indexesUId);
			SchemaDataSource.Add(indexRow);
			foreach (var indexColumn in index.Columns) {
				SchemaDataSource.Add(GetNodeRow(indexColumn, indexUId));
			}
		}

		/// <inheritdoc />
		public void InitializeSchemaDataSource(DataSourceRequest request, bool recreateStructure = true) {
			// Recreates the row structure unless told not to, then rebuilds the whole tree for the
			// request.
			if (recreateStructure) {
				InitializeSchemaDataSourceDefStructure();
			}
			CreateEntitySchemaTree(request);
		}

		#endregion

	}

	#endregion
}
