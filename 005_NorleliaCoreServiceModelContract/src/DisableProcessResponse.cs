namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using Norlelia.Core;
	using System.Runtime.Serialization;

	/// <summary>
	/// Reply with no members of its own; outcome is reported only through what BaseResponse
	/// carries.
	/// </summary>
	[Serializable]
	[DataContract]
	public class DisableProcessResponse : BaseResponse
	{
		#region Constructors: Public

		/// <summary>
		/// Initializes new instance of <see cref="DisableProcessResponse"/>.
		/// </summary>
		public DisableProcessResponse()
			: base()
		{
			
		}

		#endregion
	}
}
