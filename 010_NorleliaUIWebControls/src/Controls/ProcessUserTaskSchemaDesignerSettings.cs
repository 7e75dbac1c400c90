/*
 * Defines event arguments that carry add, move-up, move-down and delete flags for a task schema
 * item, plus designer settings that report a fixed UId and name a resource entry for their
 * caption.
 */
#region Imports

using System;

#endregion

namespace Norlelia.UI.WebControls.Controls {
	#region Class: ProcessUserTaskSchemaItemEventArgs

	/// <summary>
	/// Обслуживает события схемы задачи бизнес-процессов.
	/// </summary>
	public class ProcessUserTaskSchemaItemEventArgs : EventArgs {

		#region Constructors: Public

		/// <summary>
		/// A new instance allows adding but not deleting, while both move flags keep the bool
		/// default of false.
		/// </summary>
		public ProcessUserTaskSchemaItemEventArgs() {
			CanDeleteItem = false;
			CanAddItem = true;
		}

		#endregion

		#region Properties: Public

		public bool CanAddItem {
			get;
			set;
		}

		public bool CanMoveUpItem {
			get;
			set;
		}

		public bool CanMoveDownItem {
			get;
			set;
		}

		public bool CanDeleteItem {
			get;
			set;
		}

		#endregion
	}
	#endregion

	#region Class: ProcessUserTaskSchemaDesignerSettings

	/// <summary>
	/// Представляет настройки конструктора схемы задачи бизнес-процессов.
	/// </summary>
	public class ProcessUserTaskSchemaDesignerSettings: BaseDesignerSettings {

		#region Fields: Private

		/// <summary>
		/// Fixed identifier that UId returns, so every instance reports the same value.
		/// </summary>
		private readonly Guid _uid = new Guid("{C566BFFD-241A-4828-A205-93F8048241CC}");

		#endregion

		#region Constructors: Public

		public ProcessUserTaskSchemaDesignerSettings() {
			// The caption is given as a resource manager name and item name, not as literal text.
			CaptionResourceManagerName = "Norlelia.WebApp";
			CaptionResourceItemName = "ProcessUserTaskSchemaDesignerSettings.Caption";
		}

		#endregion

		#region Properties: Public

		public override Guid UId {
			get {
				return _uid;
			}
		}

		#endregion

	}

	#endregion

}
