/*
 * Turns exceptions into service results: a failed response carrying error details, an error code
 * and an HTTP status code.
 */
namespace Norlelia.Nui.ServiceModel.Extensions
{
	using System.Net;
	using System;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Security.Authentication;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Core.ServiceModelContract;
	using Norlelia.Common;
	using BaseResponse = Norlelia.Nui.ServiceModel.DataContract.BaseResponse;
	using ErrorInfo = Norlelia.Nui.ServiceModel.DataContract.ErrorInfo;

	public static class ExceptionExtension
	{
		/// <summary>
		/// Builds any BaseResponse subtype with Success false. ErrorInfo holds the exception's type
		/// name, message and stack trace.
		/// </summary>
		public static T ToResponse<T>(this Exception source) where T: BaseResponse, new() {
			var result = new T() {
				Success = false,
				ErrorInfo = new ErrorInfo() {
					ErrorCode = source.ToErrorCode(),
					Message = source.Message,
					StackTrace = source.StackTrace
				}
			};
			return result;
		}

		/// <summary>
		/// The short type name, without namespace, for example "ArgumentNullException".
		/// </summary>
		public static string ToErrorCode(this Exception source) {
			return source.GetType().Name;
		}

		/// <summary>
		/// Cases are tested top to bottom, so subclasses follow their base rule.
		/// ArgumentNullException and ArgumentOutOfRangeException give 400. A WebException without
		/// an HttpWebResponse falls through to 500.
		/// </summary>
		public static int ToStatusCode(this Exception source) {
			switch (source) {
				case WebException webException when webException.Response is HttpWebResponse httpWebResponse:
					return (int)httpWebResponse.StatusCode;
				case NotImplementedException _:
				case NotSupportedException _:
					return 405;
				case FileNotFoundException fnfExc:
					return 404;
				case ArgumentException _:
				case SerializationException _:
				case FormatException _:
					return 400;
				case AuthenticationException authEx:
					return 401;
				case UnauthorizedAccessException unauthorizedEx:
					return 403;
				default:
					return 500;
			}
		}
	}
}
