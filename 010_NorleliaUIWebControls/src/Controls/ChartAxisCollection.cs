/*
 * Holds a chart's axes along with the designer state they need: a lazily resolved application
 * connection, a caption that merges on assignment, and schema identifiers from which the
 * inheritance and override flags are derived. Setting ParentSchema while IsDesignMode is already
 * true pushes the schema and design flag down to every designer-visible inner property and every
 * axis, so IsDesignMode must be set first.
 */
using System;
using System.ComponentModel.Design;
using System.Web;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.UI.WebControls.Utilities;

namespace Norlelia.UI.WebControls.Controls
{
	#region Class: ChartAxisCollection

	/// <summary>
	/// Предоставляет базовый класс для коллекций осей диаграммы.
	/// </summary>
	public class ChartAxisCollection: ItemsCollection<ChartAxis>, IDesignItem, IContainerControl
	{

		#region Properties: Public

		private AppConnection _appConnection;
		public AppConnection AppConnection {
			get {
				// Resolved on first use and kept once non-null. With no parent schema it comes
				// from the web application state; otherwise it comes through the page schema's
				// workspace, so ParentSchema must then be a PageSchema.
				return _appConnection ?? (_appConnection = ParentSchema == null ? HttpContext.Current.Application["AppConnection"] as AppConnection :
					((PageSchema)ParentSchema).SchemaManagerProvider.Workspace.AppConnection);
			}
		}

		public string ID {
			get;
			set;
		}

		public Guid UId {
			get;
			set;
		}

		public string Name {
			get;
			set;
		}

		private LocalizableString _caption;
		public LocalizableString Caption {
			get {
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				// Merges the value into the existing caption rather than replacing it. The getter
				// creates an empty caption on first read.
				_caption = LocalizableString.Merge(_caption, value);
			}
		}

		private bool _isIsInheritedInitialized;
		private bool _isInherited;
		public bool IsInherited {
			get {
				if (_isIsInheritedInitialized) {
					return _isInherited;
				}
				if (ParentSchema == null) {
					return false;
				}
				// Inherited means created in a schema other than the parent. The result is cached
				// once computed, so later changes to CreatedInSchemaUId or ParentSchema are not
				// seen.
				_isInherited = !CreatedInSchemaUId.Equals(ParentSchema.UId);
				_isIsInheritedInitialized = true;
				return _isInherited;
			}
		}

		private bool _isIsOverrideInitialized;
		private bool _isOverride;
		public bool IsOverride {
			get {
				if (_isIsOverrideInitialized) {
					return _isOverride;
				}
				if (ParentSchema == null) {
					return false;
				}
				// True only when modified in this schema but created elsewhere. For example,
				// created in schema A and modified in the parent B gives true.
				_isOverride = ModifiedInSchemaUId.Equals(ParentSchema.UId) && !ModifiedInSchemaUId.Equals(CreatedInSchemaUId);
				_isIsOverrideInitialized = true;
				return _isOverride;
			}
		}

		public Guid CreatedInSchemaUId {
			get;
			set;
		}

		public Guid ModifiedInSchemaUId {
			get;
			set;
		}

		private IMetaSchema _parentSchema;
		public IMetaSchema ParentSchema {
			get {
				return _parentSchema;
			}
			set {
				_parentSchema = value;
				if (IsDesignMode) {
					InitializeInnerPropertiesParentSchema();
				}
			}
		}

		public bool IsDesignMode {
			get;
			set;
		}

		#endregion

		#region Methods: Private

		private void InitializeInnerPropertiesParentSchema() {
			if (GuidUtilities.IsEmpty(CreatedInSchemaUId)) {
				// An item with no creation schema is stamped as created and modified here, so both
				// IsInherited and IsOverride come out false.
				CreatedInSchemaUId = ModifiedInSchemaUId = _parentSchema.UId;
			}
			DesignModeClassDescriptor descriptor = AppConnection.DesignModeClassResolver.ResolveClass(GetType(),
				DesignModeItemKind.Inner, DesignModeUsageType.Writable);
			foreach (DesignModePropertyDescriptor propertyDescriptor in descriptor.InnerProperties) {
				IDesignItem inner = propertyDescriptor.PropertyInfo.GetValue(this, null) as IDesignItem;
				// Design mode is set before ParentSchema so that each child's setter sees it and
				// recurses into its own children.
				inner.IsDesignMode = IsDesignMode;
				inner.ParentSchema = _parentSchema;
			}
			foreach (IDesignItem design in this) {
				design.IsDesignMode = IsDesignMode;
				design.ParentSchema = _parentSchema;
			}
		}

		#endregion

	}

	#endregion
}
