namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Contains a username of user who has started a password reset process and a token that will be checked
	/// on password reset after following link to email which was sent to him.
	/// </summary>
	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel/")]
	public class UserResetPasswordInfo
	{
		/// <summary>
		/// User login that is required for checking reset password token and sending reset password notification.
		/// </summary>
		[DataMember(Name = "userName")]
		public string UserName { get; set; }

		/// <summary>
		/// Internal password reset token to verify a change password request sent by the user by email. 
		/// It will authenticate the user even when he is not logged in or using a different computer.
		/// </summary>
		[DataMember(Name = "resetPasswordToken")]
		public string ResetPasswordToken { get; set; }
	}
}
