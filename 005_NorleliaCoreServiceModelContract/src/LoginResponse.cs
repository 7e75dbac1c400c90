/*
 * Login result built on ResponseBase: a code and message, plus an optional redirect URL, password
 * change URL and exception detail.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;
	using System.ServiceModel;

	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel/")]
	public class LoginResponse: ResponseBase
	{
		/// <summary>
		/// The enum code is cast to int for the base Code. Exception stays null when no exception
		/// is passed.
		/// </summary>
		public LoginResponse(LoginResponseCode code, string message, System.Exception ex = null) :
			base((int)code, message) {
			if (ex != null) {
				Exception = new ExceptionDetail(ex);
			}
		}

		[DataMember]
		public string RedirectUrl {get; set;}
		
		[DataMember]
		public string PasswordChangeUrl {get; set;}
		
		[DataMember]
		public ExceptionDetail Exception { get; set; }
	}
}
