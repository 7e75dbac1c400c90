/*
 * Abstract converter that reads a value through a DataReader and writes one named value through a
 * DataWriter.
 */
namespace Norlelia.Common
{
	#region Class: DataConverter

	public abstract class DataConverter
	{

		#region Methods: Public

		public abstract object ReadValue(DataReader reader);

		public abstract void WriteValue(DataWriter writer, string name, object value);

		#endregion

	}

	#endregion

}
