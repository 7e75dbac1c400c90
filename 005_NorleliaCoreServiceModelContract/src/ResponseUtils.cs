/*
 * Records an exception on a BaseResponse. SetDesingTimeException and SetRunTimeException differ
 * only in whether the stack trace is kept; both mark the response unsuccessful and, inside a WCF
 * web call, set HTTP 500. CreateErrorInfo only builds an ErrorInfo, passing the message and trace
 * through ISecurePathUtilities, and changes neither a response nor the HTTP status.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Net;
	using System.ServiceModel.Web;
	using Norlelia.Nui.ServiceModel.DataContract;

	public static class ResponseUtils
	{
		private static void SetException<TResponse>(TResponse response, Exception exception, bool includeStackTrace)
			where TResponse : BaseResponse {
			Type exceptionType = exception.GetType();
			// ErrorCode is the short type name, for example ArgumentNullException without its
			// System prefix.
			var errorInfo = new ErrorInfo {
				Message = exception.Message,
				ErrorCode = exceptionType.Name
			};
			if (includeStackTrace) {
				errorInfo.StackTrace = exception.StackTrace;
			}
			// Current is null outside a WCF web request, and in that case only the response object
			// changes.
			WebOperationContext context = WebOperationContext.Current;
			if (context != null) {
				OutgoingWebResponseContext outgoingResponseContext = context.OutgoingResponse;
				outgoingResponseContext.StatusCode = HttpStatusCode.InternalServerError;
				// The status description repeats the raw exception message.
				outgoingResponseContext.StatusDescription = exception.Message;
			}
			response.ErrorInfo = errorInfo;
			response.Success = false;
		}

		/// <summary>
		/// Error info of <paramref name="exception"/> with the local temp path removed from its texts; the stack
		/// trace is copied only when asked.
		/// </summary>
		internal static ErrorInfo CreateErrorInfo(Exception exception, ISecurePathUtilities securePathUtilities,
				bool includeStackTrace) {
			var errorInfo = new ErrorInfo {
				Message = RemoveLocalTempPath(exception.Message, securePathUtilities),
				ErrorCode = exception.GetType().Name
			};
			if (includeStackTrace) {
				errorInfo.StackTrace = RemoveLocalTempPath(exception.StackTrace, securePathUtilities);
			}
			return errorInfo;
		}

		private static string RemoveLocalTempPath(string text, ISecurePathUtilities securePathUtilities) {
			// Null or empty text is returned as is and never reaches the path utility.
			return string.IsNullOrEmpty(text) ? text : securePathUtilities.RemoveLocalTempPath(text);
		}

		public static void SetDesingTimeException<TResponse>(this TResponse source, Exception exception)
			where TResponse : BaseResponse {
			SetException(source, exception, true);
		}

		public static void SetRunTimeException<TResponse>(this TResponse source, Exception exception)
			where TResponse : BaseResponse {
			SetException(source, exception, false);
		}
	}
}
