namespace Norlelia.Core.Entities
{

	#region Class: DefaultValueSource

	/// <summary>
	/// Sources of a column's default value, under the name that <see cref="EntitySchemaComparer"/> uses; the
	/// values are those of <see cref="EntitySchemaColumnDef.Source"/>.
	/// </summary>
	public static class DefaultValueSource
	{

		#region Constants: Public

		/// <summary>
		/// The column has no default value.
		/// </summary>
		public const EntitySchemaColumnDefSource None = EntitySchemaColumnDefSource.None;

		#endregion

	}

	#endregion

}
