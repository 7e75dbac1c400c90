/*
 * Holds the entity schema designer's display flags and stores them in a user profile under short
 * keys. EntitySchemaItemEventArgs carries allow flags for adding, removing and moving an item.
 * ApplyProfileValue is called with a reader on one stored entry and sets the flag whose key
 * matches that entry's name. WriteProfileData writes every flag back under the same keys. Both
 * methods run the base class first, so base settings are read and written before these flags.
 */
using System;
using Norlelia.Core;
using Norlelia.Common;

namespace Norlelia.UI.WebControls.Controls
{
	#region Class: EntitySchemaItemEventArgs

	/// <summary>
	/// Only CanAddItem starts as true; the remove and move flags keep the bool default of false
	/// until a handler sets them.
	/// </summary>
	public class EntitySchemaItemEventArgs : EventArgs
	{

		#region Constructors: Public

		public EntitySchemaItemEventArgs() {
			CanAddItem = true;
		}

		#endregion

		#region Properties: Public

		public bool CanAddItem { get; set; }

		public bool CanRemoveItem { get; set; }

		public bool CanMoveUpItem { get; set; }

		public bool CanMoveDownItem { get; set; }

		#endregion

	}

	#endregion

	#region Class: EntitySchemaDesignerSettings

	/// <summary>
	/// These attributes list eight of the nine public flags by name; ShowSqlText has none.
	/// </summary>
	[DesignModeProperty(Name = "ShowAdvancedColumnTypes", Group = "Appearance",
		UsageType = DesignModeUsageType.ServerClientDesignMode, Position = 4)]
	[DesignModeProperty(Name = "ShowWarnings", UsageType = DesignModeUsageType.DesignModeOnly)]
	[DesignModeProperty(Name = "ShowAllActions", UsageType = DesignModeUsageType.DesignModeOnly)]
	[DesignModeProperty(Name = "AllowCreateSystemColumns", UsageType = DesignModeUsageType.DesignModeOnly)]
	[DesignModeProperty(Name = "ShowIndexes", Group = "Appearance", Position = 2)]
	[DesignModeProperty(Name = "ShowSystemColumns", Group = "Appearance",
		UsageType = DesignModeUsageType.ServerClientDesignMode, Position = 3)]
	[DesignModeProperty(Name = "ShowSkipReason", UsageType = DesignModeUsageType.DesignModeOnly)]
	[DesignModeClass(ResourceManager = "Norlelia.WebApp")]
	[DesignModeProperty(Name = "ShowObjectCode", UsageType = DesignModeUsageType.DesignModeOnly)]
	public class EntitySchemaDesignerSettings : BaseDesignerSettings
	{
		#region Constants: Private

		/// <summary>
		/// Profile keys shared by the reader and the writer below. Changing a value means entries
		/// stored under the old key no longer match any case, so those flags keep their defaults.
		/// </summary>
		private const string ShowIndexesPropertyName				= "U1";
		private const string ShowObjectCodePropertyName				= "U2";
		private const string ShowSqlTextPropertyName				= "U3";
		private const string ShowSkipReasonPropertyName				= "U4";
		private const string ShowWarningsPropertyName				= "U5";
		private const string ShowAllActionsPropertyName				= "U6";
		private const string ShowSystemColumnsPropertyName			= "U7";
		private const string AllowCreateSystemColumnsPropertyName	= "U8";
		private const string ShowAdvancedColumnTypesPropertyName	= "U10";

		#endregion
	
		#region Constructors: Public

		public EntitySchemaDesignerSettings() {
			CaptionResourceManagerName = "Norlelia.WebApp";
			CaptionResourceItemName = "EntitySchemaDesignerSettings.Caption";
		}
		
		#endregion
		
		#region Fields: Private

		/// <summary>
		/// The same fixed identifier is returned by UId for every instance.
		/// </summary>
		private readonly Guid _uid = new Guid("{16631CD0-D8CF-41fd-82BD-753573B58E04}");
		/// <summary>
		/// These four flags start as true, while the auto-properties below start as false, so a
		/// profile missing a key leaves that flag at its starting value.
		/// </summary>
		private bool _showIndexes = true;
		private bool _showObjectCode = true;
		private bool _showSkipReason = true;
		private bool _showWarnings = true;

		#endregion

		#region Properties: Public

		public override Guid UId {
			get {
				return _uid;
			}
		}

		public bool ShowIndexes {
			get { return _showIndexes; }
			set { _showIndexes = value; }
		}

		public bool ShowObjectCode {
			get { return _showObjectCode; }
			set { _showObjectCode = value; }
		}

		public bool ShowSqlText { get; set; }

		public bool ShowSkipReason {
			get { return _showSkipReason; }
			set { _showSkipReason = value; }
		}

		public bool ShowWarnings {
			get { return _showWarnings; }
			set { _showWarnings = value; }
		}

		public bool ShowAllActions { get; set; }

		public bool ShowSystemColumns { get; set; }

		public bool AllowCreateSystemColumns { get; set; }

		public bool ShowAdvancedColumnTypes { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Entries whose name matches none of the keys fall through the switch and change no flag
		/// here. For example, an entry named "U3" whose value reads as true sets ShowSqlText to
		/// true.
		/// </summary>
		protected override void ApplyProfileValue(DataReader reader) {
			base.ApplyProfileValue(reader);
			switch(reader.CurrentName) {
				case ShowIndexesPropertyName:
					ShowIndexes = reader.GetBoolValue();
					break;
				case ShowObjectCodePropertyName:
					ShowObjectCode = reader.GetBoolValue();
					break;
				case ShowSqlTextPropertyName:
					ShowSqlText = reader.GetBoolValue();
					break;
				case ShowSkipReasonPropertyName:
					ShowSkipReason = reader.GetBoolValue();
					break;
				case ShowWarningsPropertyName:
					ShowWarnings = reader.GetBoolValue();
					break;
				case ShowAllActionsPropertyName:
					ShowAllActions = reader.GetBoolValue();
					break;
				case ShowSystemColumnsPropertyName:
					ShowSystemColumns = reader.GetBoolValue();
					break;
				case AllowCreateSystemColumnsPropertyName:
					AllowCreateSystemColumns = reader.GetBoolValue();
					break;
				case ShowAdvancedColumnTypesPropertyName:
					ShowAdvancedColumnTypes = reader.GetBoolValue();
					break;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// The four flags that start as true are written with an extra true argument; the other
		/// five flags are written without it. Each key written here is matched by a case in
		/// ApplyProfileValue, so the flags can be read back after saving.
		/// </summary>
		public override void WriteProfileData(DataWriter writer) {
			base.WriteProfileData(writer);
			writer.WriteValue(ShowIndexesPropertyName, ShowIndexes, true);
			writer.WriteValue(ShowObjectCodePropertyName, ShowObjectCode, true);
			writer.WriteValue(ShowSqlTextPropertyName, ShowSqlText);
			writer.WriteValue(ShowSkipReasonPropertyName, ShowSkipReason, true);
			writer.WriteValue(ShowWarningsPropertyName, ShowWarnings, true);
			writer.WriteValue(ShowAllActionsPropertyName, ShowAllActions);
			writer.WriteValue(ShowSystemColumnsPropertyName, ShowSystemColumns);
			writer.WriteValue(AllowCreateSystemColumnsPropertyName, AllowCreateSystemColumns);
			writer.WriteValue(ShowAdvancedColumnTypesPropertyName, ShowAdvancedColumnTypes);
		}

		#endregion
	}

	#endregion
}
