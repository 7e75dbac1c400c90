/*
 * Process schema request that specializes BaseProcessSchemaRequest for ProcessSchema and adds one
 * flag, serialized as convertLocalizableStringToParameter.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System.Runtime.Serialization;
    using Norlelia.Core.Process;

    [DataContract]
    public class ProcessSchemaRequest : BaseProcessSchemaRequest<ProcessSchema>
    {
        #region Constructors: Public

        /// <summary>
        /// Instances made through this constructor start with the flag set to true instead of the
        /// bool default, false.
        /// </summary>
        public ProcessSchemaRequest()
        {
            ConvertLocalizableStringToParameter = true;
        }

        #endregion

        #region Properties: Public

        [DataMember(Name = "convertLocalizableStringToParameter")]
        public bool ConvertLocalizableStringToParameter { get; set; }

        #endregion
    }
}
