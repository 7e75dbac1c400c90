namespace Norlelia.Core.Process
{
	#region Using

	using System;

	#endregion

	#region Class: ProcessSchemaElementManagerItem

	/// <summary>
	/// Kind of element of the process designer: its class and how the designer treats it.
	/// </summary>
	public class ProcessSchemaElementManagerItem : ManagerItem<Type>
	{

		#region Properties: Public

		/// <summary>
		/// How the designer treats elements of this kind.
		/// </summary>
		public ProcessSchemaElementManagerItemKind Kind { get; set; }

		#endregion

	}

	#endregion

}
