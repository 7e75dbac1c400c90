namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System.Collections.Generic;
    using Norlelia.Common;

    /// <summary>
    /// List of QueryColumns, which used in SelectQuery.
    /// </summary>
    public class SelectQueryColumns : ObjectCollection<SelectQueryColumn>
    {
    }
}
