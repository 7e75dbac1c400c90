/*
 * Holds the shared state of composite input controls: a data source, a column name and column ID,
 * and the required, allow-empty and caption-position settings, with a default width of 200. Each
 * value lives in ViewState and falls back to a protected default field while unset. The copy
 * constructor copies only values that differ from those defaults. ApplyMetaDataValue and
 * WriteMetaData exchange five of the values with metadata under short keys. WriteInitialConfig
 * sends the values to the client config under readable names. Postback handling goes through
 * overridable protected methods, which by default report no change.
 */
#region Using Directives

using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.Configuration;
using Norlelia.UI.WebControls.Controls;
using Norlelia.UI.WebControls.Utilities.Json;
using Norlelia.UI.WebControls.Utilities.Json.Converters;

#endregion

namespace Norlelia.UI.WebControls
{
    /// <summary>
    /// Базовый класс для всех составных контролов.
    /// </summary>
    [Norlelia.Core.DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Advanced)]
    [DesignModeProperty("DataSource", Group = "Data", MetaPropertyName = DataSourcePropertyName,
        DefValue = "", UsageType = DesignModeUsageType.Both, ValuesProvider = "PageSchemaControlProvider")]
    [DesignModeProperty("Required", MetaPropertyName = "AH3", DefValue = false, 
        UsageType = DesignModeUsageType.Both, Group = "Behaviour", FormatType=DesignModePropertyScriptFormatType.IsEnum)]
    [DesignModeProperty("CaptionPosition", Group = "Layout", MetaPropertyName = CaptionPositionPropertyName, 
        DefValue = Norlelia.UI.WebControls.CaptionPosition.Left, UsageType = DesignModeUsageType.Both, FormatType=DesignModePropertyScriptFormatType.IsEnum)]
    [DesignModeProperty("AllowEmpty", DefValue=true, UsageType = DesignModeUsageType.Both, Group = "Behaviour", MetaPropertyName = AllowEmptyPropertyName)]
    [DesignModeProperty("Width", UsageType = DesignModeUsageType.Server, DefValue = "200", Position = 5)]
    [DesignModeProperty("ColumnUId", MetaPropertyName = ColumnUIdPropertyName, DefValue = "00000000-0000-0000-0000-000000000000", 
        Group = "Data", UsageType = DesignModeUsageType.Both, ValuesProvider = "DataSourceStructureColumnNamesProvider")]
    [InstanceOf(ClassName = "Norlelia.CompositeLayoutControl")]
    public abstract class CompositeLayoutControl : LayoutControl, IPostBackDataHandler
    {
        #region Constants: Private

        /// <summary>
        /// Short keys under which values are stored in metadata. ApplyMetaDataValue and
        /// WriteMetaData must use the same key for a value, or that value will not survive a round
        /// trip.
        /// </summary>
        private const string DataSourcePropertyName = "AH1";
        private const string ColumnNamePropertyName = "AH2";
        private const string RequiredPropertyName = "AH3";
        private const string CaptionPositionPropertyName = "AH4";
        private const string AllowEmptyPropertyName = "AH5";
        private const string ColumnUIdPropertyName = "AH6";

        #endregion

        #region Fields: Protected

        /// <summary>
        /// Required reports this value while ViewState holds nothing. The copy constructor compares
        /// against it, and it is passed as the default to both the config writer and the metadata
        /// writer. It is protected and not readonly, so a subclass can change it, and that change
        /// moves all of those comparisons.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliant(false)]
        protected bool _defaultRequired;

        /// <summary>
        /// Empty string, so a control with no data source set reports "" rather than null; this
        /// matches the DefaultValue("") attribute on DataSource.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliant(false)]
        protected string _defaultDataSource = string.Empty;

        /// <summary>
        /// Empty string for the same reason as the data source default, matching DefaultValue("")
        /// on ColumnName.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliant(false)]
        protected string _defaultColumnName = string.Empty;

        /// <summary>
        /// Guid.Empty default, matching the DefaultValue attribute on ColumnUId.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliant(false)]
        protected Guid _defaultColumnUId = Guid.Empty;

        /// <summary>
        /// True, so AllowEmpty reports true until it is set; this matches DefaultValue(true) on the
        /// property.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliant(false)]
        protected bool _defaultAllowEmpty = true;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliant(false)]
        protected CaptionPosition _defaultCaptionPosition = CaptionPosition.Left;

        #endregion

		#region Constructors: Protected

        protected CompositeLayoutControl()
		{
		    // _defaultWidth is inherited. Unit(200) is 200 pixels, which matches the "200" Width
		    // default in the design-mode attribute.
		    _defaultWidth = new Unit(200);
		}

        /// <summary>
        /// Copies only values that differ from this instance's defaults, so a source left at its
        /// defaults adds no ViewState entries to the copy. Example: a source whose Required was set
        /// to false explicitly still equals _defaultRequired (false). The copy therefore stores
        /// nothing for Required, and its getter falls back to the default.
        /// </summary>
        protected CompositeLayoutControl(CompositeLayoutControl source): base(source)
        {
            // Set here as well as in the parameterless constructor, because this constructor
            // chains to base(source) and not to that one.
            _defaultWidth = new Unit(200);
            if (source.DataSource != _defaultDataSource)
            {
                DataSource = source.DataSource;
            }
            if (source.ColumnName != _defaultColumnName)
            {
                ColumnName = source.ColumnName;
            }
            if (source.ColumnUId != _defaultColumnUId)
            {
                ColumnUId = source.ColumnUId;
            }
            if (source.Required != _defaultRequired)
            {
                Required = source.Required;
            }
            if (source.CaptionPosition != _defaultCaptionPosition)
            {
                CaptionPosition = source.CaptionPosition;
            }
            if (source.AllowEmpty != _defaultAllowEmpty)
            {
                AllowEmpty = source.AllowEmpty;
            }
        }

		#endregion

        #region Properties: Public

        // ReSharper disable UnusedMember.Global
        public override string XTypeName
        {
            get
            {
                // Fixed type name string that this class reports in place of the base one.
                return "compositelayoutcontrol";
            }
        }
        // ReSharper restore UnusedMember.Global

		[DefaultValue(true)]
		public virtual bool AllowEmpty {
			get
			{
				// ViewState returns null for a key that was never set, and that null selects the
				// default. A stored false is not null, so it is returned as it is.
				var value = ViewState["AllowEmpty"];
				return value == null ? _defaultAllowEmpty : (bool)value;
			}
			set
			{
				// Stores the value even when it equals the default, so from then on it is kept in
				// ViewState.
				ViewState["AllowEmpty"] = value;
			}
		}

		[DefaultValue(CaptionPosition.Left)]
		public virtual CaptionPosition CaptionPosition
		{
			get
			{
				object value = ViewState["CaptionPosition"];
				// The cast requires the stored object to be a CaptionPosition; both the setter and
				// the metadata path store that type.
				return value == null ? _defaultCaptionPosition : (CaptionPosition)value;
			}
			set
			{
				ViewState["CaptionPosition"] = value;
			}
		}

		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		[DefaultValue(false)]
        public virtual bool Required
		{
			get {
				var value = ViewState["Required"];
				return value == null ? _defaultRequired : (bool)value;
			}
			set
			{
				ViewState["Required"] = value;
			}
		}

		[IDReferenceProperty(typeof(EntityDataSource))]
		[DefaultValue("")]
		public virtual string DataSource {
			get {
				var value = ViewState["DataSource"];
				return value == null ? _defaultDataSource : (string)value;
			}
			set { ViewState["DataSource"] = value; }
		}

		[DefaultValue("")]
		public virtual string ColumnName {
			get {
				var value = ViewState["ColumnName"];
				return value == null ? _defaultColumnName : (string)value;
			}
			set { ViewState["ColumnName"] = value; }
		}

		[DefaultValue(typeof(Guid), "00000000-0000-0000-0000-000000000000")]
		public virtual Guid ColumnUId
		{
			get {
				var value = ViewState["ColumnUId"];
				// Unboxes a Guid, so the value must have been stored as a Guid, as both the setter
				// and GetGuidValue in ApplyMetaDataValue do.
				return value == null ? _defaultColumnUId : (Guid)value;
			}
			set
			{
				ViewState["ColumnUId"] = value;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Called with the reader positioned on one metadata value. The base class applies its own
		/// keys first. This switch then handles the five keys declared above, and any other key is
		/// left alone here.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case DataSourcePropertyName:
					DataSource = reader.GetStringValue();
					break;
				case ColumnUIdPropertyName:
					ColumnUId = reader.GetGuidValue();
					break;
				case RequiredPropertyName:
					Required = reader.GetBoolValue();
					break;
				case AllowEmptyPropertyName:
					AllowEmpty = reader.GetBoolValue();
					break;
				case CaptionPositionPropertyName:
					CaptionPosition = reader.GetEnumValue<CaptionPosition>();
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues()
		{
			base.CompleteApplyingMetaDataValues();
		}
 
        /// <summary>
        /// By default this reports that posted data caused no change. ASP.NET calls
        /// RaisePostDataChangedEvent only for handlers whose LoadPostData returned true. A subclass
        /// that reads posted values must therefore return true when the value changed.
        /// </summary>
        protected virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            return false;
        }

        /// <summary>
        /// Empty by default. It runs after posted data has been loaded, and only when LoadPostData
        /// returned true.
        /// </summary>
        protected virtual void RaisePostDataChangedEvent() {
        }

        #endregion

        #region Methods: Public

		/// <summary>
		/// Writes the base config first, then this control's values under client-side names, each
		/// passed together with its default.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
        {
            base.WriteInitialConfig(writer, owner);
			writer.WriteValue("allowEmpty", AllowEmpty, _defaultAllowEmpty);
			writer.WriteValueToLower(
				"captionPosition", 
				CaptionPosition, 
				_defaultCaptionPosition);
            writer.WriteValue("required", Required, _defaultRequired);

            // The data source is written through a ToClientIdJsonConverter together with
            // ConfigOwner, unlike the plain values around it.
            writer.WriteValue("dataSource", new ToClientIdJsonConverter(), DataSource, _defaultDataSource, ConfigOwner);

			writer.WriteValue("columnName", ColumnName, _defaultColumnName);
			writer.WriteValue("columnUId", ColumnUId, _defaultColumnUId);
        }

        /// <summary>
        /// Writes the same five keys that ApplyMetaDataValue reads, so these values round-trip
        /// through metadata. The base class writes its own values first.
        /// </summary>
        public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			writer.WriteValue(DataSourcePropertyName, DataSource, _defaultDataSource);
			writer.WriteValue(ColumnUIdPropertyName, ColumnUId, _defaultColumnUId);
			writer.WriteValue(RequiredPropertyName, Required, _defaultRequired);
			writer.WriteValue(AllowEmptyPropertyName, AllowEmpty, _defaultAllowEmpty);
			writer.WriteValue(CaptionPositionPropertyName, CaptionPosition, _defaultCaptionPosition);
		}

        /// <summary>
        /// Explicit implementation that forwards to the protected virtual method. Subclasses can
        /// then override postback handling without implementing the interface again.
        /// </summary>
        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            return LoadPostData(postDataKey, postCollection);
        }

		/// <summary>
		/// Вызывается приемником события PostDataChanged объекта IPostBackDataHandler, 
        /// указывая, что клиентские данные, загруженные в коллекции LoadPostData отличны от сохраненного состояния.
		/// </summary>
		void IPostBackDataHandler.RaisePostDataChangedEvent() {
            RaisePostDataChangedEvent();
        }

		#endregion
	}
}
