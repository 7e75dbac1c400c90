using System;

namespace Norlelia.UI.WebControls.Controls {

	#region Class: FilterEditToolsCollection

	/// <summary>
	/// The tools of a filter edit (buttons and spacers beside the filters).
	/// </summary>
	[PageDesigner(typeof(FilterEditToolsPageDesigner))]
	public class FilterEditToolsCollection : UI.WebControls.Utilities.ItemsCollection<UI.WebControls.Controls.LayoutControl>, Core.IDesignItem, IContainerControl
	{
		#region Properties: public

		private Core.AppConnection _appConnection;
		public Core.AppConnection AppConnection
		{
			get
			{
				if (_appConnection == null)
				{
					// The connection is cached after the first read and is not refreshed when
					// ParentSchema changes. A schema, when present, must be a PageSchema.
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
				_caption = _caption  ?? (_caption = new Common.LocalizableString());
				return _caption;
			}
			set
			{
				_caption = Common.LocalizableString.Merge(_caption, value);
			}
		}

		private bool _isIsInheritedInitialized;
		private bool _isInherited;

		public bool IsInherited
		{
			get
			{
				// Before a schema is assigned, this returns false and does not cache the answer.
				if (_isIsInheritedInitialized)
					return _isInherited;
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
				// Overridden means it was changed in the parent schema but created elsewhere.
				// Equal UIds on both sides mean it was created here.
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
				// Propagation to inner properties and items happens only in design mode, so set
				// IsDesignMode first.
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
			// An empty creation UId means this schema is the first owner, so it becomes both the
			// creating and modifying schema.
			if (Common.GuidUtilities.IsEmpty(CreatedInSchemaUId))
			{
				CreatedInSchemaUId = ModifiedInSchemaUId = ParentSchema.UId;
			}
			var ownerDescriptor = AppConnection.DesignModeClassResolver.ResolveClass(this.GetType(),
				Core.DesignModeItemKind.Class, Core.DesignModeUsageType.Normal | Core.DesignModeUsageType.ForRuntime);
			foreach (var innerProperty in ownerDescriptor.InnerProperties)
			{
				// The inner property values must implement IDesignItem; the result is dereferenced
				// directly.
				var designItem = innerProperty.PropertyInfo.GetValue(this, null) as Core.IDesignItem;
				designItem.IsDesignMode = IsDesignMode;
				designItem.ParentSchema = _parentSchema;
			}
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
