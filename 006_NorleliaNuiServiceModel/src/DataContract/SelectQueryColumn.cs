namespace Norlelia.Nui.ServiceModel.DataContract
{
    using Norlelia.Core.Entities;
    using Norlelia.Common;
    using Norlelia.Core.DB;

    /// <summary>
    /// Query column, which contains column path, order settings (direction, position), caption and collumn.
    /// </summary>
    public class SelectQueryColumn: BaseQueryColumn
    {
	    #region Properties: Public

	    public OrderDirection OrderDirection { get; set; }

	    public int OrderPosition { get; set; }

	    public string Caption { get; set; }

	    /// <summary>
	    /// Columns are visible unless a caller sets this to false.
	    /// </summary>
	    private bool _isVisible = true;

	    public bool IsVisible
	    {
		    get { return _isVisible; }
		    set { _isVisible = value; }
	    }

	    #endregion
    }
}
