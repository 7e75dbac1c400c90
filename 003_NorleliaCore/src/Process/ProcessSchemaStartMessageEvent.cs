/*
 * Models a start event triggered by a message in a process schema, keeping the message text in the
 * inherited Condition value. Every constructor ends in Initialize, which sets the BPMN element
 * name. Metadata is written and read back under the same private key, so WriteMetaData and
 * ApplyMetaDataValue must stay in step. WriteUIData adds a dashed border only for non-interrupting
 * events whose container is not a ProcessSchema.
 */
using System;

namespace Norlelia.Core.Process
{
    using Norlelia.Common;

    [MetaType("{A9F89A99-27FB-4071-9FF9-508152B1149E}")]
    [DesignModeClass(ResourceManager = "Norlelia.Core", DefNamePrefix = "StartMessage", DefCaptionPrefix = "")]
    [DesignModeGroup(Name = "Behaviour", Position = 3)]
    [DesignModeProperty(Name = "Message", Position = 1, Group = "Behaviour", MetaPropertyName = MessagePropertyName,
        UsageType = DesignModeUsageType.General, DefValue = "", IsRequired = true)]
    [DesignModeProperty(Name = "Name", Position = 2, IsRequired = true)]
    public class ProcessSchemaStartMessageEvent : ProcessSchemaStartEvent
    {

        #region Constructors: Public

        public ProcessSchemaStartMessageEvent()
        {
            Initialize();
        }
        
        public ProcessSchemaStartMessageEvent(ProcessSchemaStartMessageEvent source) : base(source) {
            // Initialize runs after the copy, so the clone's BpmnElementName is reset to "SM"
            // whatever the source held.
            Message = source.Message;
            Initialize();
        }

        public ProcessSchemaStartMessageEvent(ProcessSchema processSchema) : base(processSchema)
        {
            Initialize();
        }

        public ProcessSchemaStartMessageEvent(ProcessSchema processSchema, bool isInterrupting)
            : this(processSchema) {
            // The chained constructor has already run Initialize, and IsInterrupting is applied
            // last.
            IsInterrupting = isInterrupting;
        }
        #endregion

        #region Constants: Private

        /// <summary>
        /// Changing this key on one side only would leave stored messages unread.
        /// </summary>
        private const string MessagePropertyName = "CJ1";

        #endregion

        #region Properties: public

        [MetaTypeProperty("{30B9C869-FAD0-4fda-B76D-7D03E8B3BC6D}")]
        public string Message
        {
            // Message has no storage of its own, so setting Message or Condition changes both.
            get { return Condition; }
            set { Condition = value; }
        }

        #endregion

        #region Methods: Private

        private void Initialize() {
            BpmnElementName = "SM";
        }
        #endregion


        #region Methods: Protected

        protected override void ApplyMetaDataValue(DataReader reader)
        {
            base.ApplyMetaDataValue(reader);
            var currentName = reader.CurrentName;
            // The base class handles its own keys first, and only this key is claimed here.
            if (currentName == MessagePropertyName) {
                Message = reader.GetStringValue();
            }
        }

        #endregion

        #region Methods: Internal

        internal override void InitializeProperties()
        {
            base.InitializeProperties();
            ImageName = "messagestartevent-img-main.png";
        }

        #endregion

        #region Methods: Public

        public override void WriteMetaData(DataWriter writer) {
            base.WriteMetaData(writer);
            writer.WriteValue(MessagePropertyName, Message, String.Empty);
        }

        public override void WriteUIData(DataWriter writer) {
            base.WriteUIData(writer);
            // For example, a non-interrupting event inside a non-schema container gets Dashed; any
            // other event writes nothing and keeps the Solid default.
            if (!IsInterrupting && !(Container is ProcessSchema)) {
                writer.WriteValue("ShapeBorderStrokeType", ProcessSchemaEditShapeBorderStrokeType.Dashed.ToString(),
                    ProcessSchemaEditShapeBorderStrokeType.Solid.ToString());
            }
        }


        public override object Clone() {
            // Cloning goes through the copy constructor, so Message and the element name are
            // carried over.
            return new ProcessSchemaStartMessageEvent(this);
        }

        #endregion
    }
}
