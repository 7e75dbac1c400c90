namespace Norlelia.Nui.ServiceModel.DataContract
{
    using Common;
    using ServiceModel;

    /// <summary>
    /// Query for localization.
    /// </summary>
    public class SelectLocalizationQuery : SelectQuery
    {
    }
}
