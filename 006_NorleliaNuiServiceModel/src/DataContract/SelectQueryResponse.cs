/*
 * Response contract for a select query. Besides the BaseResponse members, it carries the returned
 * rows, a string-keyed rowConfig map and the names listed in notFoundColumns.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System.Runtime.Serialization;

    [DataContract]
    public class SelectQueryResponse : BaseResponse
    {
        #region Properties: Public

        [DataMember(Name = "rowConfig")]
        public System.Collections.Generic.Dictionary<string, object> RowConfig { get; set; }

        [DataMember(Name = "rows")]
        public EntityCollection Rows { get; set; }


        [DataMember(Name = "notFoundColumns")]
        public string[] NotFoundColumns { get; set; }

        #endregion
    }
}
