/*
 * Metadata for a schema whose content is source code. It holds the body text, the language and a
 * link to a parent schema. The parent is stored as a UId and resolved lazily and only once, either
 * from the manager's loaded instances or from metadata, and any new UId clears the cached parent.
 * The body comes from an in-memory field when that field is non-empty, otherwise from the content
 * reader supplied by the manager's design-mode factory. Metadata load and save map the parent UId
 * and body to the two private property-name constants. Localizable strings are loaded after
 * metadata is applied and searched by the FindItem and RemoveItem methods.
 */
#region Directives

using System;
using System.Text;
using Norlelia.Common;
using Norlelia.Core.DesignMode;

#endregion

namespace Norlelia.Core
{

    #region Class: SourceCodeSchema

    /// <summary>
    /// Описывает метаданные схемы SourceCodeSchema.
    /// </summary>
    [MetaType("{5CE60D07-556E-449B-9E80-60769B40D89F}")]
    [DesignModeGroup(Name = "General", Position = 1)]
    [DesignModeClass(
        ResourceManager = "Norlelia.Core",
        OverrideResources = true)]
    [DesignModeProperty(
        Name = "Name",
        Group = "General",
        Position = 2,
        IsRequired = true)]
    [DesignModeProperty(
        Name = "Caption",
        Position = 1,
        Group = "General",
        ResourceManager = "Norlelia.Core",
        ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
    [DesignModeProperty(
        Name = "Description",
        Group = "General",
        Position = 3,
        UsageType = DesignModeUsageType.Advanced,
        AllowEditInherited = true)]
    [DesignModeProperty(
        Name = "Body",
        UsageType = DesignModeUsageType.None,
        MetaPropertyName = "HD2",
        Editor = "xtype=memoedit;height=440;margin=1;isScriptEditor=true;",
        AllowEditInherited = true)]
    public class SourceCodeSchema : Schema, ISchemaManagerSchema<SourceCodeSchema>
    {
        #region Constants

        /// <summary>
        /// Идентификатор в базе метаданных svc-свойства для схемы-наследника.
        /// </summary>
        private const string ParentSchemaUIdPropertyName = "HD1";

        /// <summary>
        /// Идентификатор в базе метаданных свойства Body.
        /// </summary>
        private const string BodyPropertyName = "HD2";

        #endregion

        #region Fields

        /// <summary>
        /// Created on first use through Compressor, which only ZipBody needs.
        /// </summary>
        private Common.CompressionUtilities _compressor;

        /// <summary>
        /// Менеджер схем кода.
        /// </summary>
        private readonly SourceCodeSchemaManager _sourceCodeSchemaManager;

        /// <summary>
        /// Уникальный идентификатор родительской схемы.
        /// </summary>
        private Guid _parentSchemaUId;

        /// <summary>
        /// Marks that the parent lookup has run, so a null result is cached too and the lookup is
        /// not repeated. Setting ParentSchemaUId clears it.
        /// </summary>
        private bool _isParentSchemaInitialized;

        /// <summary>
        /// Экземпляр родительской схемы.
        /// </summary>
        private SourceCodeSchema _parentSchema;

        /// <summary>
        /// Тело схемы в виде кода C#.
        /// </summary>
        private string _body;

        /// <summary>
        /// Filled lazily by SchemaContentReader, or directly through its internal setter.
        /// </summary>
        private ISchemaContentReader _schemaContentReader;
        #endregion

        #region Constructors: Public

        public SourceCodeSchema(SourceCodeSchemaManager sourceCodeSchemaManager) :
            base(sourceCodeSchemaManager) {
            _sourceCodeSchemaManager = sourceCodeSchemaManager;
        }

        /// <summary>
        /// Copies body and parent UId only when the source is not the manager's default schema.
        /// Reading source.Body may fetch the text from the content reader when the source's field
        /// is empty. Assigning ParentSchemaUId leaves the copy's parent unresolved until first use.
        /// </summary>
        public SourceCodeSchema(SourceCodeSchema source)
            : base(source) {
            _sourceCodeSchemaManager = source._sourceCodeSchemaManager;
            if (source != _sourceCodeSchemaManager.DefSchema) {
                Body = source.Body;
                ParentSchemaUId = source.ParentSchemaUId;
            }
        }

        #endregion

        #region Properties: Private

        private Common.CompressionUtilities Compressor {
            get {
                return _compressor ?? (_compressor = new Common.CompressionUtilities());
            }
        }

        #endregion

        #region Properties: Internal

        /// <summary>
        /// Returns the raw field without the content-reader fallback, so it may be null or empty
        /// where Body is not.
        /// </summary>
        internal string InnerBody => _body;

        #endregion

        #region Properties: Public

        /// <summary>
        /// Базовая метасхема, наследники которой содержат код.
        /// </summary>
        public static Guid BaseSchemaUId => new Guid("{50E3ACC0-26FC-4237-A095-849A1D534BD3}");

        public override IManager Manager {
            get {
                return _sourceCodeSchemaManager;
            }
        }

        public SourceCodeSchemaManager SourceCodeSchemaManager {
            get {
                return _sourceCodeSchemaManager;
            }
        }

        /// <summary>
        /// Уникальный идентификатор родительской схемы.
        /// </summary>
        public Guid ParentSchemaUId {
            get {
                return _parentSchemaUId;
            }
            // Any new UId drops the cached parent and the flag, so the next ParentSchema read
            // looks the parent up again.
            set {
                _parentSchemaUId = value;
                _parentSchema = null;
                _isParentSchemaInitialized = false;
            }
        }

        /// <summary>
        /// A schema not serialized from metadata looks the parent up among the manager's instances.
        /// Otherwise it reads the parent item from metadata with the system user connection, and a
        /// missing item yields null. The result, including null, is kept until ParentSchemaUId or
        /// ParentSchema is set again.
        /// </summary>
        public SourceCodeSchema ParentSchema {
            get {
                if (!_isParentSchemaInitialized) {
                    if (!IsSerializedFromMetaData) {
                        _parentSchema = SourceCodeSchemaManager.FindInstanceByUId(ParentSchemaUId);
                    } else {
                        var item = SourceCodeSchemaManager.GetItemFromMetaData(ParentSchemaUId, SystemUserConnection);
                        _parentSchema = item?.Instance;
                    }
                    _isParentSchemaInitialized = true;
                }
                return _parentSchema;
            }
            // Assigning null stores Guid.Empty and marks the parent as resolved, so no lookup
            // follows.
            set {
                _parentSchemaUId = value == null ?
                    Guid.Empty : value.UId;
                _parentSchema = value;
                _isParentSchemaInitialized = true;
            }
        }

        /// <summary>
        /// Write-only: the bytes are unzipped and decoded as UTF-8 into the body field, replacing
        /// any previous body.
        /// </summary>
        public byte[] ZipBody {
            set {
                _body = Encoding.UTF8.GetString(Compressor.UnZip(value));
            }
        }

        /// <summary>
        /// Тело схемы в виде кода C#.
        /// </summary>
        [MetaTypeProperty("{C7383DF4-CE05-49E3-BC76-7B17BEDFCB9B}")]
        public string Body {
            // An empty or null field makes every read go to the content reader. That result is not
            // stored, so repeated reads repeat the fetch.
            get {
                if (!_body.IsNullOrEmpty()) {
                    return _body;
                }
                return GetBodyFromContentReader();
            }
            set {
                _body = value;
            }
        }

        /// <summary>
        /// Defaults to C# when the metadata gives no value.
        /// </summary>
        [MetaTypeProperty("{347C973B-7085-43F1-98E1-37A452562C4D}", DefValue = SourceCodeLanguage.CSharp)]
        public SourceCodeLanguage Language { get; set; }

        /// <summary>
        /// Created on first read from the manager's design-mode factory and then reused. Internal
        /// code can replace it through the setter.
        /// </summary>
        public ISchemaContentReader SchemaContentReader {
            get {
                return _schemaContentReader ?? (_schemaContentReader = _sourceCodeSchemaManager.DesignModeFactory.GetSchemaContentReader());
            }
            internal set {
                _schemaContentReader = value;
            }
        }

        #endregion

        #region Methods: Private

        /// <summary>
        /// Builds a descriptor for this schema and reads its C# content. A null stream gives an
        /// empty string rather than null.
        /// </summary>
        private string GetBodyFromContentReader() {
            ItemDescriptor descriptor = GetItemDescriptor();
            var stream = SchemaContentReader.ReadCs(descriptor);
            return stream == null ? string.Empty : Common.StreamUtilities.GetContent(stream);
        }
        private ItemDescriptor GetItemDescriptor() {
            return ItemDescriptor.GetFromSchema(this, SystemUserConnection);
        }


        #endregion

        #region Methods: Protected

        /// <summary>
        /// Called once per metadata property, after the base class handles its own properties. The
        /// parent UId goes through the property setter so any cached parent is cleared. An empty
        /// stored body is replaced at load time by the text from the content reader.
        /// </summary>
        protected override void ApplyMetaDataValue(DataReader reader) {
            base.ApplyMetaDataValue(reader);
            switch (reader.CurrentName) {
                case ParentSchemaUIdPropertyName:
                    ParentSchemaUId = reader.GetGuidValue();
                    break;
                case BodyPropertyName:
                    var bodyValue = reader.GetStringValue();
                    _body = bodyValue.IsNullOrEmpty() ? GetBodyFromContentReader() : bodyValue;
                    break;
            }
        }

        /// <summary>
        /// Runs after every metadata value has been applied, and then initializes and loads the
        /// localizable strings.
        /// </summary>
        protected override void CompleteApplyingMetaDataValues() {
            base.CompleteApplyingMetaDataValues();
            InitializeLocalizableValues();
            LoadLocalizableValues();

        }

        /// <summary>
        /// Gives the root source-code schema its fixed UId and name. Being virtual, it lets derived
        /// types set their own.
        /// </summary>
        protected virtual void InitializeProperties() {
            UId = BaseSchemaUId;
            Name = "SourceCode";
        }

        #endregion

        #region Methods: Public

        /// <summary>
        /// Properties are set before localizable values are loaded, and the base class runs last.
        /// </summary>
        public override void InitializePrimaryInfo() {
            InitializeProperties();
            InitializeLocalizableValues();
            LoadLocalizableValues();
            base.InitializePrimaryInfo();
        }

        public override void InitializeCreatedInSchemaUId() {
            // SourceCodeSchema indifferents to CreatedInSchemaUId.
        }

        public override void InitializeModifiedInSchemaUId() {
            // SourceCodeSchema indifferents to ModifiedInSchemaUId.
        }

        /// <summary>
        /// Returns object of SourceCodeSchema.
        /// </summary>
        public override object Clone() {
            return new SourceCodeSchema(this);
        }

        /// <summary>
        /// Assigns the parent schema; returns false if it is already the parent.
        /// </summary>
        public bool AssignParentSchema(SourceCodeSchema parentSchema) {
            // Returns false only for a non-null parent whose UId already matches. Passing null
            // always assigns and returns true, even when the UId is already empty. For example, a
            // parent whose UId equals ParentSchemaUId returns false and leaves the cached parent
            // untouched.
            if (parentSchema != null && parentSchema.UId == ParentSchemaUId) {
                return false;
            }
            ParentSchema = parentSchema;
            return true;
        }

        /// <summary>
        /// Writes the parent UId and the body field, with Guid.Empty and string.Empty given as
        /// defaults. The raw field is written rather than Body, so text only available from the
        /// content reader is not part of the output.
        /// </summary>
        public override void WriteMetaData(DataWriter writer) {
            base.WriteMetaData(writer);
            writer.WriteValue(ParentSchemaUIdPropertyName, ParentSchemaUId, Guid.Empty);
            writer.WriteValue(BodyPropertyName, _body, string.Empty);
        }

        /// <summary>
        /// Both lookups search this schema's localizable strings, by UId or by name.
        /// </summary>
        public MetaItem FindItemByUId(Guid uid) {
            return FindItem(uid, LocalizableStrings.FindByUId);
        }
        public MetaItem FindItemByName(string name) {
            return FindItem(name, LocalizableStrings.FindByName);
        }
        /// <summary>
        /// A UId not found among the localizable strings leaves them unchanged.
        /// </summary>
        public void RemoveItemByUId(Guid uid) {
            SchemaLocalizableString value = LocalizableStrings.FindByUId(uid);
            if(value != null) {
                LocalizableStrings.Remove(value);
            }
        }
        #endregion
    }

    #endregion

}
