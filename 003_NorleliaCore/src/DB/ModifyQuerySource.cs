/*
 * Names the schema object that an insert or update writes to, together with an optional hint
 * collection that is created on first access.
 */
using System;

namespace Norlelia.Core.DB
{

	#region Class: ModifyQuerySource

	/// <summary>
	/// Source for database update or insert.
	/// </summary>
	public class ModifyQuerySource : ICloneable
	{

		#region Constructors: Public

		public ModifyQuerySource() {}

		public ModifyQuerySource(string schemaName) {
			SchemaName = schemaName;
		}

		/// <summary>
		/// Only SchemaName is copied, and the copy starts with no hints.
		/// </summary>
		public ModifyQuerySource(ModifyQuerySource source) {
			SchemaName = source.SchemaName;
		}

		#endregion

		#region Properties: Public

		public string SchemaName {
			get;
			set;
		}

		private HintCollection _hints;

		public HintCollection Hints {
			get {
				return _hints ?? (_hints = new HintCollection());
			}
		}

		/// <summary>
		/// Reads the field rather than Hints, so the check does not create an empty collection.
		/// </summary>
		public bool HasHints {
			get {
				return _hints != null && _hints.Count > 0;
			}
		}
		#endregion

		#region Methods: Public

		public object Clone() {
			return new ModifyQuerySource(this);
		}

		#endregion

	}

	#endregion

}
