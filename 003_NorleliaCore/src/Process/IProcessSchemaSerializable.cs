/*
 * Exposes one settable bool, SerializeToDB.
 */
namespace Norlelia.Core.Process
{

	public interface IProcessSchemaSerializable
	{
		bool SerializeToDB { get; set; }
	}
}
