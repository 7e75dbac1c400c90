namespace Norlelia.Core
{
	using System;
	using System.Globalization;

	#region Class: AppCultureInfo

	/// <summary>
	/// Culture of the application: the culture with the identifier of its SysCulture record and whether it is
	/// active.
	/// </summary>
	[Serializable]
	public class AppCultureInfo
	{
		#region Constructors: Public

		public AppCultureInfo(CultureInfo cultureInfo) {
			CultureInfo = cultureInfo;
		}

		#endregion

		#region Properties: Public

		public CultureInfo CultureInfo { get; }

		/// <summary>
		/// Identifier of the SysCulture record.
		/// </summary>
		public Guid Id { get; set; }

		/// <summary>
		/// Whether the culture is active.
		/// </summary>
		public bool Active { get; set; }

		#endregion
	}

	#endregion
}
