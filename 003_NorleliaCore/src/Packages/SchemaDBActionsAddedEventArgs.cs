namespace Norlelia.Core.Packages
{
	using System;

	#region Class: SchemaDBActionsAddedEventArgs

	/// <summary>
	/// Arguments of the database structure actions of a schema being prepared on install.
	/// </summary>
	public class SchemaDBActionsAddedEventArgs : EventArgs
	{

		#region Constructors: Public

		public SchemaDBActionsAddedEventArgs(string name, string packageName, TimeSpan duration,
				SchemaDBActionsAddingResult result) {
			Name = name;
			PackageName = packageName;
			Duration = duration;
			Result = result;
		}

		#endregion

		#region Properties: Public

		public string Name { get; private set; }

		public string PackageName { get; private set; }

		public TimeSpan Duration { get; private set; }

		public SchemaDBActionsAddingResult Result { get; private set; }

		#endregion

	}

	#endregion
}
