/*
 * Holds the nested tab headers of a tab header and also acts as a design item with an identity, a
 * caption and an owning schema. In design mode, assigning ParentSchema fills in empty origin UIds.
 * It then copies the design flag and the schema onto the inner properties found by the design-mode
 * class resolver and onto each contained TabHeader. IsInherited and IsOverride derive from those
 * UIds and are cached after the first computation with a schema present.
 */
using System;

namespace Norlelia.UI.WebControls.Controls {

	#region Class: TabHeaderCollection

	/// <summary>
	/// Represent tab header control collection.
	/// </summary>
	[PageDesigner(typeof(MultiLevelTabsTabHeadersPageDesigner))]
	public class TabHeaderCollection : UI.WebControls.Utilities.ItemsCollection<TabHeader>, Core.IDesignItem, IContainerControl
	{
		#region Properties: public

		private Core.AppConnection _appConnection;
		public Core.AppConnection AppConnection
		{
			get
			{
				if (_appConnection == null)
				{
					// The connection is cached after the first non-null result. Without a schema
					// it is read from application state; with one, ParentSchema is cast to
					// PageSchema, which throws for other schema types.
					_appConnection = (ParentSchema == null)
						? System.Web.HttpContext.Current.Application["AppConnection"] as Core.AppConnection
						: ((PageSchema)ParentSchema).SchemaManagerProvider.Workspace.AppConnection;
				}
				return _appConnection;
			}
		}

		/// <summary>
		/// Element ID.
		/// </summary>
		public string ID
		{
			get;
			set;
		}

		public Guid UId
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		private Common.LocalizableString _caption;
		public Common.LocalizableString Caption
		{
			get
			{
				// A missing caption is created empty on first access.
				_caption = _caption  ?? (_caption = new Common.LocalizableString());
				return _caption;
			}
			set
			{
				// Assignment merges the value with the current caption rather than overwriting it.
				_caption = Common.LocalizableString.Merge(_caption, value);
			}
		}

		private bool _isIsInheritedInitialized;
		private bool _isInherited;

		public bool IsInherited
		{
			get
			{
				if (_isIsInheritedInitialized)
					return _isInherited;
				// Without a schema the result is false and is not cached.
				if (ParentSchema == null)
					return false;
				_isInherited = !CreatedInSchemaUId.Equals(ParentSchema.UId);
				_isIsInheritedInitialized = true;
				return _isInherited;
			}
		}

		private bool _isIsOverrideInitialized;
		private bool _isOverride;

		public bool IsOverride
		{
			get
			{
				if (_isIsOverrideInitialized)
					return _isOverride;
				if (ParentSchema == null)
					return false;
				// The result is true only when the last change came from the parent schema and the
				// item was created in a different schema.
				_isOverride = ModifiedInSchemaUId.Equals(ParentSchema.UId) && !ModifiedInSchemaUId.Equals(CreatedInSchemaUId);
				_isIsOverrideInitialized = true;
				return _isOverride;
			}
		}

		public Guid CreatedInSchemaUId
		{
			get;
			set;
		}

		public Guid ModifiedInSchemaUId
		{
			get;
			set;
		}

		private Core.IMetaSchema _parentSchema;
		public Core.IMetaSchema ParentSchema
		{
			get { return _parentSchema; }
			set
			{
				_parentSchema = value;
				// Outside design mode the setter only stores the schema, so IsDesignMode has to be
				// true before this assignment for values to be passed on.
				if (!IsDesignMode)
					return;
				InitializeInnerPropertiesParentSchema();
			}
		}

		public bool IsDesignMode
		{
			get;
			set;
		}

		private void InitializeInnerPropertiesParentSchema()
		{
			if (Common.GuidUtilities.IsEmpty(CreatedInSchemaUId))
			{
				// Both UIds take the parent's UId only when the creation UId is empty, so later
				// checks report the item as neither inherited nor overridden.
				CreatedInSchemaUId = ModifiedInSchemaUId = ParentSchema.UId;
			}
			var ownerDescriptor = AppConnection.DesignModeClassResolver.ResolveClass(this.GetType(),
				Core.DesignModeItemKind.Class, Core.DesignModeUsageType.Normal | Core.DesignModeUsageType.ForRuntime);
			foreach (var innerProperty in ownerDescriptor.InnerProperties)
			{
				var designItem = innerProperty.PropertyInfo.GetValue(this, null) as Core.IDesignItem;
				designItem.IsDesignMode = IsDesignMode;
				designItem.ParentSchema = _parentSchema;
			}
			// Every TabHeader in the collection receives the same design flag and schema.
			foreach (Core.IDesignItem item in this)
			{
				item.IsDesignMode = IsDesignMode;
				item.ParentSchema = _parentSchema;
			}
		}

		#endregion

	}

	#endregion

}
