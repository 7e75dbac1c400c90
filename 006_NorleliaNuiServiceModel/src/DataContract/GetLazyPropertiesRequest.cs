/*
 * Request contract naming a user task and a process schema; note that ProcessSchemaUId is
 * serialized under the key schemaUId.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System;
    using System.Runtime.Serialization;
    using Norlelia.Core.Process;

    [DataContract]
    public class GetLazyPropertiesRequest
    {
        #region Properties: Public

        [DataMember(Name = "userTaskUId")]
        public Guid UserTaskUId { get; set; }

        [DataMember(Name = "schemaUId")]
        public Guid ProcessSchemaUId { get; set; }

        #endregion
    }
}
