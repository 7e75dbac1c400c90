namespace Norlelia.Core.DcmProcess
{
	#region Class: DcmSchemaManagerItem

	/// <summary>
	/// Represents a manager item instance for <see cref="DcmSchemaManager"/>
	/// </summary>
	internal sealed class DcmSchemaManagerItem : SchemaManagerItem<DcmSchema>
	{
		#region Constructors: Public

		/// <summary>
		/// Creates an empty item for the given manager.
		/// </summary>
		public DcmSchemaManagerItem(DcmSchemaManager manager) : base(manager) {
		}

		/// <summary>
		/// isShallowClone chooses between a shallow copy and a full copy of the source.
		/// </summary>
		public DcmSchemaManagerItem(ISchemaManagerItem<DcmSchema> source, bool isShallowClone = false)
			: base(source, isShallowClone) {
		}

		#endregion

		#region Methods: Public

		#region Methods: ICloneable

		/// <summary>
		/// Clone instance.
		/// </summary>
		/// <returns>Instance <see cref="ISchemaManagerItem{TSchema}" /> with copied from the current instance
		/// values.</returns>
		public override object Clone() {
			// Full copy: passes false for the shallow flag.
			return new DcmSchemaManagerItem(this, false);
		}

		/// <summary>
		/// Returns a shallow copy of the current instance.
		/// </summary>
		/// <returns>
		/// A shallow copy of the current instance.
		/// </returns>
		public override object CloneShallow() {
			// Shallow copy: passes true for the shallow flag.
			return new DcmSchemaManagerItem(this, true);
		}

		#endregion

		#endregion
	}

	#endregion
}
