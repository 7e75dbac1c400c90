namespace Norlelia.Core.Process
{
	using System;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	/// <summary>
	/// User task server process schema element.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", DefNamePrefix = "UserTask")]
	[DesignModeProperty(Name = "Caption", UsageType = DesignModeUsageType.General,
		ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "FillColor", UsageType = DesignModeUsageType.None,
		MetaPropertyName = FillColorPropertyName)]
	[DesignModeProperty(Name = "TaskSchemaManagerName", UsageType = DesignModeUsageType.None,
		MetaPropertyName = TaskSchemaManagerNamePropertyName)]
	[DesignModeProperty(Name = "SchemaUId", MetaPropertyName = SchemaUIdPropertyName, 
		UsageType = DesignModeUsageType.General, IsRequired = true, 
		ValuesProvider = "ProcessUserTaskSchemaManagerExceptedUIdValuesProvider")]
	[DesignModeProperty(Name = "AfterActivitySaveScript", DefValue = "",
		Editor = "xtype=memoedit;height=440;margin=1;isScriptEditor=true;",
		Group = "Behaviour", Position = 10, UsageType = DesignModeUsageType.Advanced,
		MetaPropertyName = AfterActivitySaveScriptPropertyName)]
	[MetaType("{74E1A78F-DFBC-4eb4-B545-97656C3A9308}")]
	public class ProcessSchemaUserTask : ProcessSchemaTask
	{

		#region Constants

		/// <summary>
		/// Keys differ from the base task's so the two classes' properties cannot collide in saved
		/// metadata.
		/// </summary>
		private const string FillColorPropertyName = "J2";
		private const string TaskSchemaManagerNamePropertyName = "J5";
		private const string SchemaUIdPropertyName = "J6";
		private const string AfterActivitySaveScriptPropertyName = "J7";
		private const string UserTaskImageName = "usertask-img-main.png";

		#endregion

		#region Fields

		/// <summary>
		/// UId of the process schema, necessary for execution.
		/// </summary>
		private Guid _schemaUId;

		/// <summary>
		/// Flag, the process scheme image is initialized.
		/// </summary>
		private bool _isImageUriInitialized;

		/// <summary>
		/// Scheme image url.
		/// </summary>
		private string _imageUri;

		/// <summary>
		/// Flag, the nested scheme is initialized.
		/// </summary>
		private bool _isSchemaInitialized;

		/// <summary>
		/// Nested human tasks schema.
		/// </summary>
		private ProcessUserTaskSchema _schema;

		/// <summary>
		/// Human task schema manager code.
		/// </summary>
		private string _taskSchemaManagerName = "ProcessUserTaskSchemaManager";
		private string _afterActivitySaveScript = string.Empty;

		#endregion

		#region Constructors

		/// <summary>
		/// Instantiates a new <see cref="ProcessSchemaUserTask"/> instance.
		/// </summary>
		public ProcessSchemaUserTask() {
			Initialize();
		}

		/// <summary>
		/// Instantiates a new <see cref="ProcessSchemaUserTask"/> instance.
		/// </summary>
		/// <param name="source">Source instance.</param>
		public ProcessSchemaUserTask(ProcessSchemaUserTask source)
				: base(source) {
			// Assigned to the field, so the copy skips parameter synchronization and reloads its
			// schema lazily on first use.
			_schemaUId = source.SchemaUId;
			Position = source.Position;
			FillColor = source.FillColor;
			TaskSchemaManagerName = source.TaskSchemaManagerName;
			AfterActivitySaveScript = source.AfterActivitySaveScript;
			Initialize();
		}

		/// <summary>
		/// Instantiates a new <see cref="ProcessSchemaUserTask"/> instance.
		/// </summary>
		/// <param name="processSchema"><see cref="ProcessSchema"/> instance.</param>
		public ProcessSchemaUserTask(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		/// <summary>
		/// Instantiates a new <see cref="ProcessSchemaUserTask"/> instance.
		/// </summary>
		/// <param name="processSchema"><see cref="ProcessSchema"/> instance.</param>
		/// <param name="taskSchemaManagerName">Human task schema manager code.</param>
		/// <param name="taskSchemaUId">UId of the human task schema.</param>
		public ProcessSchemaUserTask(ProcessSchema processSchema, string taskSchemaManagerName, Guid taskSchemaUId)
				: base(processSchema) {
			TaskSchemaManagerName = taskSchemaManagerName;
			// Setting SchemaUId before reading Schema lets the getter load it; an unknown UId
			// makes Schema null and the next line throws.
			SchemaUId = taskSchemaUId;
			Name = Schema.Name;
			Caption = new LocalizableString(Schema.Caption);
			Initialize();
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// UId of the human task schema.
		/// </summary>
		[MetaTypeProperty("{080847EC-92CE-42e2-8E4D-394E7B523485}")]
		public override Guid SchemaUId {
			get => _schemaUId;
			set {
				_schemaUId = value;
				_isSchemaInitialized = false;
				_schema = null;
				// The image depends on the schema, so it is recomputed along with it.
				_isImageUriInitialized = false;
				SynchronizeParameters();
			}
		}

		/// <summary>
		/// UId of the schema referenced by the human task schema.
		/// </summary>
		public override Guid EntitySchemaUId { get; set; }

		/// <summary>
		/// Url user task schema image.
		/// </summary>
		public override string ImageUri {
			get {
				if (!_isImageUriInitialized) {
					// A schema with its own large image uses it; otherwise the element falls back
					// to the resource image, defaulting the name when none is set.
					if (Schema != null && Schema.LargeImage.HasValue) {
						_imageUri = ImageUrlBuilder.GetImageUrl(TaskSchemaManagerName, SchemaUId, "LargeImage");
					} else {
						if (string.IsNullOrEmpty(ImageName)) {
							ImageName = UserTaskImageName;
							ImageList = "Norlelia.Core";
						}
						_imageUri = ImageUrlBuilder.GetImageUrl(ImageList, ImageName, "res");
					}
					_isImageUriInitialized = true;
				}
				return _imageUri;
			}
		}

		/// <summary>
		/// Nested human task schema.
		/// </summary>
		public ProcessUserTaskSchema Schema {
			get {
				if (_isSchemaInitialized) {
					return _schema;
				}
				// The cast throws if the named manager does not handle ProcessUserTaskSchema.
				var taskUserSchemaManager = (SchemaManager<ProcessUserTaskSchema>)BaseProcessSchema
					.SchemaManagerProvider.GetManager(TaskSchemaManagerName);
				if (_schemaUId.IsEmpty() || taskUserSchemaManager.FindItemByUId(_schemaUId) == null) {
					_schema = null;
				} else {
					_schema = IsSerializedFromMetaData
						? taskUserSchemaManager.GetInstanceFromMetaData(_schemaUId)
						: taskUserSchemaManager.GetInstanceByUId(_schemaUId);
					// SerializeToDB is copied only from user task schemas that have it set; it
					// never turns off here.
					if (_schema.SerializeToDB && _schema.IsUserTask) {
						SerializeToDB = _schema.SerializeToDB;
					}
				}
				_isSchemaInitialized = true;
				return _schema;
			}
			set {
				if (_schema == value) {
					return;
				}
				_schema = value;
				_schemaUId = _schema != null ? _schema.UId : Guid.Empty;
				_isSchemaInitialized = true;
			}
		}

		/// <summary>
		/// Human task schema manager code.
		/// </summary>
		[MetaTypeProperty("{1BA3647A-43B6-49cc-A972-4A3332666A5C}")]
		public string TaskSchemaManagerName {
			get {
				return _taskSchemaManagerName;
			}
			set {
				_taskSchemaManagerName = value;
			}
		}

		/// <summary>
		/// Zipped script executing after the human task activity.
		/// </summary>
		public byte[] ZipAfterActivitySaveScript {
			get {
				// Reading always gives null; this property only takes zipped script text in,
				// decoding it as UTF-8 after unzipping.
				return null;
			}
			set {
				_afterActivitySaveScript = Encoding.UTF8.GetString(Compressor.UnZip(value));
			}
		}

		/// <summary>
		/// Script executing after the human task activity.
		/// </summary>
		[MetaTypeProperty("{116E850D-2D73-44F1-B9E1-3523919006CD}")]
		public virtual string AfterActivitySaveScript {
			get {
				return _afterActivitySaveScript;
			}
			set {
				_afterActivitySaveScript = value;
			}
		}

		#endregion

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "UT";
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Deserializes the object's property with the specified name.
		/// </summary>
		/// <param name="reader">The <see cref="DataReader"/> object with deserialized data.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case SchemaUIdPropertyName:
					// Set on the field so loading does not resynchronize parameters or reset the
					// image cache.
					_schemaUId = reader.GetGuidValue();
					break;
				case TaskSchemaManagerNamePropertyName:
					TaskSchemaManagerName = reader.GetStringValue();
					break;
				case AfterActivitySaveScriptPropertyName:
					AfterActivitySaveScript = reader.GetStringValue();
					break;
			}
		}

		/// <summary>
		/// Search parameter by UId in process schema.
		/// </summary>
		/// <param name="schemaParameterUId">Process schema parameter <see cref="System.Guid"/>.</param>
		protected override ProcessSchemaParameter FindSchemaParameterByUId(Guid schemaParameterUId) {
			if (Schema == null) {
				return null;
			}
			// The Schema read above fills _schema, so the field is not null here.
			return (ProcessSchemaParameter)_schema.FindItemByUId(schemaParameterUId);
		}

		/// <summary>
		/// Get internal process schema parameters.
		/// </summary>
		protected override ProcessSchemaParameterCollection GetSchemaParameters() {
			return Schema != null ? Schema.Parameters : new ProcessSchemaParameterCollection();
		}

		internal override void InitializeProperties() {
			base.InitializeProperties();
			ImageName = UserTaskImageName;
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc cref="ProcessSchemaBaseElement.WriteUIData"/>
		public override void WriteUIData(DataWriter writer) {
			base.WriteUIData(writer);
			writer.WriteValue("TaskType", ProcessSchemaEditTaskType.User.ToString(),
				ProcessSchemaEditTaskType.Task.ToString());
		}

		/// <summary>
		/// Creates a new instance of <see cref="ProcessSchemaUserTask"/> as a copy of the current instance.
		/// </summary>
		/// <returns>A new object that is a copy of the current instance.</returns>
		public override object Clone() {
			return new ProcessSchemaUserTask(this);
		}

		/// <summary>
		/// Serializes the object into the <paramref name="writer"/>.
		/// </summary>
		/// <param name="writer">The <see cref="DataWriter"/> object to save data to.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(SchemaUIdPropertyName, SchemaUId, Guid.Empty);
			writer.WriteValue(TaskSchemaManagerNamePropertyName, TaskSchemaManagerName, string.Empty);
			writer.WriteValue(AfterActivitySaveScriptPropertyName, AfterActivitySaveScript, string.Empty);
		}

		/// <summary>
		/// Writes data about the specified property to the <paramref name="writer"/>, which is
		/// used for designer data.
		/// </summary>
		/// <param name="writer">An instance of the <see cref="DataWriter"/> object used to serialize object.</param>
		/// <param name="propertyName">Property name to write to data.</param>
		public override void WriteUIPropertyData(DataWriter writer, string propertyName) {
			base.WriteUIPropertyData(writer, propertyName);
			// A new schema may change the shape's image, so the image URL is sent with schema
			// changes.
			if (propertyName == "SchemaUId") {
				writer.WriteValue("ImageUri", ImageUri, string.Empty);
			}
		}

		/// <summary>
		/// Retrieves entity structure, which is used to create expressions for constructing the parameter values.
		/// </summary>
		public EntitySchema GetParameterExpressionsEntitySchema() {
			// Throws NullReferenceException when no schema is found for SchemaUId.
			return Schema.GetParameterExpressionsEntitySchema();
		}

		#endregion

	}
}
