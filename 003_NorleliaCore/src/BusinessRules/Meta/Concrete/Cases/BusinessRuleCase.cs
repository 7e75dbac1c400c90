/*
 * Represents one case of a business rule: a condition paired with the executable it guards.
 * WriteMetaData emits them as two named nested objects after the base element's data, and
 * ApplyMetaDataValue reads them back one property name at a time, so both sides rely on the same
 * name constants. Clone goes through the protected copy constructor.
 */
namespace Norlelia.Core.BusinessRules.Meta.Concrete.Cases
{
    #region Namespace: Norlelia.Core.BusinessRules.Meta.Abstract.Cases

    using Norlelia.Core.BusinessRules.Meta.Abstract.Cases;

    #endregion

    #region Namespace: Norlelia.Core.BusinessRules.Meta.Concrete.Conditions

    using Norlelia.Core.BusinessRules.Meta.Concrete.Conditions;

    #endregion

    #region Namespace: Norlelia.Common

    using Norlelia.Common;

    #endregion

    #region Class: BusinessRuleCase

    internal class BusinessRuleCase : BaseBusinessRuleElement,
            IBusinessRuleCase<BaseBusinessRuleCondition, BaseBusinessRuleExecutable>
    {
        #region Constants: Private

        private const string ConditionPropertyName = "Condition";

        private const string ExecutablePropertyName = "Executable";

        #endregion

        #region Constructors: Protected

        protected BusinessRuleCase(BusinessRuleCase source)
            : base(source) {
            // The condition and executable are assigned by reference, so a clone shares those
            // objects with its source.
            Condition = source.Condition;
            Executable = source.Executable;
        }

        #endregion

        #region Constructors: Public

        public BusinessRuleCase() {
        }

        #endregion

        #region Methods: Protected

        protected override void ApplyMetaDataValue(DataReader reader) {
            // The base runs first for every name; any name other than the two below matches no
            // case here and is handled only by the base.
            base.ApplyMetaDataValue(reader);
            switch (reader.CurrentName) {
                case ConditionPropertyName:
                    // ReadInto enters the nested object that WriteStartObject opened and ReadOut
                    // leaves it, mirroring the framing in WriteMetaData.
                    reader.ReadInto();
                    Condition = ReadWrappedValue<BaseBusinessRuleCondition>(reader);
                    reader.ReadOut();
                    break;
                case ExecutablePropertyName:
                    reader.ReadInto();
                    Executable = ReadWrappedValue<BaseBusinessRuleExecutable>(reader);
                    reader.ReadOut();
                    break;
            }
        }

        #endregion

        #region Methods: Public

        public override object Clone() {
            return new BusinessRuleCase(this);
        }

        public override void WriteMetaData(DataWriter writer) {
            base.WriteMetaData(writer);
            // Each property is framed in its own named object, which ApplyMetaDataValue relies on
            // when it matches CurrentName.
            writer.WriteStartObject(ConditionPropertyName);
            WriteWrappedValue(writer, Condition);
            writer.WriteFinishObject();
            writer.WriteStartObject(ExecutablePropertyName);
            WriteWrappedValue(writer, Executable);
            writer.WriteFinishObject();
        }

        #endregion

        #region Properties: Public

        public BaseBusinessRuleCondition Condition {
            get;
            set;
        }

        public BaseBusinessRuleExecutable Executable {
            get;
            set;
        }

        #endregion

    }

    #endregion

}
