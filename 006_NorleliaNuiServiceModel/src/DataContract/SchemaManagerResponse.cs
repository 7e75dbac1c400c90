namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary>
	/// Schema manager collection response.
	/// </summary>
	[DataContract]
	public class SchemaManagerResponse<T> : BaseResponse where T : SchemaManagerItem {

		#region Properties: Public

		/// <summary>
		/// Gets or sets schema item collection.
		/// </summary>
		[DataMember(Name = "collection")]
		public List<T> Items {
			// Serialized under "collection", not "items". It is null unless set, since there is no
			// initializer.
			get; set;
		}

		#endregion
	}
}
