/*
 * Reads properties from a DataReader and writes them to a DataWriter; writeFlowElements defaults
 * to true.
 */
namespace Norlelia.Core.Process
{
	using Norlelia.Common;

	public interface IProcessDataSerializable
	{
		#region Methods: Public

		void ReadPropertiesData(DataReader reader);

		void WritePropertiesData(DataWriter writer, bool writeFlowElements = true);

		#endregion
	}
}
