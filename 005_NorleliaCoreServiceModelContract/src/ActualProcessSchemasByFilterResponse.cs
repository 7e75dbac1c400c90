namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;
	using Norlelia.Core;

	/// <summary>
	/// Schemas are returned as a single string, empty rather than null by default.
	/// </summary>
	[Serializable]
	[DataContract]
	public class ActualProcessSchemasByFilterResponse : BaseResponse
	{
		public ActualProcessSchemasByFilterResponse()
		{
			// Starts empty, so a reply with no schemas holds an empty string.
			Schemas = string.Empty;
		}

		#region Properties: Public
		
		/// <summary>
		/// Gets or sets the list of schema identifiers.
		/// </summary>	
		[DataMember(Name = "schemas")]
		public string Schemas {get; set;}

		#endregion
	}
}
