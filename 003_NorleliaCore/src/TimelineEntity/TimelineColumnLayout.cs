namespace Norlelia.Core.TimelineEntity
{
	using System.Runtime.Serialization;

	#region Class: TimelineColumnLayout

	/// <summary>
	/// A predefined column of a timeline tile.
	/// </summary>
	[DataContract]
	public class TimelineColumnLayout
	{
	}

	#endregion
}
