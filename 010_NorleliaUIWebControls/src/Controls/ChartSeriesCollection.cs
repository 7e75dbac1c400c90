/*
 * Holds a chart's series and gives the collection its own design-time identity: an ID, UId, name
 * and caption, plus creation and modification schema identifiers that yield the inheritance and
 * override flags. These five identity values are written to and read from metadata under short
 * keys. Assigning ParentSchema while IsDesignMode is already true propagates the schema and design
 * flag to inner designer properties and to every series, so IsDesignMode has to be set first. The
 * collection reports itself as a non-visible control.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using Norlelia.Common;
using Norlelia.UI.WebControls.Utilities;
using Norlelia.UI.WebControls.Utilities.Json;
using System.Web;
using Norlelia.Core;

namespace Norlelia.UI.WebControls.Controls
{

	#region Class: ChartSeriesCollection

	/// <summary>
	/// Предоставляет базовый класс для коллекций серий диаграммы.
	/// </summary>
	[DesignModeClass(UsageType = DesignModeUsageType.None)]
	[PageDesigner(typeof(ChartSeriesControlPageDesigner))]
	public class ChartSeriesCollection: ItemsCollection<ChartSeries>, IDesignItem, IContainerControl,
		IPageSchemaControlInstance, IMetaDataSerializable
	{

		#region Constants: Private

		/// <summary>
		/// Metadata keys. WriteMetaData and ReadMetaData must use the same constants, or stored
		/// values will not load back.
		/// </summary>
		private const string IDPropertyName = "HQ1";

		private const string UIdPropertyName = "HQ2";

		private const string NamePropertyName = "HQ3";

		private const string CreatedInSchemaUIdPropertyName = "HQ4";

		private const string ModifiedInSchemaUIdPropertyName = "HQ5";

		#endregion

		#region Fields: Private

		/// <summary>
		/// A single static instance is shared by all collections and returned directly, so changing
		/// it affects every instance.
		/// </summary>
		private static readonly Collection<string> _captionDependences = new Collection<string>() {"Name"};

		#endregion

		#region Properties: Public

		public virtual bool IsVisibleControl {
			get {
				return false;
			}
		}

		public virtual Collection<string> CaptionDependences {
			get {
				return _captionDependences;
			}
		}

		private AppConnection _appConnection;
		public AppConnection AppConnection {
			get {
				// Cached once non-null. With no parent schema it falls back to the web application
				// state; otherwise ParentSchema is cast to PageSchema.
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
				// Merges into the current caption instead of overwriting it.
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
				// Computed only once a parent schema exists, then cached, so later edits to
				// CreatedInSchemaUId are ignored.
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
				// Modified here but created in another schema, e.g. created in A and modified in
				// parent B gives true.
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
				// Newly added collections with an empty creation schema become owned by this
				// schema, which makes both flags false.
				CreatedInSchemaUId = ModifiedInSchemaUId = _parentSchema.UId;
			}
			DesignModeClassDescriptor descriptor = AppConnection.DesignModeClassResolver.ResolveClass(GetType(),
				DesignModeItemKind.Inner, DesignModeUsageType.Writable);
			foreach (DesignModePropertyDescriptor propertyDescriptor in descriptor.InnerProperties) {
				IDesignItem inner = propertyDescriptor.PropertyInfo.GetValue(this, null) as IDesignItem;
				// The flag is set before the schema so the child's ParentSchema setter runs its
				// own propagation.
				inner.IsDesignMode = IsDesignMode;
				inner.ParentSchema = _parentSchema;
			}
			foreach (IDesignItem design in this) {
				design.IsDesignMode = IsDesignMode;
				design.ParentSchema = _parentSchema;
			}
		}

		#endregion

		#region Methods: Public

		public void WriteMetaData(DataWriter writer) {
			// Each value is paired with an empty default (string.Empty or Guid.Empty).
			writer.WriteValue(IDPropertyName, ID, string.Empty);
			writer.WriteValue(UIdPropertyName, UId, Guid.Empty);
			writer.WriteValue(NamePropertyName, Name, string.Empty);
			writer.WriteValue(CreatedInSchemaUIdPropertyName, CreatedInSchemaUId, Guid.Empty);
			writer.WriteValue(ModifiedInSchemaUIdPropertyName, ModifiedInSchemaUId, Guid.Empty);
		}

		public void ReadMetaData(DataReader reader) {
			// Reads entries until the current name is null or empty. Keys may come in any order,
			// unknown keys are skipped, and a missing key leaves its property unchanged.
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				switch (reader.CurrentName) {
					case IDPropertyName :
						ID = reader.GetStringValue();
						break;
					case UIdPropertyName :
						UId = reader.GetGuidValue();
						break;
					case NamePropertyName :
						Name = reader.GetStringValue();
						break;
					case CreatedInSchemaUIdPropertyName :
						CreatedInSchemaUId = reader.GetGuidValue();
						break;
					case ModifiedInSchemaUIdPropertyName :
						ModifiedInSchemaUId = reader.GetGuidValue();
						break;
				}
				// Advances for every entry, including unrecognised ones, so the loop always moves
				// forward.
				reader.Read();
			}
		}

		#endregion
	}

	#endregion
}
