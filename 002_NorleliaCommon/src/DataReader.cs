/*
 * Declares an abstract reader contract: navigation methods that return strings, CurrentName and
 * CurrentValue, and typed getters, including ones that take a DataConverter or a Type. Subclasses
 * supply every member except HasValue and the public Dispose. Dispose follows the standard pattern
 * and forwards the cleanup work to the subclass's Dispose(bool).
 */
using System;
using System.IO;
using Norlelia.Common.Data;

namespace Norlelia.Common
{
	#region Class: DataReader

	public abstract class DataReader : IDataReader, IDisposable
	{

		#region Properties: Public

		public abstract string CurrentName { get; }

		public abstract object CurrentValue { get; }

		#endregion

		#region Methods: Protected

		protected abstract void Dispose(bool disposing);

		#endregion

		#region Methods: Public

		public abstract void Close();

		public abstract string Read();

		public abstract string ReadInto();

		public abstract string ReadOut();

		public abstract bool ReadNextCollectionItem();

		public abstract string GetStringValue();

		public abstract Guid GetGuidValue();

		public abstract int GetIntValue();

		public abstract double GetDoubleValue();

		public abstract DateTime GetDateTimeValue();

		public abstract bool GetBoolValue();

		public abstract LocalizableString GetLocalizableStringValue();

		public abstract Stream GetStreamValue();

		public abstract void GetStreamValue(Stream stream);

		public abstract TValue GetEnumValue<TValue>()
			where TValue : struct;

		public abstract object GetValue(DataConverter converter);

		public abstract object GetValue(Type valueType);

		/// <summary>
		/// Returns true unless a subclass overrides it, so the base reader reports a value in every
		/// case.
		/// </summary>
		public virtual bool HasValue()
		{
			return true;
		}

		public abstract TValue GetValue<TValue>();

		public abstract object GetSerialazebleObjectValue(Type objectType);

		public abstract object GetSerializableObjectValue();

		public abstract TValue GetSerializableObjectValue<TValue>();

		#endregion

		#region IDisposable Members

		#region Methods: Public

		/// <summary>
		/// Runs the subclass cleanup with disposing set to true, then suppresses finalization so
		/// that a finalizer, if a subclass adds one, does not run again after an explicit dispose.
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
