namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System;
    using System.Runtime.Serialization;
    using Norlelia.Core.DcmProcess;
    using Norlelia.Nui.ServiceModel.WebService;

    /// <summary>
    /// Provides request container for DCM formula editor.
    /// </summary>
    [DataContract]
    public class ValidateDcmFormula : ContractDcmSchema, IBaseValidateProcessFormula
    {
        /// <summary>
        /// Initializes a new instance of <see cref="ValidateDcmFormula"/> class.
        /// </summary>
        public ValidateDcmFormula() { }

        /// <summary>
        /// Initializes a new instance of <see cref="ValidateDcmFormula"/> class.
        /// </summary>
        /// <param name="dcmSchema">Dcm process schema.</param>
        public ValidateDcmFormula(DcmSchema dcmSchema) : base(dcmSchema) { }

        /// <summary>
        /// Provides formula value for saving.
        /// </summary>
        [DataMember(Name = "formulaValue")]
        public string FormulaValue { get; set; }

        /// <summary>
        /// Provides result data value type for saving from where formula was open.
        /// </summary>
        [DataMember(Name = "resultDataValueTypeUId")]
        public Guid ResultDataValueTypeUId { get; set; }

        /// <summary>
        /// Provides parameter name.
        /// </summary>
        [DataMember(Name = "parameterName")]
        public string ParameterName { get; set; }
        /// <summary>
        /// Provides element name.
        /// </summary>
        [DataMember(Name = "elementName")]
        public string ElementName { get; set; }
    }
}
