/*
 * Removal request specialized to ProcessSchema through RemoveBaseProcessSchemaRequest, declaring
 * no members beyond an empty constructor.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System.Runtime.Serialization;
    using Norlelia.Core.Process;

    [DataContract]
    public class RemoveProcessSchemaRequest : RemoveBaseProcessSchemaRequest<ProcessSchema>
    {
        #region Constructors: Public

        public RemoveProcessSchemaRequest()
        {   
        }

        #endregion
    }
}
