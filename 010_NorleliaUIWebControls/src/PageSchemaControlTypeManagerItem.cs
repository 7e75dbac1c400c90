/*
 * Holds one configured control type and builds resource keys for it. Setting Name produces a
 * caption key, and setting GroupName produces a group-caption key. Both live in the
 * "Norlelia.UI.WebControls" resources. The key-building setters and the merging caption setters
 * write the same fields, so the order of assignments affects the result.
 */
namespace Norlelia.UI.WebControls {
	#region Using Directives

	using Norlelia.Core;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Common.Json;
	using Norlelia.Core.Configuration;

	#endregion

	public class PageSchemaControlTypeManagerItem : ManagerItem<PageSchemaControlType> {

		public override string Name {
			get {
				return base.Name;
			}
			set {
				base.Name = value;
				// Setting Name also sets the caption key "<Name>.Caption" in the
				// "Norlelia.UI.WebControls" resources, e.g. "Button" gives "Button.Caption".
				Caption = new LocalizableString("Norlelia.UI.WebControls", value + ".Caption");
			}
		}

		private LocalizableString _caption;
		public override LocalizableString Caption {
			get {
				return _caption;
			}
			set {
				// Passes the stored and new captions to LocalizableString.Merge, so a caption set
				// through Name is combined with one assigned directly.
				_caption = LocalizableString.Merge(_caption, value);
			}
		}

		public string TypeName { get; set; }

		private string _groupName;
		public string GroupName {
			get {
				return _groupName;
			}
			set {
				_groupName = value;
				// Overwrites the group caption without merging. For example, "Basic" gives the key
				// "PageSchemaControlGroup.Basic.Caption", and any GroupCaption set earlier is
				// replaced.
				_groupCaption = new LocalizableString("Norlelia.UI.WebControls", "PageSchemaControlGroup." + value + ".Caption");
			}
		}

		private LocalizableString _groupCaption;
		public LocalizableString GroupCaption {
			get {
				return _groupCaption;
			}
			set {
				// Unlike the GroupName setter, this setter merges into the existing group caption.
				_groupCaption = LocalizableString.Merge(_groupCaption, value);
			}
		}

		public string GeneratorTypeName {
			get;
			set;
		}
	}

}
