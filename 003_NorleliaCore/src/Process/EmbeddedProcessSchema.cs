/*
 * Describes a process schema that lives inside another schema. It can be tied to an owning
 * ProcessBasedSchema and fixes several design flags: it always reports itself enabled, kept in
 * memory rather than the database, and not logged. Its parent schema is resolved lazily on first
 * read and cached until it is assigned again. The lookup tries the owner's parent events schema
 * and falls back to the manager's default embedded schema. Item names get the item's UId appended,
 * and index generation probes base elements, methods and localizable strings by substring match
 * until a free numeric suffix is found.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using System.Globalization;

	/// <summary>
	/// Process schema which can contains in another process.
	/// </summary>
	[MetaType("{0DE5FEAD-6D0B-45F2-9879-4A91CE31D8A4}")]
	[DesignModeProperty(Name = "Caption", IsRequired = false)]
	[DesignModeProperty(Name = "SerializeToDB", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "SerializeToMemory", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "Tag", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "Enabled", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "Version", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "IsLogging", UsageType = DesignModeUsageType.None, DefValue = false)]
	public class EmbeddedProcessSchema : ProcessSchema
	{
		#region Constructors: Public

		/// <summary>
		/// .ctor
		/// </summary>
		public EmbeddedProcessSchema(ProcessSchemaManager processSchemaManager) : base(processSchemaManager) {
		}

		/// <summary>
		/// .ctor
		/// </summary>
		/// <param name="processSchemaManager">Process schema manager.</param>
		/// <param name="ownerSchema">Parent schema, which will own this instance of process schema.</param>
		public EmbeddedProcessSchema(ProcessSchemaManager processSchemaManager, ProcessBasedSchema ownerSchema)
				: this(processSchemaManager) {
			// Without an owner, the ParentSchema getter skips the owner chain and, unless a parent
			// is already held, ends at the manager's default embedded schema.
			OwnerSchema = ownerSchema;
		}

		/// <summary>
		/// .ctor
		/// </summary>
		public EmbeddedProcessSchema(EmbeddedProcessSchema source)
				: base(source) {
		}

		#endregion

		#region Properties: Public

		/// <inheritdoc cref="DesignSchemaItem.Enabled"/>
		[MetaTypeProperty("{2CC8DD97-3C3A-4AD3-9C50-41DE5BF224B6}", DefValue = false, IsExtraProperty = false)]
		public override bool Enabled {
			get {
				// Fixed to true whatever the metadata holds; the attribute default of false is not
				// read by this getter.
				return true;
			}
		}

		#region Process Schema Properties: ParentSchema

		/// <summary>
		/// Marks that _parentSchema holds a resolved or assigned value; while false, the getter
		/// recomputes it on each read.
		/// </summary>
		private bool _isParentSchemaInitialized;
		private ProcessSchema _parentSchema;

		/// <summary>
		/// <inheritdoc cref="ProcessSchema.ParentSchema"/>
		/// </summary>
		public override ProcessSchema ParentSchema {
			get {
				if (!_isParentSchemaInitialized) {
					Guid empty = Guid.Empty;
					// With no parent UId stored, the owner's parent events schema is used when the
					// whole owner chain exists.
					if (empty.Equals(ParentSchemaUId)) {
						if ((OwnerSchema != null) && (OwnerSchema.ParentProcessBasedSchema != null)) {
							_parentSchema = OwnerSchema.ParentProcessBasedSchema.EventsProcessSchema;
						}
					} else {
						// With a UId stored, an already held _parentSchema is kept; otherwise the
						// owner's parent events schema is taken, so the stored UId itself is not
						// used for the lookup here.
						if ((_parentSchema == null) && (OwnerSchema != null)
								&& (OwnerSchema.ParentProcessBasedSchema != null)) {
							_parentSchema = OwnerSchema.ParentProcessBasedSchema.EventsProcessSchema;
						}
					}
					// Either branch can leave null when there is no owner or the owner has no
					// parent, so the manager's default embedded schema is the last resort.
					if (_parentSchema == null) {
						_parentSchema = ProcessSchemaManager.DefEmbeddedProcessSchema;
					}
					_isParentSchemaInitialized = true;
				}
				return _parentSchema;
			}
			set {
				// Keeps ParentSchemaUId in step with the object; assigning null stores Guid.Empty
				// and caches null, so later reads return null without falling back to the default.
				ParentSchemaUId = (value == null) ? Guid.Empty : value.UId;
				_parentSchema = value;
				_isParentSchemaInitialized = true;
			}
		}

		#endregion

		#region Process Schema Properties: SerializeToDB

		/// <inheritdoc cref="DesignSchemaItem.SerializeToDB"/>
		public override bool SerializeToDB {
			get {
				return false;
			}
		}

		#endregion

		#region Process Schema Properties: SerializeToMemory

		/// <inheritdoc cref="DesignSchemaItem.SerializeToMemory"/>
		public override bool SerializeToMemory {
			get {
				return true;
			}
		}

		#endregion

		/// <inheritdoc cref="ProcessSchema.IsLogging"/>
		public override bool IsLogging {
			get {
				return false;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Returns the first base element, then method, then localizable string whose name contains
		/// the text, or null; being a substring test, an item named 'Task12' matches the probe
		/// 'Task1'.
		/// </summary>
		private MetaItem ContainsElementByName(string name) {
			MetaItem element = BaseElements.FirstOrDefault(baseElement => baseElement.Name.Contains(name));
			if (element == null) {
				element = Methods.FirstOrDefault(method => method.Name.Contains(name));
			}
			if (element == null) {
				element = LocalizableStrings.FirstOrDefault(lczString => lczString.Name.Contains(name));
			}
			return element;
		}

		#endregion

		#region Methods: Protected

		/// <inheritdoc cref="DesignSchemaItem.InitializeProperties"/>
		protected override void InitializeProperties() {
			base.InitializeProperties();
			// Replaces whatever name the base initialization assigned.
			Name = "EmbeddedProcess";
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc cref="DesignSchemaItem.SetUniqueNameAndCaptionForItem(IDesignItem, DesignModeClassDescriptor, int)"/>
		public override void SetUniqueNameAndCaptionForItem(IDesignItem item,
				DesignModeClassDescriptor classDescriptor, int index) {
			base.SetUniqueNameAndCaptionForItem(item, classDescriptor, index);
			// The UId is appended as 32 hex digits without hyphens, so a base name 'ScriptTask1'
			// becomes 'ScriptTask1_' followed by those digits.
			item.Name = item.Name + "_" + item.UId.ToString("N");
		}

		/// <inheritdoc cref="ISchemaManager.GenerateItemUniqueIndex(string)"/>
		public override int GenerateItemUniqueIndex(string namePrefix) {
			int counter = 0;
			string nextNamePrefix;
			// Tries prefix+1, prefix+2 and so on; with prefix 'Task' and items 'Task1' and
			// 'Task2', both probes match, 'Task3' finds nothing and 3 is returned, while an item
			// 'Task10' alone would already block 'Task1'.
			do {
				counter++;
				// Invariant culture keeps the appended digits independent of the current culture.
				nextNamePrefix = namePrefix + counter.ToString(CultureInfo.InvariantCulture);
			} while (ContainsElementByName(nextNamePrefix) != null );
			return counter;
		}

		/// <inheritdoc cref="ICloneable.Clone()"/>
		public override object Clone() {
			// The copy constructor sets none of this class's fields, so the clone starts with its
			// parent unresolved and resolves it again on first read.
			return new EmbeddedProcessSchema(this);
		}

		#endregion

	}
}
