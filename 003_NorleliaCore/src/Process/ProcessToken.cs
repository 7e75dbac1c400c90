/*
 * Process activity that does nothing when executed and always reports success. It is serialized to
 * the database, is not logged, and writes its properties data only when its owner is serialized
 * too.
 */
namespace Norlelia.Core.Process
{
	using Norlelia.Common;

	#region Class: ProcessToken

	public class ProcessToken : ProcessActivity
	{

		#region Constructors: Public

		public ProcessToken(UserConnection userConnection) : base(userConnection) {
			SerializeToDB = true;
			IsLogging = false;
		}


		#endregion

		#region Methods: Protected

		protected override bool InternalExecute(ProcessExecutingContext context) {
			return true;
		}

		#endregion

		#region Methods: Public

		public override void WritePropertiesData() {
			if (!Owner.SerializeToDB) {
				return;
			}
			base.WritePropertiesData();
		}

		#endregion

	}

	#endregion
}
