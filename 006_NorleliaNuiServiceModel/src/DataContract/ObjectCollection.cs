namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	// Summary:
	//     Base object collection
	//     Used to dynamically generate types from json
	public class ObjectCollection<T>
	{
		/// <summary>
		/// Items are keyed by string and stay null until assigned.
		/// </summary>
		[DataMember(Name = "items")]
		public Dictionary<string, T> Items { get; set; }
	}

	// Summary:
	//     Base object collection item
	//     Used to dynamically generate types from json
	public class ObjectCollectionItem
	{}
}
