namespace Norlelia.UI.WebControls.Controls {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Drawing.Design;
	using System.Linq;
	using System.Reflection;
	using System.Web.UI;
	using System.Web.UI.Design;
	using System.Web.UI.WebControls;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;
	using Norlelia.UI;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	/// <summary>
	/// Structure explorer specialised for schemas; it overrides the base data source layouts, row
	/// configs and load handlers, and adds the schema-specific tree and item builders below.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.StructureExplorer")]
	public class SchemaStructureExplorer : StructureExplorer
	{
		#region Fields: Private

		/// <summary>
		/// Matched against DataValueType.Name and the DataValueTypeName row value; a selected tree
		/// row of this type gets an empty items list in UpdateStructureItemsGrid.
		/// </summary>
		private const string EntityCollectionDataValueTypeName = "EntityCollectionDataValueType";
		/// <summary>
		/// Used both as a data value type name for icon selection and as the type name written into
		/// localizable string item rows.
		/// </summary>
		private const string LocalizableStringDataValueTypeName = "LocalizableStringDataValueType";
		/// <summary>
		/// SchemaUId of the user task that opens a page; CheckIsOpenPageUserTask compares task
		/// SchemaUIds against it.
		/// </summary>
		private static readonly Guid _openPageUserTaskSchemaUId = new Guid("b7042ef4-f468-443e-b3ea-39ebbda1c828");
		/// <summary>
		/// SchemaUId of the read data user task; such tasks only expose their result parameters.
		/// </summary>
		private static readonly Guid _readDataUserTaskSchemaUId = new Guid("cb455b6f-78ff-4b1e-b241-c2bbc0b37e9f");
		/// <summary>
		/// SchemaUId of the user task that reads entity collection items; it is handled like the
		/// read data task.
		/// </summary>
		private static readonly Guid _readEntityCollectionItemsUserTaskSchemaUId = 
			new Guid("d83279bf-fb3f-4b19-9cbe-23c4742e0533");
		/// <summary>
		/// Key looked up in IncludedDataValueTypes to decide whether process localizable strings
		/// are listed as items.
		/// </summary>
		private static readonly Guid _localizableStringDataValueTypeUId =
			new Guid("{95C6E6C4-2CC8-46BE-A1CB-96F942655F86}");
		/// <summary>
		/// UId of the ViewSysPageSchemaInSolution process element open page parameter type.
		/// </summary>
		private static readonly Guid _viewSysPageSchemaInSolutionId = new Guid("78c51e00-4ed6-43d1-be52-5db27687202f");
		/// <summary>
		/// User task schema UIds whose process elements and parameters are skipped; callers add to
		/// it through IgnoredUserTaskSchemas, since the collection itself has no setter.
		/// </summary>
		private readonly Collection<Guid> _ignoredUserTaskSchemas = 
			new Collection<Guid>();

		#endregion

		#region Properties: Private

		private static Guid OpenPageUserTaskSchemaUId {
			get {
				return _openPageUserTaskSchemaUId;
			}
		}

		private static Guid ReadDataUserTaskSchemaUId {
			get {
				return _readDataUserTaskSchemaUId;
			}
		}

		private static Guid ReadEntityCollectionItemsUserTaskSchemaUId {
			get {
				return _readEntityCollectionItemsUserTaskSchemaUId;
			}
		}

		private static Guid LocalizableStringDataValueTypeUId {
			get {
				return _localizableStringDataValueTypeUId;
			}
		}

		#endregion

		#region Constructors: Public

		public SchemaStructureExplorer(WebControl parentControl, string key, bool isMultiSelect, bool isRootMode) :
			base(parentControl, key, isMultiSelect, isRootMode, string.Empty, false, false) {
		}

		#endregion

		#region Properties: Protected

