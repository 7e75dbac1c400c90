namespace Norlelia.Core.Entities
{
	using System;

	/// <summary>
	/// How the value of an entity schema column is masked: the pattern of what is hidden, what
	/// replaces it, and the operation whose holders see the value unmasked.
	/// </summary>
	[Serializable]
	public class EntitySchemaColumnValueMaskingSettings
	{

		#region Properties: Public

		public string Pattern { get; set; }

		public string Replacement { get; set; }

		public string AdminOperationCode { get; set; }

		#endregion

	}
}
