/*
 * Declares the localizable parts of a design item: a caption and a description, each held as a
 * list of localized strings, plus the schema's own localizable strings.
 */
namespace Norlelia.Core.ServiceModelContract.Designers {
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;

	#region Interface: ILocalizableDesignItemDto

	/// <summary>
	/// Defines a data contract for localizable design items.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", Justification = "I need to leave it this way so as not to break the development environment")]
	internal interface ILocalizableDesignItemDto {
		#region Properties: Public

		List<LocalizableStringDto> Caption {
			get;
			set;
		}

		/// <summary>
		/// Its element type is SchemaLocalizableStringDto, not the LocalizableStringDto used by
		/// Caption and Description.
		/// </summary>
		List<SchemaLocalizableStringDto> LocalizableStrings {
			get;
			set;
		}

		List<LocalizableStringDto> Description {
			get;
			set;
		}

		#endregion
	}

	#endregion
}
