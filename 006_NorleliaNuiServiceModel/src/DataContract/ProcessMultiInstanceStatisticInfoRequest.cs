/*
 * Request contract with a single process log record id under sysProcessLogId; IReturn names
 * ProcessMultiInstanceStatisticsInfoResponse as its reply type.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class ProcessMultiInstanceStatisticInfoRequest : IReturn<ProcessMultiInstanceStatisticsInfoResponse>
    {
        #region Properties: Public

        [DataMember(Name = "sysProcessLogId")]
        public Guid SysProcessLogId { get; set; }

        #endregion
    }
}
