/*
 * Reads element properties from a DataReader.
 */
namespace Norlelia.Core.Process
{
	using Norlelia.Common;

	interface IReadableProcessElement
	{
		void ReadPropertiesDataFromOwner(DataReader reader);
	}
}
