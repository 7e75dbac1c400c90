/*
 * Describes one stage of a dynamic case schema: its own settings, the elements nested inside it,
 * and how it is read from and written to metadata. ApplyMetaDataValue restores properties one name
 * at a time, and WriteMetaData writes them back, passing the writer a default value for each.
 * Nested elements share the stage's parent schema, which the ParentMetaSchema setter pushes down
 * to them and cloning reassigns. At run time the stage also acts as a factory for the process
 * element that executes it.
 */
namespace Norlelia.Core.DcmProcess
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.Process;

	[MetaType("DB14E83F-315B-46A4-B8A2-88F0851DC5EC")]
	[DesignModeProperty(Name = "Elements",
		MixedCollectionItemTypesProvider = typeof(ProcessSchemaFlowElementTypesProvider))]
	[DesignModeProperty(Name = "ParentStageUId")]
	[DesignModeProperty(Name = "Color")]
	[DesignModeProperty(Name = "StageRecordId")]
	[DesignModeProperty(Name = "IsSuccessful")]
	[DesignModeProperty(Name = "TransitionType")]
	public class DcmSchemaStage : BaseProcessSchemaElement, IProcessElementInstanceFactory
	{
		#region Constants: Private

		private const string ElementsPropertyName = "Elements";
		private const string ParentStageUIdPropertyName = "ParentStageUId";
		private const string ColorPropertyName = "Color";
		private const string StageRecordIdPropertyName = "StageRecordId";
		private const string IsSuccessfulPropertyName = "IsSuccessful";
		private const string TransitionTypePropertyName = "TransitionType";

		#endregion

		#region Fields: Private

		private BaseProcessSchemaFactoryMetaItemCollection<DcmSchemaElement> _elements;

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Copy constructor used by Clone. Elements are cloned one by one rather than shared, so
		/// changing the copy's elements leaves the source's elements untouched.
		/// </summary>
		protected DcmSchemaStage(DcmSchemaStage source) : base(source) {
			Color = source.Color;
			ParentStageUId = source.ParentStageUId;
			StageRecordId = source.StageRecordId;
			IsSuccessful = source.IsSuccessful;
			TransitionType = source.TransitionType;
			CloneElements(source);
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// A new stage starts as successful. This matches the default of true that WriteMetaData
		/// passes to the writer for IsSuccessful.
		/// </summary>
		public DcmSchemaStage() : base() {
			IsSuccessful = true;
		}

		#endregion

		#region Properties: Public

		public override IMetaSchema ParentMetaSchema {
			get {
				return base.ParentMetaSchema;
			}
			// Setting the parent schema also sets it on every element already in Elements, so
			// nested elements point at the same schema as the stage.
			set {
				base.ParentMetaSchema = value;
				foreach (DcmSchemaElement element in Elements) {
					element.ParentMetaSchema = value;
				}
			}
		}

		[MetaTypeProperty("{4CB17F68-40C8-4198-AA2B-0AE752BE2FA1}")]
		public Guid ParentStageUId { get; set; }

		[MetaTypeProperty("{2FD5ACA7-9B7C-4E08-B178-77A417FC00DF}")]
		public string Color { get; set; }

		[MetaTypeProperty("{E75C4062-A69E-47A4-A7E5-E3085B5EF912}")]
		public Guid StageRecordId { get; set; }

		[MetaTypeProperty("{EC46304D-CD42-42A7-9130-1E379BDF7CF3}")]
		public bool IsSuccessful { get; set; }

		[MetaTypeProperty("{D45B9E7E-9214-4F9C-A469-82A98C0A29EA}")]
		public TransitionType TransitionType { get; set; }

		public BaseProcessSchemaFactoryMetaItemCollection<DcmSchemaElement> Elements {
			get {
				// The collection is created on first access and takes the parent schema that is
				// current at that moment; the cast requires that schema to be a MetaSchema.
				return _elements ?? (_elements = new BaseProcessSchemaFactoryMetaItemCollection<DcmSchemaElement> {
					ParentMetaSchema = (MetaSchema)ParentMetaSchema
				});
			}
		}

		public bool IsDefault {
			get; set;
		}

		public bool IsAlternative {
			get {
				// A stage counts as alternative when it names a parent stage; an empty Guid makes
				// this false.
				return ParentStageUId.IsNotEmpty();
			}
		}

		#endregion

		#region Methods: Private

		private void CloneElements(DcmSchemaStage source) {
			// Clears the list first, so any elements created by an earlier access are not kept
			// next to the clones.
			Elements.Clear();
			foreach (DcmSchemaElement sourceElement in source.Elements) {
				DcmSchemaElement element = (DcmSchemaElement)sourceElement.Clone();
				// Each clone is bound to this stage's parent schema instead of keeping the schema
				// of the source stage.
				element.ParentMetaSchema = ParentMetaSchema;
				Elements.Add(element);
			}
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			// Called once for each property name. Names not matched here are handled only by the
			// base call above.
			string name = reader.CurrentName;
			if (name == ParentStageUIdPropertyName) {
				ParentStageUId = reader.GetGuidValue();
			} else if (name == ColorPropertyName) {
				Color = reader.GetStringValue();
			} else if (name == StageRecordIdPropertyName) {
				StageRecordId = reader.GetGuidValue();
			} else if (name == ElementsPropertyName) {
				// Elements are stored as a nested collection. The reader steps into it, the
				// collection reads its items, and ReadOut returns to the stage level. This mirrors
				// the start and finish collection pair that WriteMetaData writes.
				reader.ReadInto();
				Elements.ReadMetaData(reader);
				reader.ReadOut();
			} else if (name == IsSuccessfulPropertyName) {
				IsSuccessful = reader.GetBoolValue();
			} else if (name == TransitionTypePropertyName) {
				TransitionType = reader.GetEnumValue<TransitionType>();
			}
		}

		/// <summary>
		/// <see cref="IMetaItem.InitializeLocalizableValues(IResourceStorage, string, string)"/>
		/// </summary>
		protected internal override void InitializeLocalizableValues(IResourceStorage storage,
				string resourceManagerName, string resourceGroupName) {
			base.InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName);
			// Each element gets its own resource group. For a stage group "G" and an element named
			// "E", the group is "G.Elements.E".
			var elementsGroupName = resourceGroupName + ".Elements";
			Elements.ForEach(element => element.InitializeLocalizableValues(storage, resourceManagerName,
				elementsGroupName + "." + element.Name));
		}

		/// <summary>
		/// <see cref="IMetaItem.GetLocalizableValues(ICollection{LocalizableValue},bool)"/>
		/// </summary>
		protected internal override void GetLocalizableValues(ICollection<LocalizableValue> values,
				bool includeInherited) {
			base.GetLocalizableValues(values, includeInherited);
			Elements.ForEach(item => item.GetLocalizableValues(values, includeInherited));
		}

		/// <summary>
		/// <see cref="IResourceSource.LoadLocalizableValues()"/>
		/// </summary>
		protected internal override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			Elements.ForEach(element => element.LoadLocalizableValues());
		}

		#endregion

		#region Methods: Public

		protected internal bool CanSkipAutoTransition() {
			// Returns true in two independent cases, because && binds tighter than ||. The first
			// is a stage with no elements and a transition type other than the default. The second
			// is TransitionType AfterRequired with every element optional. For example, an
			// AfterRequired stage with no elements returns true through the second branch, since
			// All over an empty collection is true.
			return Elements.IsEmpty() && TransitionType != default(TransitionType) ||
				TransitionType == TransitionType.AfterRequired && Elements.All(element=>
					element.RequiredType == RequiredType.Optional);
		}

		public override FlowElement CreateFlowElement(FlowSchema flowSchema) {
			return flowSchema.CreateFlowElement(UId, Name, "UT");
		}

		/// <summary>
		/// <see cref="MetaItem.GetMetaItems(ICollection{IMetaItem})"/>.
		/// </summary>
		public override void GetMetaItems(ICollection<IMetaItem> metaItems) {
			base.GetMetaItems(metaItems);
			Elements.GetMetaItems(metaItems);
		}

		/// <summary>
		/// <see cref="MetaItem.WriteMetaData(DataWriter)"/>
		/// </summary>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Each value is written together with its default. The default for IsSuccessful is
			// true, matching the constructor, and TransitionType is written as an int compared
			// against the enum's default value.
			writer.WriteValue(ParentStageUIdPropertyName, ParentStageUId, Guid.Empty);
			writer.WriteValue(ColorPropertyName, Color, null);
			writer.WriteValue(StageRecordIdPropertyName, StageRecordId, Guid.Empty);
			// Elements are always written as a collection, even when empty. The start and finish
			// markers are the ones that ApplyMetaDataValue steps through with ReadInto and
			// ReadOut.
			writer.WriteStartCollection(ElementsPropertyName);
			Elements.WriteMetaData(writer);
			writer.WriteFinishCollection();
			writer.WriteValue(IsSuccessfulPropertyName, IsSuccessful, true);
			writer.WriteValue(TransitionTypePropertyName, (int)TransitionType, (int)default(TransitionType));
		}

		/// <summary>
		/// <see cref="MetaItem.MetaItemClone()" />
		/// </summary>
		public override object Clone() {
			return new DcmSchemaStage(this);
		}

		#region IProcessElementInstanceFactory

		public ProcessFlowElement CreateProcessElement(UserConnection userConnection) {
			DcmStageUserTask processElement = new DcmStageUserTask(userConnection);
			// The default stage's task is neither logged nor serialized to the database. All other
			// stages keep the true values set by the DcmStageUserTask constructor.
			if (IsDefault) {
				// Disable logging for default stage
				processElement.IsLogging = false;
				processElement.SerializeToDB = false;
			}
			return processElement;
		}

		#endregion

		#endregion
	}
}
