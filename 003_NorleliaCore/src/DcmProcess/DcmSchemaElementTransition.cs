namespace Norlelia.Core.DcmProcess
{
	using Norlelia.Common;
	using Norlelia.Core.Process;

	#region Class: DcmSchemaElementTransition

	/// <summary>
	/// The meta property names BL1 and IO1 must match the names used when reading and writing
	/// metadata.
	/// </summary>
	[MetaTypeAttribute("{E6C709AA-FFBD-4926-AB92-C94A7E67D0A7}")]
	[DesignModeProperty(Name = "TypeName", MetaPropertyName = "BL1")]
	[DesignModeProperty(Name = "ElementUId", MetaPropertyName = "IO1")]
	public class DcmSchemaElementTransition : BaseProcessSchemaItem
	{

		#region Constants: Protected

		/// <summary>
		/// Process schema element UId property name.
		/// </summary>
		protected const string ElementUIdPropertyName = "IO1";

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Copy constructor used by Clone. Subclasses copy their own fields after this runs.
		/// </summary>
		protected DcmSchemaElementTransition(DcmSchemaElementTransition source) : base(source) {
			ElementUId = source.ElementUId;
		}

		#endregion

		#region Constructors: Public

		public DcmSchemaElementTransition() {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Global identifier schema element.
		/// </summary>
		[MetaTypeProperty("{CE73CB42-371C-480E-B006-81BE012C0643}")]
		public System.Guid ElementUId {
			// UId of the target element. An empty value makes Validate fail.
			get; set;
		}

		/// <summary>
		/// Target element transition.
		/// </summary>
		public BaseProcessSchemaElement TargetElement {
			get {
				// Looked up on every access. Returns null when no element with that UId exists in
				// the parent schema.
				return FindElement(ElementUId);
			}
		}

		/// <summary>
		/// Source element transition.
		/// </summary>
		public virtual BaseProcessSchemaElement SourceElement {
			get {
				// By default the source is the container of the target element. With no target,
				// the lookup uses Guid.Empty.
				var sourceGuid = TargetElement != null ? TargetElement.ContainerUId : System.Guid.Empty;
				return FindElement(sourceGuid);
			}
		}

		/// <summary>
		/// Indicates if the conversion is by default.
		/// </summary>
		public virtual bool IsDefault {
			get {
				// Only the default transition subclass returns true.
				return false;
			}
		}

		#endregion

		#region Methods: Protected

		/// <inheritdoc />
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			string innerName = reader.CurrentName;
			if (innerName == ElementUIdPropertyName) {
				ElementUId = reader.GetGuidValue();
			} 
		}
		
		/// <summary>
		/// Checks the status of the conversion.
		/// </summary>
		/// <exception cref="ValidateException"></exception>
		protected virtual void CheckIsValid() {
			if (!Validate()) {
				// Falls back to the raw UId in the error message when the target element cannot be
				// found.
				var elementName = TargetElement != null ? TargetElement.Name : ElementUId.ToString();
				throw new ValidateException(string.Format(
					(string)new LocalizableString("Norlelia.Core", "DcmSchema.Exception.NotValid.Transitions"), elementName));
			}
		}

		/// <summary>
		/// Searches for an element of the scheme by the specified identifier.
		/// </summary>
		/// <param name="elementUId">The identifier of the element being searched for.</param>
		/// <returns>A feature with the given identifier.</returns>
		protected BaseProcessSchemaElement FindElement(System.Guid elementUId) {
			// Assumes ParentMetaSchema is a BaseProcessSchema. Any other type makes the cast
			// throw.
			return ((BaseProcessSchema)ParentMetaSchema).BaseElements.FindByUId(elementUId);
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc />
		public override object Clone() {
			return new DcmSchemaElementTransition(this);
		}

		/// <inheritdoc />
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(ElementUIdPropertyName, ElementUId, System.Guid.Empty);
		}

		/// <summary>
		/// Checks whether the transition is valid.
		/// </summary>
		/// <returns>True if the transition is valid; in all other cases - false.</returns>
		public virtual bool Validate() {
			// The base rule only requires a target UId. Subclasses add further rules.
			return ElementUId.IsNotEmpty();
		}

		#endregion
	}

	#endregion
}
