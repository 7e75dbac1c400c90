/*
 * Holds a panel's tabs as a typed collection and also acts as a design item with an ID, UId,
 * caption, the schema UIds it was created and modified in, and a parent schema. IsInherited and
 * IsOverride compare those UIds with the parent schema and are cached once a parent exists.
 * Setting ParentSchema while IsDesignMode is already true pushes the design flag and schema down
 * to the type's designer inner properties and to every tab. FindById and GetById look tabs up by
 * exact ID; the first returns null on a miss and the second throws.
 */
namespace Norlelia.UI.WebControls.Controls
{
    #region Namespace: System

    using System;
    using System.Web;
    using Norlelia.Common;
    using Norlelia.Core;
    using Norlelia.UI.WebControls.Utilities;

    #endregion // Namespace: System
    #region Class: TabCollection

    /// <summary>
    /// Коллекция вкладок.
    /// </summary>
    [PageDesigner(typeof(TabPanelControlPageDesigner))]
    public class TabCollection : ItemsCollection<Tab>, IDesignItem, IContainerControl
    {

	    #region Fields: Private

	    private AppConnection _appConnection;
            private LocalizableString _caption;

            private bool _isIsInheritedInitialized;
            private bool _isInherited;
            private bool _isIsOverrideInitialized;
            private bool _isOverride;

            private IMetaSchema _parentSchema;

	    #endregion

    #region Methods: Private

    /// <summary>
    /// If no creation schema is recorded yet, both creation and modification UIds take the parent
    /// schema's UId. The designer descriptor for this type lists the inner properties, and each
    /// one, like each tab, receives the current design flag and parent schema.
    /// </summary>
    private void InitializeInnerPropertiesParentSchema() {
                if (GuidUtilities.IsEmpty(CreatedInSchemaUId)) {
                    CreatedInSchemaUId = ModifiedInSchemaUId = _parentSchema.UId;
                }
                DesignModeClassDescriptor descriptor = AppConnection.DesignModeClassResolver.ResolveClass(GetType(),
                        DesignModeItemKind.Class | DesignModeItemKind.Collection,
                        DesignModeUsageType.Client | DesignModeUsageType.ServerClientSchemaCode);
                foreach (var innerProperty in descriptor.InnerProperties) {
                    var designItem = innerProperty.PropertyInfo.GetValue(this, null) as IDesignItem;
                    designItem.IsDesignMode = IsDesignMode;
                    designItem.ParentSchema = _parentSchema;
                }
                if (this != null) {
                    foreach (IDesignItem item in this) {
                        item.IsDesignMode = IsDesignMode;
                        item.ParentSchema = _parentSchema;
                    }
                }
            }

	    #endregion

    #region Properties: Public

            /// <summary>
            /// Resolved once and cached. Without a parent schema it is taken from the HTTP
            /// application state entry "AppConnection". Otherwise it comes from the parent schema
            /// cast to PageSchema.
            /// </summary>
            public AppConnection AppConnection {
                get {
                    if (_appConnection == null) {
                        _appConnection = ParentSchema == null ?
                            HttpContext.Current.Application["AppConnection"] as AppConnection :
                            ((PageSchema)ParentSchema).SchemaManagerProvider.Workspace.AppConnection;
                    }
                    return _appConnection;
                }
            }

	    public string ID { get; set; }

	    public Guid UId { get; set; }

	    public string Name { get; set; }

        public LocalizableString Caption {
                // Created empty on first read. Assignment merges the new value into the existing
                // one rather than replacing it.
                get { return _caption ?? (_caption = new LocalizableString()); }
                set { _caption = LocalizableString.Merge(_caption, value); }
            }

            /// <summary>
            /// True when the collection was created in a schema other than its parent's. With no
            /// parent it returns false without caching. Once cached, later changes to the UIds or
            /// parent are not reflected.
            /// </summary>
            public bool IsInherited {
                get {
                    if (_isIsInheritedInitialized) {
                        return _isInherited;
                    }
                    if (ParentSchema == null) {
                        return false;
                    }
                    _isInherited = !CreatedInSchemaUId.Equals(ParentSchema.UId);
                    _isIsInheritedInitialized = true;
                    return _isInherited;
                }
            }

            /// <summary>
            /// True when modified in the parent schema but created elsewhere. For example, created
            /// in A and modified in B with parent B gives true; created and modified in B gives
            /// false.
            /// </summary>
            public bool IsOverride {
                get {
                    if (_isIsOverrideInitialized) {
                        return _isOverride;
                    }
                    if (ParentSchema == null) {
                        return false;
                    }
                    _isOverride = ModifiedInSchemaUId.Equals(ParentSchema.UId) &&
                        !ModifiedInSchemaUId.Equals(CreatedInSchemaUId);
                    _isIsOverrideInitialized = true;
                    return _isOverride;
                }
            }

	    public Guid CreatedInSchemaUId { get; set; }
	    public Guid ModifiedInSchemaUId { get; set; }

        public IMetaSchema ParentSchema
            {
                get { return _parentSchema; }
                set {
                    _parentSchema = value;
                    if (IsDesignMode) {
                        InitializeInnerPropertiesParentSchema();
                    }
                }
            }

	    public bool IsDesignMode { get; set; }

	    #endregion

        #region Methods: Public

        /// <summary>
        /// Null or empty IDs throw. Matching is ordinal and case-sensitive, and the first match
        /// wins.
        /// </summary>
        public Tab FindById(string id) {
                if (string.IsNullOrEmpty(id)) {
                    throw new ArgumentNullOrEmptyException("name");
                }
                foreach (var item in this) {
                    if (string.CompareOrdinal(item.ID, id) == 0) {
                        return item;
                    }
                }
                return null;
            }

        /// <summary>
        /// Same search as FindById, but a miss throws ItemNotFoundException with a localized
        /// message and the ID.
        /// </summary>
        public Tab GetById(string id) {
                if (string.IsNullOrEmpty(id)) {
                    throw new ArgumentNullOrEmptyException("name");
                }
                foreach (var item in this) {
                    if (string.CompareOrdinal(item.ID, id) == 0) {
                        return item;
                    }
                }
                throw new ItemNotFoundException(
                    new LocalizableString("Norlelia.UI.WebControls", "TabCollection.Exception.TabByIdNotFound"), id);
            }

            #endregion // Methods: Public
            #region Constructors: Public

            public TabCollection() { }

            #endregion // Constructors: Public
  }
    #endregion // Class: TabCollection
}
