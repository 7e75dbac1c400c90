/*
 * Writes element properties to a DataWriter.
 */
namespace Norlelia.Core.Process
{
	using Norlelia.Common;

	interface IWritableProcessElement
	{
		void WritePropertiesDataToOwner(DataWriter writer);
	}
}
