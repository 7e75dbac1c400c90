/*
 * Request and response contracts for embedded process schemas; the request adds one flag to the
 * UId and PackageUId inherited from BaseProcessSchemaRequest.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System.Runtime.Serialization;
    using Norlelia.Core.Process;

    /// <summary>
    /// <see cref="EmbeddedProcessSchemaRequest"/> contract.
    /// </summary>
    [DataContract]
    public class EmbeddedProcessSchemaRequest : BaseProcessSchemaRequest<ProcessSchema>
    {
        #region Constructors: Public
        
        /// <summary>
        /// Sets the flag explicitly to false, which is also the bool default.
        /// </summary>
        public EmbeddedProcessSchemaRequest() {
            // Subclasses such as ValidateEmbeddedProcessFormula inherit this starting value.
            ConvertLocalizableStringToParameter = false;
        }

        #endregion

        #region Properties: Public

        /// <summary>
        /// Serialized with a camelCase name. It is false unless the client sends true.
        /// </summary>
        [DataMember(Name = "convertLocalizableStringToParameter")]
        public bool ConvertLocalizableStringToParameter { get; set; }

        #endregion
    }

    /// <summary>
    /// <see cref="EmbeddedProcessSchemaResponse"/> contract.
    /// </summary>
    [DataContract]
    public class EmbeddedProcessSchemaResponse : BaseProcessSchemaResponse
    {}
}
