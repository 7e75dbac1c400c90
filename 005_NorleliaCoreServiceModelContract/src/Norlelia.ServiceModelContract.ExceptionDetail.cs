using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Norlelia.Common;

namespace Norlelia.Core.ServiceModelContract
{

	#region Class: ExceptionDetail

	/// <summary>
	/// Детализированная информация о исключении.
	/// </summary>
	[DataContract]
	public class ExceptionDetail
	{

		#region Constructors: Public

		/// <summary>
		/// Конструктор.
		/// </summary>
		public ExceptionDetail()
		{ }

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		/// <param name="exception">Исключение.</param>
		/// <exception cref="System.ArgumentNullException">exception</exception>
		public ExceptionDetail(Exception exception)
		{
			// A null exception throws ArgumentNullException before any field is copied.
			ValidateUtilities.CheckArgumentNull(exception, "exception");
			HelpLink = exception.HelpLink;
			if (exception.InnerException != null) {
				// Inner exceptions are copied recursively, one level per nesting, so the depth of
				// this tree equals the length of the inner-exception chain.
				InnerException = new ExceptionDetail(exception.InnerException);
			}
			// StackTrace is not copied from the exception. It keeps its initializer value of an
			// empty string unless it is set afterwards.
			Message = exception.Message;
			// The full type name includes the namespace. An example is
			// System.InvalidOperationException rather than InvalidOperationException.
			Type = exception.GetType().FullName;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Сведения об файле справки для исключения.
		/// </summary>
		[DataMember]
		[JsonProperty("HelpLink", NullValueHandling = NullValueHandling.Include)]
		public string HelpLink { get; set; }

		/// <summary>
		/// Сведения о вложенных исключениях.
		/// </summary>
		[DataMember]
		[JsonProperty("InnerException", NullValueHandling = NullValueHandling.Include)]
		public ExceptionDetail InnerException { get; set; }

		/// <summary>
		/// Сообщение об ошибке, описывающее текущее исключение.
		/// </summary>
		[DataMember]
		[JsonProperty("Message", NullValueHandling = NullValueHandling.Include)]
		public string Message { get; set; }

		/// <summary>
		/// Информация о стеке вызова, которая содержит последовательность методов от места возникновения исключения до точки перехвата.
		/// </summary>
		[DataMember]
		[JsonProperty("StackTrace", NullValueHandling = NullValueHandling.Include)]
		public string StackTrace { get; set; } = String.Empty;

		/// <summary>
		/// Тип исключения.
		/// </summary>
		[DataMember]
		[JsonProperty("Type", NullValueHandling = NullValueHandling.Include)]
		public string Type { get; set; }

		#endregion

	}

	#endregion

}
