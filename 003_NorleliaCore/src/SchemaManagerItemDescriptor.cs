/*
 * A metadata-serializable descriptor whose ReadMetaData only sets IsInitialized and whose
 * WriteMetaData writes nothing; subclasses can override both.
 */
using Norlelia.Common;

namespace Norlelia.Core
{
    public class SchemaManagerItemDescriptor : IMetaDataSerializable
	{

		#region IMetaDataSerializable implementation

		public virtual void ReadMetaData(DataReader reader)
		{
			IsInitialized = true;
		}

		public virtual void WriteMetaData(DataWriter writer)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Возвращает значение, показывающее, инициализирован ли объект схемы.
		/// </summary>
		public bool IsInitialized { get; internal set; }

		#endregion

	}
}
