/*
 * Defines the entity class for the "SysCodeLookup" schema: a base lookup that adds a string Code
 * column, with Clone built on a copy constructor.
 */
namespace Norlelia.Core.Configuration
{

	#region Class: SysCodeLookup

	/// <inheritdoc />
	/// <exclude />
	public class SysCodeLookup : SysBaseLookup
	{

		#region Constructors: Public

		public SysCodeLookup(UserConnection userConnection)
			: base(userConnection) {
			SchemaName = "SysCodeLookup";
		}

		public SysCodeLookup(SysCodeLookup source)
			: base(source) {
		}

		#endregion

		#region Properties: Public

		/// <inheritdoc />
		/// <exclude />
		public string Code {
			get {
				return GetTypedColumnValue<string>("Code");
			}
			set {
				SetColumnValue("Code", value);
			}
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc cref="Entity.Clone" />
		public override object Clone() {
			// Clone goes through the copy constructor, so the copy is built by the base class from
			// this instance.
			return new SysCodeLookup(this);
		}

		#endregion

	}

	#endregion

}
