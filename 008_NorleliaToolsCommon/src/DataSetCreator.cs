namespace Norlelia.Tools.Common
{
	/// <summary>
	/// Алгоритм построения датасета.
	/// </summary>
	public enum DataSetCreator
	{
		/// <summary>
		/// На основании Json метаданных.
		/// </summary>
		MetaPathBasedGenerator,
		/// <summary>
		/// На основании связей.
		/// </summary>
		RelationBasedgenerator,
		 /// <summary>
		/// Извне.
		/// </summary>
		External,
	}
}
