/*
 * Process schema response that adds a map from GUID to string, serialized as lazyProperties, on
 * top of BaseProcessSchemaResponse.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    
    [DataContract]
    public class GetLazyPropertiesResponse : BaseProcessSchemaResponse
    {
        #region Properties: Public

        [DataMember(Name = "lazyProperties")]
        public Dictionary<Guid, string> LazyProperties { get; set; }

        #endregion
    }
}
