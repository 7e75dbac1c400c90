using System.Xml.Serialization;

namespace Norlelia.Tools.MSWordReportDesigner.Common
{
	/// <summary>
	/// –ö–ª–∞—Å—Å –ø–æ–ª–µ–π.
	/// </summary>
	public class Field
	{
		/// <summary>
		/// The constructor copies every value as given, with no checks, so null caption, parent
		/// object or data type are kept as they are.
		/// </summary>
		internal Field(string caption, string parentObject, bool isTableField, bool isEnabled, string dataValueType)
		{
			this.Caption = caption;
			this.ParentObject = parentObject;
			this.IsTableField = isTableField;
			this.IsEnabled = isEnabled;
			this.DataValueType = dataValueType;
		}

		/// <summary>
		/// –ö–∞–ø—à–µ–Ω –ø–æ–ª—è.
		/// </summary>
		public string Caption { get; set; }

		public bool IsTableField { get; set; }

		/// <summary>
		/// –†–æ–¥–∏—Ç–µ–ª—å—Å–∫–∏–π –æ–±—ä–µ–∫—Ç.
		/// </summary>
		public string ParentObject { get; set; }

		/// <summary>
		/// –ê–∫—Ç–∏–≤–Ω–æ—Å—Ç—å –ø–æ–ª—è.
		/// </summary>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// –¢–∏–ø –ø–æ–ª—è.
		/// </summary>
		public string DataValueType { get; set; }

		/// <summary>
		/// The caption serves as the display text, so a null caption shows as empty text in lists.
		/// </summary>
		public override string ToString() {
			return this.Caption;
		}
	}
}
