/*
 * Defines an abstract writer contract and a base class for its settings. WriteStartObject and
 * WriteFinishObject, and likewise WriteStartCollection and WriteFinishCollection, are paired calls
 * that bracket nested output. Most WriteValue overloads take a default value next to the value
 * itself. DataWriterSettings.GetSkipDefValue decides whether a value equal to its default may be
 * left out, and its WriteDefValues flag overrides that choice. Dispose forwards the cleanup to the
 * subclass's Dispose(bool).
 */
using System;
using System.IO;
using Norlelia.Common.Data;

namespace Norlelia.Common
{

	#region Class: DataWriterSettings

	public abstract class DataWriterSettings
	{

		#region Properties: Public

		/// <summary>
		/// When true, GetSkipDefValue never reports a skip, so defaults are written out.
		/// </summary>
		public bool WriteDefValues
		{
			get;
			set;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns true only when WriteDefValues is off and the value matches its default. A
		/// non-null value is compared with Equals, while a null value matches only a null default.
		/// For example, value 0 with default 0 gives true, and value null with default "x" gives
		/// false.
		/// </summary>
		public bool GetSkipDefValue<TValue>(TValue value, TValue defValue)
		{
			if (WriteDefValues) {
				return false;
			}
			if (value != null) {
				return value.Equals(defValue);
			}
			return defValue == null;
		}

		#endregion

	}

	#endregion

	#region Class: DataWriter

	public abstract class DataWriter : IDataWriter, IDisposable
	{

		#region Constants: Public

		/// <summary>
		/// Property names used when writing a serializable object, for its type full name and for
		/// its value.
		/// </summary>
		public const string SerializableObjectTypeFullNamePropertyName = "TypeFullName";

		public const string SerializableObjectValuePropertyName = "Value";

		#endregion

		#region Methods: Protected

		protected abstract void Dispose(bool disposing);

		#endregion

		#region Methods: Public

		public abstract void WriteStartObject();

		public abstract void WriteStartObject(string name);

		public abstract void WriteFinishObject();

		public abstract void WriteValue(string name, string value, string defValue);

		public abstract void WriteValue(string name, Guid value, Guid defValue);

		public abstract void WriteValue(string name, int value, int defValue);

		public abstract void WriteValue(string name, decimal value, decimal defValue);

		public abstract void WriteValue(string name, double value, double defValue);

		public abstract void WriteValue(string name, Enum value, Enum defValue);

		public abstract void WriteValue(string name, DateTime value, DateTime defValue);

		public abstract void WriteValue(string name, bool value, bool defValue);

		public abstract void WriteValue(string name, LocalizableString value, LocalizableString defValue);

		public abstract void WriteValue(string name, Stream value);

		public abstract void WriteValue(string name, DataConverter converter, object value, object defValue);

		public abstract void WriteValue(string name, Type valueType, object value, object defValue);

		public abstract void Close();

		public abstract void WriteStartCollection(string name);

		public abstract void WriteFinishCollection();

		public abstract void WriteValue(params object[] values);

		public abstract void WriteSerializableObjectValue(string name, object value, object defValue);

		#endregion

		#region IDisposable Members

		#region Methods: Public

		/// <summary>
		/// Calls Dispose(true) and then GC.SuppressFinalize, in that order.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#endregion

	}

	#endregion

}
