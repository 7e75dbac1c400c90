namespace Norlelia.Nui.ServiceModel.DataContract
{
	using CoreCacheLevel = Norlelia.Core.Store.CacheLevel;

	#region Class: CacheLevel

	/// <summary>
	/// Cache levels as the client sends them in <see cref="ServerESQCacheParameters.CacheLevel"/>: the numbers of
	/// <see cref="CoreCacheLevel"/>.
	/// </summary>
	public static class CacheLevel
	{
		public const int Session = (int)CoreCacheLevel.Session;
		public const int Workspace = (int)CoreCacheLevel.Workspace;
		public const int Application = (int)CoreCacheLevel.Application;
	}

	#endregion
}
