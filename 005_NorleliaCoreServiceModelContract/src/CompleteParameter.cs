namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	/// <summary>
	/// One name and value pair assigned when a task completes; the value is an untyped object.
	/// </summary>
	[DataContract]
	public class CompleteParameter
	{
		#region Properties: Public
		/// <summary>
		/// Parameter name.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }
		/// <summary>
		/// Value of the parameter. Will be assigned to it after the user has completed the task.
		/// </summary>
		[DataMember(Name = "value")]
		public object Value { get; set; }

		#endregion

	}
	
}
