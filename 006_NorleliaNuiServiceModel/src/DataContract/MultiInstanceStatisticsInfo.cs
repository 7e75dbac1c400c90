/*
 * Serializable pair of completed and failed counts.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System.Runtime.Serialization;
    using Norlelia.Core.Process;

    [DataContract]
    public class MultiInstanceStatisticsInfo
    {
        #region Constructors: Internal

        /// <summary>
        /// Copies both counts from a MultiInstanceProcessLogStatistics; a null argument throws
        /// NullReferenceException on the first read.
        /// </summary>
        internal MultiInstanceStatisticsInfo(MultiInstanceProcessLogStatistics statistics)
        {
            CompletedCount = statistics.CompletedCount;
            FailedCount = statistics.FailedCount;
        }

        #endregion

        /// <summary>
        /// Leaves both counts at zero.
        /// </summary>
        public MultiInstanceStatisticsInfo()
        {
        }

        #region Properties: Public
        
        [DataMember(Name = "completedCount")]
        public int CompletedCount { get; set; }

        [DataMember(Name = "failedCount")]
        public int FailedCount { get; set; }

        #endregion
    }
}
