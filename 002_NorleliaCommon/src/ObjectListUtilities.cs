namespace Norlelia.Common
{
	using System;
	using System.Drawing;
	using System.IO;

	#region Class: ObjectListUtilities

	/// <summary>
	/// Methods for the values that object lists and composite objects can hold.
	/// </summary>
	public static class ObjectListUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Returns true when values of <paramref name="type"/> can be kept in a composite object and
		/// serialized: the simple types that <see cref="DataWriter"/> writes, <see cref="TimeSpan"/>
		/// and serializable objects.
		/// </summary>
		public static bool IsTypeSupported(Type type) {
			if (type == null) {
				return false;
			}
			return type == typeof(string) || type == typeof(Guid) || type == typeof(int) || type == typeof(long)
				|| type == typeof(double) || type == typeof(decimal) || type == typeof(DateTime)
				|| type == typeof(bool) || type == typeof(TimeSpan) || type == typeof(LocalizableString)
				|| type == typeof(Color) || type.IsEnum || typeof(Stream).IsAssignableFrom(type)
				|| typeof(ISerializableObject).IsAssignableFrom(type);
		}

		#endregion

	}

	#endregion

}
