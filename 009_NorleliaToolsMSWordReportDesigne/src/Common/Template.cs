using System;
using System.Xml.Serialization;

namespace Norlelia.Tools.MSWordReportDesigner.Common
{

	/// <summary>
	/// –ö–ª–∞—Å—Å —à–∞–±–ª–æ–Ω–∞—Ç–∞.
	/// </summary>
	public class Template
	{
		internal Template()
		{
			// The parameterless constructor leaves an empty identifier and caption rather than
			// null.
			this.Id = Guid.Empty;
			this.Caption = string.Empty;
		}

		internal Template(Guid templateId, string caption)
		{
			this.Id = templateId;
			this.Caption = caption;
		}

		/// <summary>
		/// –ò–¥–µ–Ω—Ç–∏—Ñ–∏–∫–∞—Ç–æ—Ä —à–∞–±–ª–æ–Ω–∞.
		/// </summary>
		public Guid Id { get; set; }

		/// <summary>
		/// –ù–∞–∑–≤–∞–Ω–∏–µ —à–∞–±–ª–æ–Ω–∞.
		/// </summary>
		public string Caption { get; set; }
	}
}
