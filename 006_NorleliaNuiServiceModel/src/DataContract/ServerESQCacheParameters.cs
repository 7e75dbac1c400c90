/*
 * Three plain settings, a level, a group and an item name, that SelectQuery carries in its
 * ServerESQCacheParameters property.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    public class ServerESQCacheParameters
    {
        #region Properties: Public

        public int CacheLevel { get; set; }
        public string CacheGroup { get; set; }
        public string CacheItemName { get; set; }

        #endregion
    }
}
