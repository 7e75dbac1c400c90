namespace Norlelia.Core.DB
{
	using System;

	#region Class: GuidDBMetaTypeConverter

	/// <summary>
	/// Keeps a <see cref="Guid"/> property value as is; an empty value is stored as null.
	/// </summary>
	public class GuidDBMetaTypeConverter : DBMetaTypeConverter
	{

		#region Methods: Public

		public override object ConvertToDBValue(object value) {
			if (value == null) {
				return null;
			}
			Guid guid = value is Guid ? (Guid)value : new Guid(value.ToString());
			return guid == Guid.Empty ? null : guid;
		}

		#endregion

	}

	#endregion

}
