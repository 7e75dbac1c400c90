namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	#region Interface: IAppCultureProvider

	/// <summary>
	/// Provides the cultures of the application.
	/// </summary>
	internal interface IAppCultureProvider
	{

		/// <summary>
		/// Returns the default culture.
		/// </summary>
		CultureInfo GetDefaultCulture();

		/// <summary>
		/// Returns the identifier of the default culture.
		/// </summary>
		Guid GetDefaultCultureId();

		/// <summary>
		/// Returns all cultures of the application, active or not.
		/// </summary>
		IEnumerable<AppCultureInfo> GetAllCultures();

		/// <summary>
		/// Returns the active cultures of the application.
		/// </summary>
		IEnumerable<AppCultureInfo> GetActiveCultures();

		/// <summary>
		/// Returns the identifier of the culture with the given name; <see cref="Guid.Empty"/> if there is none.
		/// </summary>
		Guid GetCultureIdByName(string cultureName);

	}

	#endregion

}