		protected override string SearchFieldEmptyText {
			get {
				return new LocalizableString("Norlelia.UI.WebControls", "SearchEmptyText.Caption");
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Compared with ReferenceSchemaUId of lookup parameters to find parameters that name a
		/// page, whose events process schema can then be browsed under the parameter.
		/// </summary>
		public static Guid ViewSysPageSchemaInSolutionId {
			get {
				return _viewSysPageSchemaInSolutionId;
			}
		}

		public override string XTypeName {
			get {
				return "structureexplorer";
			}
		}
		
		/// <summary>
		/// Process element or parameter UId that the tree and item builders skip; it keeps its
		/// value for later expand and selection requests until it is set again.
		/// </summary>
		public Guid IgnoredSchemaElementUId { get; set; }

		public Collection<Guid> IgnoredUserTaskSchemas {
			get {
				return _ignoredUserTaskSchemas;
			}
		}
		
		public bool IsInputSchemaParameterMode { get; set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Builds a root-level tree row for a whole schema: HasChildElements comes from
		/// GetSchemaItemsCount, and ParentId is Guid.Empty so GetStructureTreeConfig shows it
		/// expanded. Process schemas show caption and name together, e.g. caption "Order flow" with
		/// name "OrderFlow" gives "Order flow [OrderFlow]"; other schemas fall back to the name
		/// only when the caption is empty. Callers such as BuildStructureTree and
		/// AddPageSchemaStructureTreeItems overwrite SchemaUId, ParentId or the embedded flag
		/// afterwards.
		/// </summary>
		private Entity GetSchemaInfo(Schema schema) {
			var schemaItemsCount = GetSchemaItemsCount(schema);
			bool hasElements = schemaItemsCount > 0;
			var caption = LocalizableString.IsNullOrEmpty(schema.Caption) ?  schema.Name :
				(string)schema.Caption;
			if (schema is ProcessSchema) {
				caption = schema.Caption + " [" + schema.Name + "]";
			}
			var result = GetSchemaItemInfo(schema.UId, schema.UId.ToString(), schema.Name, caption, schema.GetType().Name);
			result.SetColumnValue("HasChildElements", hasElements);
			result.SetColumnValue("SchemaUId", schema.UId);
			result.SetColumnValue("IsEmbeddedEventsProcessSchema", false);
			result.SetColumnValue("ParentId", Guid.Empty);
			return result;
		}

		/// <summary>
		/// A page container that points at another page schema gets that schema's caption appended,
		/// e.g. "Container1 [Contact page]", so the embedded page is visible before expanding it.
		/// </summary>
		private Entity GetPageSchemaItemInfo(IDesignItem item) {
			string caption = LocalizableString.IsNullOrEmpty(item.Caption) ? item.Name : item.Caption.Value;
			var pageContainer = item as PageContainer;
			if (pageContainer != null && !pageContainer.PageSchemaUId.Equals(Guid.Empty)) {
				var pageSchema = (PageSchema)SchemaManager.GetInstanceByUId(pageContainer.PageSchemaUId);
				caption = string.Format("{0} [{1}]", caption, pageSchema.Caption.Value);
			}
			return GetSchemaItemInfo(item.UId, item.UId.ToString(), item.Name, caption, item.GetType().Name);
		}

		/// <summary>
		/// The TypeName becomes the lower-cased data value type name plus "column", e.g.
		/// "TextDataValueType" gives "textdatavaluetypecolumn", which GetStructureTreeConfig turns
		/// into the icon "textdatavaluetypecolumn.png".
		/// </summary>
		private Entity GetEntitySchemaItemInfo(EntitySchemaColumn item) {
			var itemDataValueTypeName = item.DataValueType.Name.ToLower() + "column";
			return GetSchemaItemInfo(item.UId, item.UId.ToString(), item.Name, item.Caption, itemDataValueTypeName);
		}

		private Entity GetProcessSchemaItemInfo(ProcessSchemaBaseElement item) {
			return GetSchemaItemInfo(item.UId, item.UId.ToString(), item.Name, item.Caption, item.GetType().Name);
		}

		/// <summary>
		/// Shared builder for tree rows: Id is the item's Guid, UId its text form (callers may
		/// replace it, as with the "PageContainer." prefix), and the caption falls back to the name
		/// when the localizable caption is empty.
		/// </summary>
		private Entity GetSchemaItemInfo(Guid itemId, string itemUId, string itemName, LocalizableString itemCaption,
				string itemTypeName) {
			var caption = LocalizableString.IsNullOrEmpty(itemCaption) ? itemName : itemCaption.Value;
			var result = StructureTreeDataSource.CreateRow(true);
			result.SetColumnValue("Id", itemId);
			result.SetColumnValue("UId", itemUId);
			result.SetColumnValue("Caption", caption);
			result.SetColumnValue("TypeName", itemTypeName);
			return result;
		}

		/// <summary>
		/// Header row of an entity schema item list: UId is "Schema" for a column and "Instance"
		/// for the schema itself, and only a column has its DataValueType read (by reflection); the
		/// schema gets "Object". The Id is a fresh Guid, so item rows get new Ids on every load.
		/// </summary>
		private Entity GetEntitySchemaItemPropertyInfo(IMetaItem item, bool isEntitySchemaColumn,
				LocalizableString itemCaption) {
			var postfix = isEntitySchemaColumn ? "Schema" : "Instance";
			var itemDataValueType = isEntitySchemaColumn
				? (DataValueType)ReflectionUtilities.GetPropertyValue(item, "DataValueType")
				: null;
			var itemDataValueTypeName = "Object";
			if (itemDataValueType != null) {
				itemDataValueTypeName = itemDataValueType.Name;
			}
			return GetItemPropertyInfo(Guid.NewGuid(), postfix, item.Name, itemCaption, itemDataValueTypeName, string.Empty);
		}

		/// <summary>
		/// Item row for one design-mode property: the icon comes from the property's CLR type
		/// mapped to a data value type, while the DataValueType column receives the owning item's
		/// CLR type name. When the owner is not a design item, the meta property name gets
		/// ";Schema" appended, e.g. "Caption" becomes "Caption;Schema". Object, localizable string
		/// and unit types use "&lt;name&gt;.png"; others use "&lt;name&gt;column.png", e.g.
		/// "textdatavaluetypecolumn.png".
		/// </summary>
		private Entity GetSchemaItemPropertyInfo(object item, DesignModePropertyDescriptor descriptor,
				bool isSchemaItem) {
			var dataValueTypeManager = (Norlelia.Core.DataValueTypeManager)UserConnection.AppManagerProvider.
				GetManager("DataValueTypeManager");
			var propertyType = dataValueTypeManager.FindDataValueTypeByType(descriptor.PropertyInfo.PropertyType);
			var itemDataValueTypeName = "Object";
			if (propertyType != null) {
				itemDataValueTypeName = dataValueTypeManager.GetDataValueTypeByValueType(
					descriptor.PropertyInfo.PropertyType).Name;
			}
			string metaPropertyName = descriptor.MetaPropertyName;
			if (!isSchemaItem) {
				metaPropertyName += ";Schema";
			}
			var iconName = itemDataValueTypeName.ToLower() + "column" + ".png";
			if (itemDataValueTypeName.Equals("Object") || itemDataValueTypeName.Equals(LocalizableStringDataValueTypeName)
					|| itemDataValueTypeName.Equals("UnitDataValueType")) {
				iconName = itemDataValueTypeName.ToLower() + ".png";
			}
			return GetItemPropertyInfo(Guid.NewGuid(), metaPropertyName, descriptor.Name, descriptor.Caption,
				item.GetType().Name, iconName);
		}

		/// <summary>
		/// Header row for a page design item; its UId "Instance" stands for the item itself rather
		/// than one of its properties.
		/// </summary>
		private Entity GetPageSchemaItemPropertyInfo(IDesignItem item) {
			return GetItemPropertyInfo(Guid.NewGuid(), "Instance", item.Name, item.Caption, item.GetType().Name, string.Empty);
		}

		/// <summary>
		/// Page schema parameters get a random Guid as UId, so their UId differs on every load and
		/// cannot be matched by a meta path.
		/// </summary>
		private Entity GetPageSchemaParameterInfo(PageSchemaParameter item) {
			return GetItemPropertyInfo(Guid.NewGuid(), Guid.NewGuid().ToString(), item.Name, item.Caption,
				item.GetType().Name, string.Empty);
		}
		
		/// <summary>
		/// The parameter UId becomes the row UId; the icon follows the same Object / localizable
		/// string / unit rule as GetSchemaItemPropertyInfo.
		/// </summary>
		private Entity GetProcessSchemaParameterInfo(ProcessSchemaParameter parameter) {
			var itemDataValueTypeName = parameter.DataValueType.Name;
			var iconName = itemDataValueTypeName.ToLower() + "column" + ".png";
			if (itemDataValueTypeName.Equals("Object") || itemDataValueTypeName.Equals(LocalizableStringDataValueTypeName)
					|| itemDataValueTypeName.Equals("UnitDataValueType")) {
				iconName = itemDataValueTypeName.ToLower() + ".png";
			}
			return GetItemPropertyInfo(Guid.NewGuid(), parameter.UId.ToString(),
				parameter.Name, parameter.Caption, itemDataValueTypeName, iconName);
		}

		/// <summary>
		/// Carries the parameter's ReferenceSchemaUId into the item row so the referenced entity
		/// schema stays known for that item.
		/// </summary>
		private Entity GetEntityCollectionProcessSchemaParameterInfo(ProcessSchemaParameter parameter) {
			var result = GetProcessSchemaParameterInfo(parameter);
			result.SetColumnValue("ReferenceSchemaUId", parameter.ReferenceSchemaUId);
			return result;
		}

		/// <summary>
		/// Extra "value" row appended after a column's properties, typed as Object with UId
		/// "Instance".
		/// </summary>
		private Entity GetSchemaItemValue(IMetaItem item) {
			LocalizableString itemCaption = new LocalizableString("Norlelia.UI.WebControls",
				"SchemaStructureExplorer.ItemValue.Caption");
			return GetItemPropertyInfo(Guid.NewGuid(), "Instance", item.Name, itemCaption, "Object", string.Empty);
		}

		/// <summary>
		/// Localizable string rows use the string's UId and are typed with
		/// LocalizableStringDataValueTypeName, which gives the icon
		/// "localizablestringdatavaluetype.png".
		/// </summary>
		private Entity GetProcessSchemaLocalizableStringInfo(SchemaLocalizableString localizableString) {
			return GetItemPropertyInfo(Guid.NewGuid(), localizableString.UId.ToString(),
				localizableString.Name, localizableString.Caption, LocalizableStringDataValueTypeName, string.Empty);
		}

		/// <summary>
		/// Shared builder for item rows; an empty iconName falls back to the lower-cased type name
		/// plus ".png", e.g. "Object" gives "object.png".
		/// </summary>
		private Entity GetItemPropertyInfo(Guid itemId, string itemUId, string itemName, LocalizableString itemCaption,
				string itemDataValueTypeName, string iconName) {
			var caption = LocalizableString.IsNullOrEmpty(itemCaption) ? itemName : itemCaption.Value;
			string itemIconName = string.IsNullOrEmpty(iconName) ? itemDataValueTypeName.ToLower() + ".png" : iconName;
			var result = StructureItemsDataSource.CreateRow(true);
			result.SetColumnValue("Id", itemId);
			result.SetColumnValue("UId", itemUId);
			result.SetColumnValue("Caption", caption);
			result.SetColumnValue("DataValueType", itemDataValueTypeName);
			result.SetColumnValue("IconName", itemIconName);
			return result;
		}
		
		/// <summary>
		/// Reads a Caption property by reflection; a value that is not a LocalizableString yields
		/// null, and GetItemPropertyInfo then uses the item name.
		/// </summary>
		private LocalizableString GetItemCaption(object item) {
			return ReflectionUtilities.GetPropertyValue(item, "Caption") as LocalizableString;
		}
		
		/// <summary>
		/// Decides whether a schema's root row is expandable. For a process schema only the first
		/// parametrized base element that is not IgnoredSchemaElementUId counts: its parameter
		/// count is returned, even when it is zero and later elements have parameters, and 0 is
		/// returned when there is no such element. A page schema counts its top-level controls.
		/// </summary>
		private int GetSchemaItemsCount(Schema schema) {
			ProcessSchema processSchema = schema as ProcessSchema;
			if (processSchema != null) {
				foreach (ProcessSchemaBaseElement el in processSchema.GetBaseElements()) {
					var parametrizedItem = el as IParametrizedProcessSchemaElement;
					if (parametrizedItem != null && parametrizedItem.UId != IgnoredSchemaElementUId) {
						return parametrizedItem.Parameters.Count;
					}
				}
				return 0;
			}
			var schemaPage = schema as PageSchema;
			if (schemaPage != null) {
				return schemaPage.TopLevelControl.Controls.Count;
			} else {
				// Any schema that is neither a process nor a page is cast to
				// EntitySchema, which throws for other schema types.
				return ((EntitySchema)schema).Columns.Count;
			}
		}

		/// <summary>
		/// True when the parent's single inner property is to be flattened: there must be exactly
		/// one inner property, it must not be always visible, and its own class must have no inner
		/// properties. Flattened items list their children directly instead of showing the property
		/// as a node; a null parent or any other count gives false.
		/// </summary>
		private bool CheckForOnesInnerProperty(IDesignItem parent, DesignModeClassDescriptor descriptor) {
			if (parent == null) {
				return false;
			}
			var innerProperties = descriptor.InnerProperties;
			if (innerProperties == null || innerProperties.Count != 1) {
				return false;
			}
			var innerProperty = descriptor.InnerProperties[0];
			return !innerProperty.AlwaysVisibleInnerProperty && (innerProperty.ClassDescriptor.InnerProperties.Count == 0);
		}

		/// <summary>
		/// Sets the expandable flag of a page tree row. For a PageControl, its child controls are
		/// counted; with none and a flattened inner property, the first non-empty list among the
		/// inner property values gives the count instead; a container with a page schema adds one,
		/// e.g. an empty PageContainer with PageSchemaUId set counts 1 and is expandable.
		/// Non-flattened inner properties also make it expandable. A non-control list is expandable
		/// when non-empty, and any other item when its class has inner properties.
		/// </summary>
		private bool CheckPageControlForChildElements(IDesignItem control, DesignModeClassDescriptor descriptor) {
			var onesInnerProperty = CheckForOnesInnerProperty(control, descriptor);
			var pageControl = control as PageControl;
			if (pageControl != null) {
				int controlCount = pageControl.Controls.Count;
				if (controlCount == 0 && onesInnerProperty) {
					foreach (DesignModePropertyDescriptor prop in descriptor.InnerProperties) {
						var listItem = prop.PropertyInfo.GetValue(control, null) as IDesignItem;
						var collection = listItem as IList;
						if (collection != null && collection.Count > 0) {
							controlCount = collection.Count;
							break;
						}
					}
				}
				var pageContainer = control as PageContainer;
				if (pageContainer != null && !pageContainer.PageSchemaUId.Equals(Guid.Empty)) {
					controlCount++;
				}
				return controlCount > 0 || (descriptor.InnerProperties.Count > 0 && !onesInnerProperty);
			} else {
				var designItems = control as IList;
				if (designItems != null) {
					return designItems.Count > 0;
				}
			}
			return descriptor.InnerProperties.Count > 0;
		}

		/// <summary>
		/// When itemUId is the schema itself, only its top-level controls are added under the
		/// schema row. Otherwise the design item is expanded: first its inner property rows, then
		/// its child controls, skipping controls that FindInnerPropertyItem resolves by ID so those
		/// reached through an inner property are not added a second time.
		/// </summary>
		private void AddPageSchemaStructureTreeItems(PageSchema schema, Guid itemUId, string metaPath) {
			if (itemUId.Equals(schema.UId)) {
				foreach (PageControl control in schema.Controls) {
					var childDescriptor = GetClassDescriptor(control.GetType());
					AddStructureTreeDesignItem(schema.UId, control, schema.UId, childDescriptor, metaPath);
				}
			} else {
				var item = schema.FindDesignItemByUId(itemUId);
				var descriptor = GetClassDescriptor(item.GetType());
				AddControlInnerPropertiesRows(schema, item, descriptor, metaPath);
				if (item is PageControl) {
					foreach (PageControl control in ((PageControl)item).Controls) {
						var controlDescriptor = GetClassDescriptor(control.GetType());
						var innerPropItem = ((PageControl)item).FindInnerPropertyItem(control.ID);
						if (innerPropItem == null) {
							AddStructureTreeDesignItem(schema.UId, control, itemUId, controlDescriptor, metaPath);
						}
					}
				}
				// An embedded page schema gets its own row under the container, with UId prefixed
				// "PageContainer." and TypeName "PageSchema"; the recursive call passes the
				// embedded schema's UId as itemUId, so its top-level controls hang under that row
				// (its Id is the embedded schema's UId).
				var pageContainer = item as PageContainer;
				if (pageContainer != null && !pageContainer.PageSchemaUId.Equals(Guid.Empty)) {
					var containerSchema = (PageSchema)SchemaManager.GetInstanceByUId(pageContainer.PageSchemaUId);
					var row = GetSchemaInfo(containerSchema);
					row.SetColumnValue("UId", "PageContainer." + containerSchema.UId.ToString());
					row.SetColumnValue("TypeName", "PageSchema");
					row.SetColumnValue("ParentId", pageContainer.UId);
					StructureTreeDataSource.Add(row);
					AddPageSchemaStructureTreeItems(containerSchema, pageContainer.PageSchemaUId, metaPath);
				}
			}
		}

		/// <summary>
		/// Entity columns are always leaf rows parented to the schema row; the null data source
		/// argument is ignored because AddStructureTreeItem always writes to the tree source.
		/// </summary>
		private void AddEntitySchemaStructureTreeItems(EntitySchema schema, string metaPath) {
			foreach (EntitySchemaColumn column in schema.Columns) {
				var row = GetEntitySchemaItemInfo(column);
				row.SetColumnValue("HasChildElements", false);
				row.SetColumnValue("SchemaUId", schema.UId);
				row.SetColumnValue("IsEmbeddedEventsProcessSchema", false);
				row.SetColumnValue("ParentId", schema.UId);
				AddStructureTreeItem(null, row, metaPath);
			}
		}
		
		/// <summary>
		/// Children of process nodes: with itemUId equal to the schema, all parametrized elements
		/// are listed. Otherwise the expanded node is an element or parameter: an open page task
		/// lists its qualifying page parameters, and such a parameter lists the referenced page's
		/// events process schema. Rows take ownerSchemaUId as SchemaUId when an embedded events
		/// schema is expanded, so later requests resolve the owning schema again.
		/// </summary>
		private void AddProcessSchemaStructureTreeItems(ProcessSchema processSchema,
				Guid ownerSchemaUId, Guid itemUId, bool isEmbeddedEventsProcessSchema, string metaPath) {
			Guid itemsSchemaUId = ownerSchemaUId.Equals(Guid.Empty) ? processSchema.UId : ownerSchemaUId;
			var managerName = string.Empty;
			if (!processSchema.UId.Equals(itemUId)) {
				var parametrizedItem = processSchema.FindBaseElementByUId(itemUId) as IParametrizedProcessSchemaElement;
				var isOpenPageUserTask = CheckIsOpenPageUserTask(parametrizedItem);
				ProcessBasedSchema parametrizedItemProcessSchema;
				if (isOpenPageUserTask) {
					// A parameter qualifies when it is a lookup to a page schema with a non-None
					// source whose process-based page has an events schema with parameters or
					// parametrized elements; this test must stay the same as in
					// CheckOpenPageUserTaskHasChildElements, which sets the task's expandable
					// flag. The source value must be a Guid string, since new Guid throws on any
					// other format.
					foreach (ProcessSchemaParameter parameter in parametrizedItem.Parameters) {
						var lookupParameter = parameter.DataValueType as LookupDataValueType;
						if (lookupParameter == null) {
							continue;
						}
						if (parameter.ReferenceSchemaUId.Equals(ViewSysPageSchemaInSolutionId) &&
							(parameter.SourceValue.Source !=
							ProcessSchemaParameterValueSource.None)) {
							parametrizedItemProcessSchema =
								GetProcessBasedSchemaByUId(new Guid(parameter.SourceValue.Value));
							if (parametrizedItemProcessSchema != null &&
								parametrizedItemProcessSchema.EventsProcessSchema != null &&
								(parametrizedItemProcessSchema.EventsProcessSchema.Parameters.Count > 0 ||
								CheckSchemaHasParameterizedElements(parametrizedItemProcessSchema.EventsProcessSchema))) {
							var row = GetProcessSchemaItemInfo(parameter);
							row.SetColumnValue("HasChildElements", true);
							row.SetColumnValue("SchemaUId", itemsSchemaUId);
							row.SetColumnValue("IsEmbeddedEventsProcessSchema", isEmbeddedEventsProcessSchema);
							row.SetColumnValue("ParentId", parametrizedItem.UId);
							// Outside an embedded events schema the manager name is stored so that
							// expanding this parameter resolves its schema through the process
							// schema manager.
							if (!isEmbeddedEventsProcessSchema) {
								row.SetColumnValue("ManagerName", "ProcessSchemaManager");
							}
							AddStructureTreeItem(null, row, metaPath);
							}
						}
					}
				} else {
					var parameter = parametrizedItem as ProcessSchemaParameter;
					if (parameter != null) {
						var lookupParameter = parameter.DataValueType as LookupDataValueType;
						if (lookupParameter != null) {
							if (parameter.ReferenceSchemaUId.Equals(ViewSysPageSchemaInSolutionId) &&
								(parameter.SourceValue.Source !=
								ProcessSchemaParameterValueSource.None)) {
								parametrizedItemProcessSchema =
									GetProcessBasedSchemaByUId(new Guid(parameter.SourceValue.Value));
								// The events schema row takes the page schema's UId as SchemaUId
								// and is flagged embedded, so expanding it goes through the branch
								// of AddStructureTreeItems that swaps in EventsProcessSchema.
								if (parametrizedItemProcessSchema != null && parametrizedItemProcessSchema.EventsProcessSchema!= null) {
									var row = GetSchemaInfo(parametrizedItemProcessSchema.EventsProcessSchema);
									row.SetColumnValue("SchemaUId", parametrizedItemProcessSchema.UId);
									row.SetColumnValue("ParentId", parameter.UId);
									row.SetColumnValue("IsEmbeddedEventsProcessSchema", true);
									StructureTreeDataSource.Add(row);
									return;
								}
							}
						}
					}
				}
			} else {
				// managerName is still empty here, so element rows store an empty ManagerName and
				// later expansions keep the current manager.
				AddProcessSchemaParametrizedElements(processSchema, itemsSchemaUId, processSchema.UId,
					isEmbeddedEventsProcessSchema, managerName, metaPath);
			}
		}

		/// <summary>
		/// Leaf tree row for an entity or entity collection parameter; DataValueTypeName lets
		/// UpdateStructureItemsGrid skip entity collections and GetStructureTreeConfig choose the
		/// entity icon, and ManagerName is set only when a reference schema exists.
		/// </summary>
		private Entity GetEntitySchemaItemInfo(ProcessSchemaParameter parameter, Guid schemaUId,
				Guid referenceSchemaUId, bool isEmbeddedEventsProcessSchema, Guid containerUId,
				bool isPartOfProcessElement) {
			var result = GetProcessSchemaItemInfo(parameter);
			result.SetColumnValue("HasChildElements", false);
			result.SetColumnValue("SchemaUId", schemaUId);
			result.SetColumnValue("ReferenceSchemaUId", referenceSchemaUId);
			result.SetColumnValue("IsEmbeddedEventsProcessSchema", isEmbeddedEventsProcessSchema);
			result.SetColumnValue("ParentId", containerUId);
			result.SetColumnValue("IsPartOfProcessElement", isPartOfProcessElement);
			result.SetColumnValue("DataValueTypeName", parameter.DataValueType.Name);
			if (referenceSchemaUId.IsNotEmpty()) {
				result.SetColumnValue("ManagerName", "EntitySchemaManager");
			}
			return result;
		}

		/// <summary>
		/// Lists the elements of a process schema, then the entity and entity collection parameters
		/// of each element under that element, then the schema's own entity parameters under
		/// containerUId. Ignored element UIds and elements of ignored user task schemas are skipped
		/// completely.
		/// </summary>
		private void AddProcessSchemaParametrizedElements(ProcessSchema processSchema, Guid schemaUId, Guid containerUId,
				bool isEmbeddedEventsProcessSchema, string managerName, string metaPath) {
			bool hasParameterizedParameters = false;
			// The entity data value type UId is looked up by name so parameters can be compared by
			// DataValueTypeUId without resolving their types.
			Guid entityDataValueType = ((DataValueType)processSchema.DataValueTypeManager.
				GetItemByName("EntityDataValueType")).UId;
			foreach (IParametrizedProcessSchemaElement parametrizedItem in processSchema.GetParametrizedElements()) {
				if (parametrizedItem.UId.Equals(IgnoredSchemaElementUId)) {
					continue;
				}
				var userTask = parametrizedItem as ProcessSchemaUserTask;
				if (userTask != null && userTask.Schema != null && IgnoredUserTaskSchemas.Contains(userTask.SchemaUId)) {
					continue;
				}
				// Only elements with parameters get a row; only open page tasks can be expandable,
				// and the flag is reset after each row so one task's result does not carry over to
				// the next element.
				if (parametrizedItem.Parameters.Count > 0) {
					bool isOpenPageUserTask = CheckIsOpenPageUserTask(parametrizedItem);
					if (isOpenPageUserTask) {
						hasParameterizedParameters = CheckOpenPageUserTaskHasChildElements(parametrizedItem);
					}
					var parametrizedItemData = GetProcessSchemaItemInfo(parametrizedItem as ProcessSchemaBaseElement);
					parametrizedItemData.SetColumnValue("HasChildElements", hasParameterizedParameters);
					parametrizedItemData.SetColumnValue("SchemaUId", schemaUId);
					parametrizedItemData.SetColumnValue("IsEmbeddedEventsProcessSchema", isEmbeddedEventsProcessSchema);
					parametrizedItemData.SetColumnValue("ParentId", containerUId);
					parametrizedItemData.SetColumnValue("ManagerName", managerName);
					AddStructureTreeItem(null, parametrizedItemData, metaPath);
					hasParameterizedParameters = false;
				}
				// Read data style tasks expose only their result parameters; for other elements
				// GetUIdsResultParameters returns an empty list and the check below is not
				// applied.
				bool isReadDataUserTask = CheckIsReadDataUserTask(userTask) ||
					CheckIsReadEntityCollectionItemsUserTask(userTask);
				List<Guid> uIdsResultParameters = GetUIdsResultParameters(userTask, isReadDataUserTask);
				foreach (ProcessSchemaParameter parameter in parametrizedItem.Parameters) {
					// Element parameters become leaf rows only when they hold an entity or an
					// entity collection; other parameters are listed in the items grid instead.
					var isParameterEntityCollection = parameter.DataValueTypeUId == entityDataValueType ||
						parameter.DataValueTypeUId == DataValueType.EntityCollectionDataValueTypeUId;
					if (!isParameterEntityCollection) {
						continue;
					}
					if (isReadDataUserTask && GetIsNotParameterUIdEqualsUIdResultParameters(parameter.UId,
							uIdsResultParameters)) {
						continue;
					}
					AddParameterInfoToStructureTree(parameter, schemaUId, isEmbeddedEventsProcessSchema,
						parametrizedItem.UId, metaPath, true);
				}
			}
			foreach (ProcessSchemaParameter parameter in processSchema.Parameters) {
				if (parameter.DataValueTypeUId == entityDataValueType ||
					parameter.DataValueTypeUId == DataValueType.EntityCollectionDataValueTypeUId) {
					AddParameterInfoToStructureTree(parameter, schemaUId, isEmbeddedEventsProcessSchema, containerUId,
						metaPath, false);
				}
			}
		}

		/// <summary>
		/// Adds one entity parameter row to the tree, using the parameter's own ReferenceSchemaUId;
		/// isPartOfProcessElement separates element parameters from schema parameters.
		/// </summary>
		private void AddParameterInfoToStructureTree(ProcessSchemaParameter parameter, Guid schemaUId,
				bool isEmbeddedEventsProcessSchema, Guid containerUId, string metaPath, bool isPartOfProcessElement) {
			var childrenInfo = GetEntitySchemaItemInfo(parameter, schemaUId, parameter.ReferenceSchemaUId,
				isEmbeddedEventsProcessSchema, containerUId, isPartOfProcessElement);
			AddStructureTreeItem(null, childrenInfo, metaPath);
		}
		
		/// <summary>
		/// Returns null when the schema is not process-based; callers check for null before use.
		/// </summary>
		private ProcessBasedSchema GetProcessBasedSchemaByUId(Guid uId)
		{
			return SchemaManager.GetInstanceByUId(uId) as ProcessBasedSchema;
		}

		/// <summary>
		/// True when at least one parameter passes the same page parameter test that
		/// AddProcessSchemaStructureTreeItems applies when the task is expanded; all parameters are
		/// checked even after a match.
		/// </summary>
		private bool CheckOpenPageUserTaskHasChildElements(IParametrizedProcessSchemaElement parametrizedItem) {
			bool result = false;
			ProcessBasedSchema parametrizedItemProcessSchema;
			foreach (ProcessSchemaParameter parameter in parametrizedItem.Parameters) {
				var lookupParameter = parameter.DataValueType as LookupDataValueType;
				if (lookupParameter == null) {
					continue;
				}
				if (parameter.ReferenceSchemaUId.Equals(ViewSysPageSchemaInSolutionId) &&
					(parameter.SourceValue.Source !=
					ProcessSchemaParameterValueSource.None)) {
					parametrizedItemProcessSchema =
						GetProcessBasedSchemaByUId(new Guid(parameter.SourceValue.Value));
					if (parametrizedItemProcessSchema != null &&
						parametrizedItemProcessSchema.EventsProcessSchema != null &&
						(parametrizedItemProcessSchema.EventsProcessSchema.Parameters.Count > 0 ||
						CheckSchemaHasParameterizedElements(parametrizedItemProcessSchema.EventsProcessSchema))) {
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Adds tree rows for a page item's inner properties. Each inner property value must be an
		/// IDesignItem, otherwise UnsupportedTypeException is thrown. An item without a UId gets
		/// one first, since its UId becomes the row Id that children use as ParentId. A
		/// non-flattened property appears as one node with the property caption; a flattened one
		/// contributes its list elements directly under the parent.
		/// </summary>
		private void AddControlInnerPropertiesRows(PageSchema schema, IDesignItem parent,
			DesignModeClassDescriptor descriptor, string metaPath) {
			foreach (DesignModePropertyDescriptor prop in descriptor.InnerProperties) {
				var item = prop.PropertyInfo.GetValue(parent, null) as IDesignItem;
				if (item == null) {
					throw new UnsupportedTypeException("IDesignItem");
				}
				if (item.UId.IsEmpty()) {
					Utilities.ControlUtilities.SetDesignItemUId(item);
				}
				var childOneInnerProperty = CheckForOnesInnerProperty(item, descriptor);
				if (!childOneInnerProperty) {
					AddStructureTreeDesignItem(schema.UId, item, parent.UId, prop.ClassDescriptor, metaPath, prop.Caption);
				} else {
					var childRows = item as IEnumerable;
					if (childRows != null) {
						foreach (IDesignItem childRow in childRows) {
							var childDescriptor = GetClassDescriptor(childRow.GetType());
							AddStructureTreeDesignItem(schema.UId, childRow, parent.UId, childDescriptor, metaPath);
						}
					}
				}
			}
			// When the parent is itself a list of design items, each element is added under the
			// parent as well.
			var innerProperiesEnumerable = parent as IEnumerable;
			if (innerProperiesEnumerable != null) {
				foreach (IDesignItem pageControl in innerProperiesEnumerable) {
					var childDescriptor = GetClassDescriptor(pageControl.GetType());
					AddStructureTreeDesignItem(schema.UId, pageControl, parent.UId, childDescriptor, metaPath);
				}
			}
		}

		/// <summary>
		/// The optional caption replaces the computed one; inner property nodes pass the property
		/// caption so they read as the property rather than the item's own name.
		/// </summary>
		private void AddStructureTreeDesignItem(Guid schemaUId, IDesignItem item, Guid parentUId,
			DesignModeClassDescriptor descriptor, string metaPath, LocalizableString caption = null) {
			bool hasControlChildElements = CheckPageControlForChildElements(item, descriptor);
			var childrenInfo = GetPageSchemaItemInfo(item);
			childrenInfo.SetColumnValue("HasChildElements", hasControlChildElements);
			childrenInfo.SetColumnValue("SchemaUId", schemaUId);
			childrenInfo.SetColumnValue("IsEmbeddedEventsProcessSchema", false);
			childrenInfo.SetColumnValue("ParentId", parentUId);
			if (caption != null) {
				childrenInfo.SetColumnValue("Caption", caption);
			}
			AddStructureTreeItem(null, childrenInfo, metaPath);
		}

		/// <summary>
		/// Resolves the schema of an expanded row and dispatches to the page, entity or process
		/// builder. A non-empty manager name different from ManagerName is switched in only for the
		/// lookup and restored right after it. A design item, when found, wins over
		/// GetInstanceByUId; when neither yields an instance, ItemNotFoundException is thrown.
		/// </summary>
		private void AddStructureTreeItems(string managerName, Guid schemaUId, bool isEmbeddedEventsProcessSchema,
				Guid itemUId, string metaPath) {
			var oldManagerName = string.Empty;
			var isSchemaChanged = false;
			if (!string.IsNullOrEmpty(managerName) && ManagerName != managerName) {
				oldManagerName = ManagerName;
				isSchemaChanged = true;
				ManagerName = managerName;
			}
			var designItem = SchemaManager.FindDesignItem(UserConnection, schemaUId);
			var schemaInstance = designItem != null 
				? designItem.Instance
				: SchemaManager.GetInstanceByUId(schemaUId);
			if (isSchemaChanged) {
				ManagerName = oldManagerName;
			}
			if (schemaInstance == null) {
				throw new ItemNotFoundException();
			}
			var ownerSchemaUId = Guid.Empty;
			// For an embedded events schema the stored SchemaUId names the process-based owner;
			// the owner UId is kept as ownerSchemaUId and its EventsProcessSchema is the schema
			// actually expanded. The cast throws when the owner is not process-based.
			if (isEmbeddedEventsProcessSchema) {
				var processSchema = (ProcessBasedSchema)schemaInstance;
				ownerSchemaUId = processSchema.UId;
				schemaInstance = processSchema.EventsProcessSchema;
			}
			var pageSchema = schemaInstance as PageSchema;
			if (pageSchema != null) {
				AddPageSchemaStructureTreeItems(pageSchema, itemUId, metaPath);
			}
			var entitySchema = schemaInstance as EntitySchema;
			if (entitySchema != null) {
				AddEntitySchemaStructureTreeItems(entitySchema, metaPath);
			}
			var processSchemaInstance = schemaInstance as ProcessSchema;
			if (processSchemaInstance != null) {
				AddProcessSchemaStructureTreeItems(processSchemaInstance, ownerSchemaUId, itemUId,
					isEmbeddedEventsProcessSchema, metaPath);
			}
		}

		/// <summary>
		/// Lists the properties of a page schema or of one of its design items. A design item with
		/// properties first gets an "Instance" row, except EntityDataSourceStructure. Runtime-only
		/// properties are skipped, apart from "UId" on an item that is not a design item and
		/// "ActiveRowPrimaryColumnValue" on any item. The page schema's own parameters follow only
		/// when the schema itself is selected.
		/// </summary>
		private void AddPageSchemaStructureItems(PageSchema schema, Guid itemUId, VirtualDataSource dataSource) {
			object item;
			var addSchemaItemPropertyInfo = true;
			var isPageSchema = false;
			var isSchemaItem = false;
			if (schema.UId != itemUId) {
				item = schema.FindDesignItemByUId(itemUId);
			} else {
				item = schema;
				isPageSchema = true;
			}
			var itemDescriptor = GetClassDescriptor(item.GetType(), DesignModeUsageType.All);
			var designItem = item as IDesignItem;
			if (designItem != null) {
				if ((itemDescriptor.Properties.Count > 0) && !(designItem is EntityDataSourceStructure)) {
					var itemPropertyInfo = GetPageSchemaItemPropertyInfo(designItem);
					dataSource.Add(itemPropertyInfo);
				}
				isSchemaItem = true;
			}
			foreach (DesignModePropertyDescriptor prop in itemDescriptor.Properties) {
				if (prop.UsageType == DesignModeUsageType.Runtime) {
					addSchemaItemPropertyInfo = prop.Name == "UId" && !isSchemaItem;
					if (prop.Name == "ActiveRowPrimaryColumnValue") {
						addSchemaItemPropertyInfo = true;
					}
				}
				if (addSchemaItemPropertyInfo) {
					var row = GetSchemaItemPropertyInfo(item, prop, isSchemaItem);
					dataSource.Add(row);
				}
				// Resets the flag so the runtime filter above applies to each property on its own.
				addSchemaItemPropertyInfo = true;
			}
			if (isPageSchema) {
				foreach (PageSchemaParameter parameter in schema.Parameters) {
					var parameterRow = GetPageSchemaParameterInfo(parameter);
					dataSource.Add(parameterRow);
				}
			}
		}

		/// <summary>
		/// Lists either the schema or one of its columns: a header row, then only the UId, Name and
		/// Caption properties, and for a column an extra value row. isSchemaItem is true for a
		/// column here, yet the property rows always pass false, so their UIds carry the ";Schema"
		/// suffix.
		/// </summary>
		private void AddEntitySchemaStructureItems(EntitySchema schema, Guid itemUId, VirtualDataSource dataSource) {
			IMetaItem item;
			bool isSchemaItem = false;
			if (!schema.UId.Equals(itemUId)) {
				item = schema.Columns.FindByUId(itemUId);
				isSchemaItem = true;
			} else {
				item = schema;
			}
			var itemDescriptor = GetClassDescriptor(item.GetType(), DesignModeUsageType.All);
			var itemPropertyInfo = GetEntitySchemaItemPropertyInfo(item, isSchemaItem, GetItemCaption(item));
			dataSource.Add(itemPropertyInfo);
			foreach (DesignModePropertyDescriptor prop in itemDescriptor.Properties) {
				if (prop.Name.Equals("UId") || prop.Name.Equals("Name") || prop.Name.Equals("Caption")) {
					var row = GetSchemaItemPropertyInfo(item, prop, false);
					dataSource.Add(row);
				}
			}
			if (isSchemaItem) {
				var itemValue = GetSchemaItemValue(item);
				dataSource.Add(itemValue);
			}
		}

		/// <summary>
		/// Two types are compatible when they have the same UId, or when both are DB data value
		/// types with equal GetBaseDBType() results even if their UIds differ.
		/// </summary>
		private bool IsComplatibleDataValueType(DataValueType leftType, DataValueType rightType) {
			var leftDBDType = leftType as DBDataValueType;
			var rightDBDType = rightType as DBDataValueType;
			// если это одинаковые базовые типы, проверка свойства type не нужна
			if (leftDBDType != null && rightDBDType != null && leftDBDType.GetBaseDBType().Equals(rightDBDType.GetBaseDBType())) {
				return true;
			}
			return leftType.UId == rightType.UId;
		}

		/// <summary>
		/// Lists the parameters of a process schema or of one of its parametrized elements.
		/// Localizable strings and execution contexts are added only for the schema itself; for an
		/// element the localizable string collection stays empty and executionContexts stays null.
		/// An element UId that is missing or not parametrized adds nothing.
		/// </summary>
		private void AddProcessSchemaStructureItems(ProcessSchema schema, Guid itemUId, VirtualDataSource dataSource) {
			IParametrizedProcessSchemaElement item;
			SchemaLocalizableStringCollection localizableStrings = new SchemaLocalizableStringCollection();
			ProcessSchemaParameterCollection executionContexts;
			if (schema.UId.Equals(itemUId)) {
				item = schema;
				localizableStrings = schema.LocalizableStrings;
				executionContexts = schema.ExecutionContexts;
			} else {
				item = schema.GetBaseElementByUId(itemUId, false) as IParametrizedProcessSchemaElement;
				if (item == null) {
					return;
				}
				executionContexts = null;
			}
			var isOpenPageUserTask = CheckIsOpenPageUserTask(item);
			var userTask = item as ProcessSchemaUserTask;
			var isReadDataUserTask = CheckIsReadDataUserTask(userTask) || CheckIsReadEntityCollectionItemsUserTask(userTask);
			List<Guid> uIdsResultParameters = GetUIdsResultParameters(userTask, isReadDataUserTask);
			foreach (ProcessSchemaParameter parameter in item.Parameters) {
				Guid parameterUId = parameter.UId;
				if (parameterUId.Equals(IgnoredSchemaElementUId)) {
					continue;
				}
				// This test depends only on the task, not on the parameter, so a task of an
				// ignored schema lists no parameters at all.
				if (userTask != null && userTask.Schema != null && IgnoredUserTaskSchemas.Contains(userTask.SchemaUId)) {
					continue;
				}
				// Page lookup parameters of an open page task are left out of the items, because
				// the tree shows them as expandable nodes instead.
				if (isOpenPageUserTask && (parameter.DataValueType is LookupDataValueType) &&
					 parameter.ReferenceSchemaUId.Equals(ViewSysPageSchemaInSolutionId)) {
					continue;
				}
				// For read data tasks only the parameters found by GetUIdsResultParameters are
				// kept; if that list is empty, every parameter of the task is skipped.
				if (isReadDataUserTask && GetIsNotParameterUIdEqualsUIdResultParameters(parameter.UId,
					uIdsResultParameters)) {
					continue;
				}
				if (ShouldNotAddProcessSchemaStructureItem(parameter)) {
					continue;
				}
				if (parameter.DataValueTypeUId == DataValueType.EntityCollectionDataValueTypeUId) {
					dataSource.Add(GetEntityCollectionProcessSchemaParameterInfo(parameter));
				} else {
					var parameterData = GetProcessSchemaParameterInfo(parameter);
					dataSource.Add(parameterData);
				}
			}
			// Localizable strings are listed only when the filter explicitly includes the
			// localizable string type, so with an empty IncludedDataValueTypes they never appear.
			if (IncludedDataValueTypes.ContainsKey(LocalizableStringDataValueTypeUId)) {
				foreach (SchemaLocalizableString localizableString in localizableStrings) {
					var localizableStringData = GetProcessSchemaLocalizableStringInfo(localizableString);
					dataSource.Add(localizableStringData);
				}
			}
			if (executionContexts != null) {
				AddExecutionContextStructureItems(executionContexts, dataSource);
			}
		}
		
		/// <summary>
		/// Returns true when the UId is not in the list; an empty list therefore returns true for
		/// every parameter.
		/// </summary>
		private bool GetIsNotParameterUIdEqualsUIdResultParameters(Guid parameterUId,
				List<Guid> uidResultParameters) {
			for (int i = 0; i < uidResultParameters.Count; i++) {
				if (parameterUId == uidResultParameters[i]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Resolves a missing DataValueType from its UId and stores it on the parameter itself, so
		/// the compatibility checks that follow can read DataValueType.
		/// </summary>
		private void SpecifyParameterDataValueType(ProcessSchemaParameter parameter,
				DataValueTypeManager dataValueTypeManager) {
			if ((parameter.DataValueType == null) && parameter.DataValueTypeUId.IsNotEmpty()) {
				parameter.DataValueType = dataValueTypeManager.GetInstanceByUId(parameter.DataValueTypeUId);
			}
		}

		/// <summary>
		/// Returns true to exclude a parameter. With a filter, the first compatible included type
		/// decides: an entity collection is kept only when both it and the filter entry for its
		/// type name a reference schema; a lookup whose type has a filter entry is kept only when
		/// it references exactly that schema; any other compatible parameter is kept; no compatible
		/// type excludes it. Without a filter, only lookups without a reference schema are
		/// excluded.
		/// </summary>
		private bool ShouldNotAddProcessSchemaStructureItem(ProcessSchemaParameter parameter) {
			if (IncludedDataValueTypes.Count > 0) {
				var dataValueTypeManager = UserConnection.DataValueTypeManager;
				SpecifyParameterDataValueType(parameter, dataValueTypeManager);
				foreach (var includeDataValueTypeUId in IncludedDataValueTypes.Keys) {
					if (IsComplatibleDataValueType(dataValueTypeManager.GetInstanceByUId(includeDataValueTypeUId),
							parameter.DataValueType)) {
						if (parameter.DataValueTypeUId == DataValueType.EntityCollectionDataValueTypeUId) {
							// The indexer requires an entry keyed by the parameter's own type UId,
							// not only a compatible one.
							var includedReferenceSchemaUId = IncludedDataValueTypes[parameter.DataValueType.UId];
							return !parameter.ReferenceSchemaUId.IsNotEmpty()
								|| !includedReferenceSchemaUId.IsNotEmpty();
						}
						Guid referenceSchemaUId;
						return (parameter.DataValueType.IsLookup
								&& IncludedDataValueTypes.TryGetValue(parameter.DataValueType.UId,
									out referenceSchemaUId))
							&& ((parameter.ReferenceSchemaUId.IsEmpty())
								|| (parameter.ReferenceSchemaUId != referenceSchemaUId));
					}
				}
				return true;
			}
			else {
				if (parameter.DataValueType.IsLookup && parameter.ReferenceSchemaUId.IsEmpty()) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Execution contexts go through the same filter as parameters and are appended after them.
		/// </summary>
		private void AddExecutionContextStructureItems(ProcessSchemaParameterCollection executionContexts,
				VirtualDataSource dataSource) {
			foreach (ProcessSchemaParameter executionContext in executionContexts) {
				if (ShouldNotAddProcessSchemaStructureItem(executionContext)) {
					continue;
				}
				var parameterData = GetProcessSchemaParameterInfo(executionContext);
				dataSource.Add(parameterData);
			}
		}

		/// <summary>
		/// Each task check requires a resolved task Schema as well as a matching SchemaUId; a null
		/// element or a non-task element gives false.
		/// </summary>
		private bool CheckIsOpenPageUserTask(IParametrizedProcessSchemaElement parametrizedItem) {
			var userTask = parametrizedItem as ProcessSchemaUserTask;
			return (userTask != null && userTask.Schema != null && userTask.SchemaUId == OpenPageUserTaskSchemaUId);
		}
		
		private bool CheckIsReadDataUserTask(ProcessSchemaUserTask userTask) {
			return userTask != null && userTask.Schema != null && userTask.SchemaUId == ReadDataUserTaskSchemaUId;
		}
		
		private bool CheckIsReadEntityCollectionItemsUserTask(ProcessSchemaUserTask userTask) {
			return userTask != null && userTask.Schema != null
				&& userTask.SchemaUId == ReadEntityCollectionItemsUserTaskSchemaUId;
		}
		
		/// <summary>
		/// Only constant values are returned; a parameter mapped from any other source yields null,
		/// which callers treat like an unset value.
		/// </summary>
		private string GetProcessSchemaParameterConstValue(ProcessSchemaParameter parameter) {
			if (parameter.SourceValue.Source != ProcessSchemaParameterValueSource.ConstValue) {
				return null;
			}
			return parameter.SourceValue.Value;
		}
		
		/// <summary>
		/// Collects the UIds of the result parameters a read data task actually fills, judged by
		/// its constant settings. A missing ResultType is treated as 0, which Enum.Parse accepts as
		/// a numeric value. The Entity result type yields ResultEntity plus ResultEntityCollection
		/// when that parameter exists. Otherwise a Count function yields ResultCount, and other
		/// functions pick the result parameter by the aggregated column's type: integer, numeric or
		/// date-time. Any missing setting, schema or column, or another column type, leaves the
		/// list short or empty.
		/// </summary>
		private List<Guid> GetUIdsResultParameters(ProcessSchemaUserTask userTask,
				bool isReadDataUserTask) {
			var result = new List<Guid>();
			if (!isReadDataUserTask) {
				return result;
			}
			var resultEntityParameter = userTask.Parameters.GetByName("ResultEntity");
			var resultTypeValue = GetProcessSchemaParameterConstValue(userTask.Parameters.GetByName("ResultType"));
			if (string.IsNullOrEmpty(resultTypeValue)) {
				resultTypeValue = "0";
			}
			// Enum.Parse throws when the constant is neither a member name nor a number, so an
			// unexpected constant fails the whole listing.
			var resultType = (ProcessReadDataResultType)Enum.Parse(typeof(ProcessReadDataResultType), resultTypeValue);
			if (resultType == ProcessReadDataResultType.Entity) {
				result.Add(resultEntityParameter.UId);
				var resultEntityCollectionParameter = userTask.Parameters.FindByName("ResultEntityCollection");
				if (resultEntityCollectionParameter != null) {
					result.Add(resultEntityCollectionParameter.UId);
				}
				return result;
			}
			var functionTypeValue = GetProcessSchemaParameterConstValue(userTask.Parameters.GetByName("FunctionType"));
			if (string.IsNullOrEmpty(functionTypeValue)) {
				return result;
			}
			var functionType = (AggregationTypeStrict)Enum.Parse(typeof(AggregationTypeStrict), functionTypeValue);
			if (functionType == AggregationTypeStrict.Count) {
				result.Add(userTask.Parameters.GetByName("ResultCount").UId);
				return result;
			}
			var aggregationColumnName = GetProcessSchemaParameterConstValue(userTask.
				Parameters.GetByName("AggregationColumnName"));
			if (string.IsNullOrEmpty(aggregationColumnName)) {
				return result;
			}
			// The aggregation column is searched in the schema that ResultEntity references, so
			// ResultEntity must exist even for aggregation results.
			var schema = UserConnection.EntitySchemaManager.FindInstanceByUId(resultEntityParameter.ReferenceSchemaUId);
			if (schema == null) {
				return result;
			}
			var column = schema.Columns.FindByName(aggregationColumnName);
			if (column == null) {
				return result;
			}
			if (column.DataValueType is IntegerDataValueType) {
				result.Add(userTask.Parameters.GetByName("ResultIntegerFunction").UId);
			} else if (column.DataValueType is NumericDataValueType) {
				result.Add(userTask.Parameters.GetByName("ResultFloatFunction").UId);
			} else if (column.DataValueType is DateTimeDataValueType) {
				result.Add(userTask.Parameters.GetByName("ResultDateTimeFunction").UId);
			}
			return result;
		}

		/// <summary>
		/// Fills the items list for a selected node. Unlike the tree path, a given manager name is
		/// switched in permanently. A non-empty referenceSchemaUId marks an entity collection: the
		/// entity schema manager is selected, and when schemaUId is a process schema design item,
		/// the referenced entity is loaded from metadata in that process's package and its filtered
		/// columns are listed. Otherwise the reference schema itself is resolved, and an embedded
		/// flag swaps in the owner's events process schema.
		/// </summary>
		private void AddStructureItems(string managerName, Guid schemaUId, bool isEmbeddedEventsProcessSchema,
				Guid itemUId, VirtualDataSource dataSource, Guid referenceSchemaUId) {
			if (!string.IsNullOrEmpty(managerName) && ManagerName != managerName) {
				ManagerName = managerName;
			}
			bool isEntityCollection = !referenceSchemaUId.IsEmpty();
			if (isEntityCollection) {
				ManagerName = UserConnection.EntitySchemaManager.Name;
				var processSchemaDesignItem = UserConnection.ProcessSchemaManager
					.FindDesignItem(UserConnection, schemaUId) as SchemaManagerItem<ProcessSchema>;
				if (processSchemaDesignItem != null) {
					var processSchemaInfo = processSchemaDesignItem.Instance;
					var processSchemaPackage = processSchemaInfo.PackageUId;
					var reference = UserConnection.EntitySchemaManager.GetInstanceFromMetaData(referenceSchemaUId,
						UserConnection, processSchemaPackage);
					AddEntitySchemaStructureColumns(reference, dataSource);
					return;
				}
				schemaUId = referenceSchemaUId;
			}
			var schemaDesignItem = SchemaManager.FindDesignItem(UserConnection, schemaUId);
			var schemaInstance = schemaDesignItem != null
				? schemaDesignItem.Instance
				: SchemaManager.GetInstanceByUId(schemaUId);
			var processSchema = isEmbeddedEventsProcessSchema
				? ((ProcessBasedSchema)schemaInstance).EventsProcessSchema
				: schemaInstance as ProcessSchema;
			if (processSchema != null) {
				AddProcessSchemaStructureItems(processSchema, itemUId, dataSource);
				return;
			}
			if (isEntityCollection) {
				AddEntitySchemaStructureColumns((EntitySchema)schemaInstance, dataSource);
				return;
			}
			var pageSchema = schemaInstance as PageSchema;
			if (pageSchema != null) {
				AddPageSchemaStructureItems(pageSchema, itemUId, dataSource);
				return;
			}
			var entitySchema = schemaInstance as EntitySchema;
			if (entitySchema != null) {
				AddEntitySchemaStructureItems(entitySchema, itemUId, dataSource);
			}
		}

		/// <summary>
		/// Opens the window at a meta path such as "A.B.C": building the tree follows every segment
		/// except the last (see AddStructureTreeItem), the part before the last dot names the tree
		/// node whose row supplies the schema, item UId, embedded flag and reference schema, and
		/// the last segment is the item selected in the grid. Without a dot the path names the
		/// schema row itself.
		/// </summary>
		private void LoadDataByMetaPath(Guid schemaUId, string metaPath) {
			BuildStructureTree(schemaUId, metaPath);
			StructureTreeDataSource.LoadRows();
			// Найти схему или элемент схемы.
			string itemUId = Guid.Empty.ToString();
			var referenceSchemaUId = Guid.Empty;
			var schemaOrItemId = schemaUId.ToString();
			var isEmbeddedEventsProcessSchema = false;
			var dotPos = metaPath.LastIndexOf(".", StringComparison.Ordinal);
			if (dotPos != -1) {
				var nodePath = metaPath.Substring(0, dotPos);
				schemaOrItemId = nodePath;
				var nodeId = GetNodeIdByMetaPath(nodePath);
				if (nodeId != null) {
					if (!IsRootMode) {
						StructureTree.SelectNode(nodeId, true);
					}
					var row = StructureTreeDataSource.Rows.Find("Id", new Guid(nodeId));
					if (row != null) {
						schemaOrItemId = row.GetColumnValue("SchemaUId").ToString();
						referenceSchemaUId = row.GetTypedColumnValue<Guid>("ReferenceSchemaUId");
						isEmbeddedEventsProcessSchema =
							Boolean.Parse(row.GetColumnValue("IsEmbeddedEventsProcessSchema").ToString());
						itemUId = (string)row.GetColumnValue("UId");
					}
				}
			} else {
				if (!IsRootMode) {
					StructureTree.SelectNode(schemaOrItemId, true);
				}
				var row = StructureTreeDataSource.Rows.Find("Id", new Guid(schemaOrItemId));
				if (row != null) {
					schemaOrItemId = row.GetColumnValue("SchemaUId").ToString();
					referenceSchemaUId = row.GetTypedColumnValue<Guid>("ReferenceSchemaUId");
					isEmbeddedEventsProcessSchema =
						Boolean.Parse(row.GetColumnValue("IsEmbeddedEventsProcessSchema").ToString());
					itemUId = (string)row.GetColumnValue("UId");
				}
			}
			// Получить UId схемы.
			var levels = schemaOrItemId.Split('.');
			schemaOrItemId = levels.Last();
			AddStructureItems(string.Empty, new Guid(schemaOrItemId), isEmbeddedEventsProcessSchema,
				new Guid(itemUId), StructureItemsDataSource, referenceSchemaUId);
			// For entity collection items the grid uses the base row config and the DataLoaded
			// handler instead of this class's icon config, since those rows come from the base
			// GetItemInfo.
			if (referenceSchemaUId.IsNotEmpty()) {
				StructureItemsDataSource.Loaded += StructureItemsGrid.DataLoaded;
				StructureItemsGrid.GetRowConfigHandler = base.GetStructureItemsConfig;
			}
			StructureItemsDataSource.LoadRows();
			// Найти и выделить схему или элемент схемы.
			var path = metaPath.Substring(dotPos + 1, metaPath.Length - dotPos - 1);
			var row1 = FindRowByColumnUIdAndParentAndSchemaUId(StructureItemsDataSource.Rows, path, null, null);
			if (row1 != null) {
				StructureItemsGrid.SelectNode(row1.GetColumnValue("Id").ToString());
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Client config for one tree row: expandability comes from HasChildElements, rows with an
		/// empty ParentId start expanded, and the icon is chosen by TypeName. Process element types
		/// use images from a different resource path; rows with a reference schema or
		/// EntityDataValueType get the entity icon; any other type uses the lower-cased TypeName,
		/// e.g. "PageSchema" gives "pageschema.png". ReferenceSchemaUId is a text column, hence the
		/// parse from string.
		/// </summary>
		protected override DataSourceRowConfig GetStructureTreeConfig(Entity row) {
			string primaryColumnName = row.Schema.PrimaryColumn.Name;
			string id = row.GetColumnValue(primaryColumnName).ToString();
			Guid parentUId = row.HierarchyColumnValue;
			var rowConfig = new DataSourceRowConfig(id);
			var hasChildElements = Boolean.Parse(row.GetColumnValue("HasChildElements").ToString());
			rowConfig.AddConfig(new DataSourceRowIsExpandableConfigValue(hasChildElements));
			var imageConfig = new Dictionary<string, ImageConfigValue>();
			var typeName = (string)row.GetColumnValue("TypeName");
			var referenceSchemaId = row.GetColumnValue("ReferenceSchemaUId");
			var dataValueType = (string)row.GetColumnValue("DataValueTypeName");
			var referenceSchemaUId = referenceSchemaId == null ||
				string.IsNullOrEmpty(referenceSchemaId.ToString()) ? Guid.Empty : new Guid(referenceSchemaId.ToString());
			var resourceFilesPath = "Norlelia.WebApp";
			if (parentUId.IsEmpty()) {
				rowConfig.AddConfig(new DataSourceRowExpandedConfigValue(true));
			}
			string imageName;
			if (typeName == "ProcessSchema" || typeName == "ProcessSchemaSubProcess") {
				imageName = "solutionexplorermodule-processschemamanager.png";
			} else if (typeName == "dcmSchema") {
				imageName = "solutionexplorermodule-dcmschemamanager.png";
			} else if (typeName == "ProcessSchemaUserTask") {
				resourceFilesPath = "Norlelia.Core";
				imageName = "usertask-img-menu.png";
			} else if (typeName == "ProcessSchemaScriptTask") {
				resourceFilesPath = "Norlelia.Core";
				imageName = "scripttask-img-menu.png";
			} else if (typeName == "ProcessSchemaServiceTask") {
				resourceFilesPath = "Norlelia.Core";
				imageName = "servicetask-img-menu.png";
			} else if (typeName == "ProcessSchemaStartSignalEvent") {
				resourceFilesPath = "Norlelia.Core";
				imageName = "startsignalevent-img-menu.png";
			} else if (typeName == "ProcessSchemaIntermediateCatchSignalEvent") {
				resourceFilesPath = "Norlelia.Core";
				imageName = "intermediatecatchsignalevent-img-menu.png";
			} else if (typeName == "ProcessSchemaIntermediateCatchTimerEvent") {
				resourceFilesPath = "Norlelia.Core";
				imageName = "intermediatecatchtimerevent-img-menu.png";
			} else if (referenceSchemaUId.IsNotEmpty() || dataValueType == "EntityDataValueType") {
				imageName = "entityschema.png";
			}
			else {
				imageName = typeName.ToLower() + ".png";
			}
			imageConfig.Add("Caption", new ImageConfigValue(resourceFilesPath, imageName));
			rowConfig.AddConfig(new DataSourceRowColumnIconsConfigValue(imageConfig));
			return rowConfig;
		}

		/// <summary>
		/// Every item row gets the icon stored in its IconName column and the single drag tag
		/// "Root".
		/// </summary>
		protected override DataSourceRowConfig GetStructureItemsConfig(Entity row) {
			string primaryColumnName = row.Schema.PrimaryColumn.Name;
			string id = row.GetColumnValue(primaryColumnName).ToString();
			var rowConfig = new DataSourceRowConfig(id);
			var imageConfig = new Dictionary<string, ImageConfigValue>();
			var iconName = (string)row.GetColumnValue("IconName");
			imageConfig.Add("Caption", new ImageConfigValue(iconName));
			rowConfig.AddConfig(new DataSourceRowColumnIconsConfigValue(imageConfig));
			string[] dragTags = new[] { "Root" };
			rowConfig.AddConfig(new DataSourceRowDragTagsConfigValue(dragTags));
			return rowConfig;
		}

		/// <summary>
		/// Handles selection of a tree node: the client sends the selected row as JSON, whose Id is
		/// the item UId. The grid and data source are cleared before the entity collection early
		/// return, so such rows show an empty list. Otherwise the items are rebuilt, the search
		/// field is re-initialised over them, and the first row is selected.
		/// </summary>
		protected override void UpdateStructureItemsGrid(AjaxEventArgs e) {
			var row = (JObject)Json.Deserialize(e.ExtraParameters["row"]);
			var schemaUId = new Guid((string)row["SchemaUId"]);
			var referenceSchemaUIdToken = row["ReferenceSchemaUId"];
			var referenceSchemaUId = Guid.Empty;
			if (referenceSchemaUIdToken != null) {
				referenceSchemaUId = new Guid((string)referenceSchemaUIdToken);
			}
			var itemUId = new Guid((string)row["Id"]);
			var isEmbeddedEventsProcessSchema = Convert.ToBoolean(row["IsEmbeddedEventsProcessSchema"].ToString());
			var managerName = (string)row["ManagerName"];
			StructureItemsGrid.Clear();
			StructureItemsDataSource.Clear();
			JToken dataValueType;
			if (row.TryGetValue("DataValueTypeName", out dataValueType) && (dataValueType.ToString() ==
					EntityCollectionDataValueTypeName)) {
				return;
			}
			AddStructureItems(managerName, schemaUId, isEmbeddedEventsProcessSchema, itemUId,
				StructureItemsDataSource, referenceSchemaUId);
			if (referenceSchemaUId.IsNotEmpty()) {
				StructureItemsDataSource.Loaded += StructureItemsGrid.DataLoaded;
				StructureItemsGrid.GetRowConfigHandler = base.GetStructureItemsConfig;
			}
			SearchField.Clear();
			InitializeSearchField(SearchField, StructureItemsDataSource);
			StructureItemsDataSource.LoadRows();
			if (StructureItemsDataSource.Rows.Count > 0) {
				var firstRow = StructureItemsDataSource.Rows[0];
				string firstRowNodeId = firstRow.GetColumnValue("Id").ToString();
				StructureItemsGrid.SelectNode(firstRowNodeId);
			}
		}

		/// <summary>
		/// Column layout of the tree data source; the names must match the SetColumnValue calls
		/// above, and ParentId is the hierarchy column. UId, SchemaUId and ReferenceSchemaUId are
		/// text, so values such as "PageContainer.&lt;uid&gt;" fit and readers convert them back
		/// with new Guid.
		/// </summary>
		protected override void InitializeStructureTreeDataSourceDefStructure(DataSourceStructure structure) {
			structure.PrimaryColumnName = "Id";
			structure.PrimaryDisplayColumnName = "Caption";
			structure.HierarchicalColumnName = "ParentId";
			var dataValueTypeManager = (DataValueTypeManager)UserConnection.AppManagerProvider.
				GetManager("DataValueTypeManager");
			var idColumn = new DataSourceStructureColumn {
				Name = "Id",
				DataValueType = dataValueTypeManager.GetInstanceByName("Guid"),
				Caption = "Идентификатор записи",
				IsVisible = false,
			};
			structure.AddColumn(idColumn);
			var uidColumn = new DataSourceStructureColumn {
				Name = "UId",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Идентификатор колонки",
				IsVisible = false,
			};
			structure.AddColumn(uidColumn);
			var parentIdColumn = new DataSourceStructureColumn {
				Name = "ParentId",
				DataValueType = dataValueTypeManager.GetInstanceByName("Guid"),
				Caption = "Родитель",
				IsVisible = false,
			};
			structure.AddColumn(parentIdColumn);
			var captionColumn = new DataSourceStructureColumn {
				Name = "Caption",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Поле",
				IsVisible = true,
			};
			structure.AddColumn(captionColumn);
			var hasChildElementsColumn = new DataSourceStructureColumn {
				Name = "HasChildElements",
				DataValueType = dataValueTypeManager.GetInstanceByName("Boolean"),
				Caption = "Разворачиваемое",
				IsVisible = false,
			};
			structure.AddColumn(hasChildElementsColumn);
			var typeNameColumn = new DataSourceStructureColumn {
				Name = "TypeName",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Тип",
				IsVisible = false,
			};
			structure.AddColumn(typeNameColumn);
			var schemaUIdColumn = new DataSourceStructureColumn {
				Name = "SchemaUId",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Схема",
				IsVisible = false,
			};
			structure.AddColumn(schemaUIdColumn);
			var isEmbeddedEventsProcessSchemaColumn = new DataSourceStructureColumn {
				Name = "IsEmbeddedEventsProcessSchema",
				DataValueType = dataValueTypeManager.GetInstanceByName("Boolean"),
				Caption = "IsEmbeddedEventsProcessSchema",
				IsVisible = false,
			};
			structure.AddColumn(isEmbeddedEventsProcessSchemaColumn);
			var managerNameColumn = new DataSourceStructureColumn {
				Name = "ManagerName",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "ManagerName",
				IsVisible = false,
			};
			structure.AddColumn(managerNameColumn);
			var referenceSchemaUIdColumn = new DataSourceStructureColumn {
				Name = "ReferenceSchemaUId",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "ReferenceSchemaUId",
				IsVisible = false,
			};
			structure.AddColumn(referenceSchemaUIdColumn);
			var isPartOfProcessElementColumn = new DataSourceStructureColumn {
				Name = "IsPartOfProcessElement",
				DataValueType = dataValueTypeManager.GetInstanceByName("Boolean"),
				Caption = "IsPartOfProcessElement",
				IsVisible = false
			};
			structure.AddColumn(isPartOfProcessElementColumn);
			var dataValueTypeNameColumn = new DataSourceStructureColumn {
				Name = "DataValueTypeName",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "DataValueTypeName",
				IsVisible = false,
			};
			structure.AddColumn(dataValueTypeNameColumn);
		}

		/// <summary>
		/// Adds the IconName column that GetItemPropertyInfo writes and GetStructureItemsConfig
		/// reads on top of the base item columns.
		/// </summary>
		protected override void InitializeStructureItemsDataSourceDefStructure(DataSourceStructure structure) {
			base.InitializeStructureItemsDataSourceDefStructure(structure);
			var dataValueTypeManager = (DataValueTypeManager)UserConnection.AppManagerProvider.
				GetManager("DataValueTypeManager");
			var iconNameColumn = new DataSourceStructureColumn {
				Name = "IconName",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Название иконки",
				IsVisible = false,
			};
			structure.AddColumn(iconNameColumn);
		}

		/// <summary>
		/// Always writes to the tree source; the dataSource argument is not used. When a meta path
		/// is given and the row's UId equals its first segment, that row is expanded at once with
		/// the rest of the path. E.g. "P1.P2.Col": the row "P1" is expanded with "P2.Col", then row
		/// "P2" with "Col"; "Col" has no dot, so the last segment is never expanded.
		/// </summary>
		protected override void AddStructureTreeItem(VirtualDataSource dataSource, Entity row, string metaPath) {
			StructureTreeDataSource.Add(row);
			if (metaPath != null) {
				var nodePos = metaPath.IndexOf('.');
				if (nodePos > -1) {
					var nodePath = metaPath.Substring(0, nodePos);
					if (row.GetColumnValue("UId").ToString() == nodePath) {
						var schemaOrItemId = new Guid(row.GetColumnValue("SchemaUId").ToString());
						var parentUId = new Guid(row.GetColumnValue("Id").ToString());
						var isEmbeddedEventsProcessSchema = Boolean.Parse(row.GetColumnValue("IsEmbeddedEventsProcessSchema").
							ToString());
						var nextMetaPath = metaPath.Substring(nodePos + 1);
						AddStructureTreeItems(string.Empty, schemaOrItemId, isEmbeddedEventsProcessSchema, parentUId,
							nextMetaPath);
					}
				}
			}
		}

		/// <summary>
		/// Lazy expansion requested by the client: the expanded row's stored values pick the schema
		/// and item, and a null meta path stops any further automatic expansion.
		/// </summary>
		protected override void OnStructureTreeDataSourceLoad(object sender, DataSourceEventArgs e) {
			object schemaUIdValue;
			e.Request.ExpandedRowValues.TryGetValue("SchemaUId", out schemaUIdValue);
			var schemaUId = new Guid(schemaUIdValue.ToString());
			object idValue;
			e.Request.ExpandedRowValues.TryGetValue("Id", out idValue);
			var itemUId = new Guid(idValue.ToString());
			object isEmbeddedEventsProcessSchemaValue;
			e.Request.ExpandedRowValues.TryGetValue("IsEmbeddedEventsProcessSchema",
				out isEmbeddedEventsProcessSchemaValue);
			object managerNameValue;
			e.Request.ExpandedRowValues.TryGetValue("ManagerName", out managerNameValue);
			AddStructureTreeItems(managerNameValue as string, schemaUId,
				System.Convert.ToBoolean(isEmbeddedEventsProcessSchemaValue), itemUId, null);
			StructureTreeDataSource.LoadRows(e.Request);
		}

		/// <summary>
		/// The resource key is built from the runtime type name, so a derived class looks up its
		/// own "&lt;TypeName&gt;.EditWindow.Caption".
		/// </summary>
		protected override string GetEditWindowCaption() {
			return new LocalizableString("Norlelia.UI.WebControls", GetType().Name + ".EditWindow.Caption");
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Adds the root schema row; in root mode nothing else is added. Otherwise the schema's
		/// children are added under the root row (its Id is the schema UId), and a process-based
		/// schema with an events schema gets one more child row for it, flagged embedded and
		/// pointing at the owner, so expanding it resolves EventsProcessSchema.
		/// </summary>
		protected void BuildStructureTree(Guid schemaUId, string metaPath) {
			var designItem = SchemaManager.FindDesignItem(UserConnection, schemaUId);
			object schemaInstance = designItem != null
				? designItem.Instance
				: SchemaManager.GetInstanceByUId(schemaUId);
			var schemaInfo = GetSchemaInfo((Schema)schemaInstance);
			StructureTreeDataSource.Add(schemaInfo);
			if (!IsRootMode) {
				var parentUId = (Guid)schemaInfo.GetColumnValue("Id");
				AddStructureTreeItems(string.Empty, schemaUId, false, parentUId, metaPath);
				var processSchema = schemaInstance as ProcessBasedSchema;
				if (processSchema != null && processSchema.EventsProcessSchema != null) {
					var eventsSchemaInfo = GetSchemaInfo(processSchema.EventsProcessSchema);
					eventsSchemaInfo.SetColumnValue("SchemaUId", processSchema.UId);
					eventsSchemaInfo.SetColumnValue("ParentId", parentUId);
					eventsSchemaInfo.SetColumnValue("IsEmbeddedEventsProcessSchema", true);
					StructureTreeDataSource.Add(eventsSchemaInfo);
				}
			}
		}

		/// <summary>
		/// Adds each column through the base GetItemInfo, filtered when IncludedDataValueTypes is
		/// not empty: a column must be compatible with some included type, and a lookup whose type
		/// has a filter entry must reference exactly that entry's schema.
		/// </summary>
		protected void AddEntitySchemaStructureColumns(Schema schema, VirtualDataSource dataSource) {
			var entitySchema = (EntitySchema)schema;
			var entitySchemaColumnCollection = entitySchema.Columns;
			foreach (EntitySchemaColumn column in entitySchemaColumnCollection) {
				if (IncludedDataValueTypes.Count > 0) {
					var isCompatible = false;
					foreach (var includeDataValueTypeUId in IncludedDataValueTypes.Keys) {
						isCompatible = IsComplatibleDataValueType(UserConnection.DataValueTypeManager.
							GetInstanceByUId(includeDataValueTypeUId), column.DataValueType);
						if (isCompatible) {
							break;
						}
					}
					if (!isCompatible || (column.DataValueType.IsLookup &&
						 IncludedDataValueTypes.ContainsKey(column.DataValueType.UId) &&
						 column.ReferenceSchemaUId != IncludedDataValueTypes[column.DataValueType.UId])) {
							continue;
					}
				}
				var columnData = GetItemInfo(column, dataSource);
				dataSource.Add(columnData);
			}
		}

		/// <summary>
		/// ClearData must run first because every builder only appends rows. With a meta path, the
		/// tree and items follow the path; otherwise the root schema's own items are listed. In
		/// root mode the client has no server-side tree, so the rows are serialised and passed to
		/// loadRootStructureTreeRow. The window is shown with an empty search text and the clear
		/// button hidden.
		/// </summary>
		public void ShowEditWindow(Guid schemaUId, string metaPath)
		{
			ClearData();
			if (!string.IsNullOrEmpty(metaPath)) {
				LoadDataByMetaPath(schemaUId, metaPath);
			} else {
				BuildStructureTree(schemaUId, metaPath);
				StructureTreeDataSource.LoadRows();
				AddStructureItems(string.Empty, schemaUId, false, schemaUId, StructureItemsDataSource, Guid.Empty);
				StructureItemsDataSource.LoadRows();
			}
			InitializeSearchField(SearchField, StructureItemsDataSource);
			if (IsRootMode) {
				string serializedRows = Json.Serialize(StructureTreeDataSource.Rows,
					new EntityCollectionJsonConverter());
				ScriptManager.AddScript("{0}.loadRootStructureTreeRow({1});", ClientID, serializedRows);
			}
			ScriptManager.AddScript("{0}.show();", GetEditWindowClientID());
			ScriptManager.AddScript("if ({0}) {0}.setValue('');", SearchField.ClientID);
			ScriptManager.AddScript("{0}.hide();", ClearSearchButton.ClientID);
			// Without a meta path, Rows[0] is the root schema row that BuildStructureTree added
			// first, and the first item, if any, is selected.
			if (string.IsNullOrEmpty(metaPath)) {
				if (!IsRootMode) {
					var rowId = StructureTreeDataSource.Rows[0].GetColumnValue("Id").ToString();
					StructureTree.SelectNode(rowId, true);
				}
				Entity firstRow = StructureItemsDataSource.Rows.Count == 0 ? null : StructureItemsDataSource.Rows[0];
				if (firstRow != null) {
					var firstRowId = firstRow.GetColumnValue("Id").ToString();
					StructureItemsGrid.SelectNode(firstRowId, false);
				}
			}
			if (!IsRootMode) {
				StructureTree.UpdateScroll();
			}
			StructureItemsGrid.UpdateScroll();
			if (IsMultiSelect) {
				SelectedItemsGrid.UpdateScroll();
			}
		}

		/// <summary>
		/// Sets the ignored element before showing; it stays set for later expand and selection
		/// requests until the next call.
		/// </summary>
		public virtual void ShowEditWindow(Guid schemaUId, string metaPath, Guid ignoredSchemaElementUId) {
			IgnoredSchemaElementUId = ignoredSchemaElementUId;
			ShowEditWindow(schemaUId, metaPath);
		}

		/// <summary>
		/// Tree building uses the Model usage type; item listing asks for All so runtime properties
		/// are described too and can then be filtered.
		/// </summary>
		public DesignModeClassDescriptor GetClassDescriptor(Type type) {
			return GetClassDescriptor(type, DesignModeUsageType.Model);
		}

		public DesignModeClassDescriptor GetClassDescriptor(Type type, DesignModeUsageType usageType) {
			return AppConnection.DesignModeClassResolver.ResolveClass(type, AppConnection.Workspace, DesignModeItemKind.All,
				usageType, null, null);
		}
		
		/// <summary>
		/// True when the schema has at least one parametrized element, whether or not those
		/// elements have parameters.
		/// </summary>
		public bool CheckSchemaHasParameterizedElements(ProcessSchema processSchema)
		{
			return processSchema.GetParametrizedElements().Any();
		}
		
		#endregion
	}
}
