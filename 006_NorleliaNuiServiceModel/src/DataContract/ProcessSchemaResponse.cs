/*
 * Process schema response that adds nothing to BaseProcessSchemaResponse; its constructor is
 * empty.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System.Runtime.Serialization;

    [DataContract]
    public class ProcessSchemaResponse : BaseProcessSchemaResponse
    {
        #region Constructors: Public

        public ProcessSchemaResponse()
        {
        }

        #endregion
    }
}
