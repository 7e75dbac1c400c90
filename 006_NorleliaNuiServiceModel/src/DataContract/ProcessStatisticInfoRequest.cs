/*
 * Request contract with one process log record id, sysProcessLogId; IReturn names
 * ProcessStatisticInfoResponse as its reply type.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class ProcessStatisticInfoRequest : IReturn<ProcessStatisticInfoResponse>
    {
        #region Properties: Public

        [DataMember(Name = "sysProcessLogId")]
        public Guid SysProcessLogId { get; set; }

        #endregion
    }
}
