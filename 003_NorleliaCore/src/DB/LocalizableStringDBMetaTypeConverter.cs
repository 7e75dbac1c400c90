namespace Norlelia.Core.DB
{
	using Norlelia.Common;

	#region Class: LocalizableStringDBMetaTypeConverter

	/// <summary>
	/// Stores a <see cref="LocalizableString"/> property by its current culture value.
	/// </summary>
	public class LocalizableStringDBMetaTypeConverter : DBMetaTypeConverter
	{

		#region Methods: Public

		public override object ConvertToDBValue(object value) {
			var localizableString = value as LocalizableString;
			return localizableString == null ? value : localizableString.Value;
		}

		#endregion

	}

	#endregion

}
