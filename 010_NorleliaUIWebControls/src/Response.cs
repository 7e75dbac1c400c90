/*
 * Carries a success flag, an optional message and optional JSON data, serializes them as one JSON
 * object, and can send that object as the whole HTTP response.
 */
namespace Norlelia.UI.WebControls
{
	using System.IO;
	using System.Text;
	using System.Web;
	using Newtonsoft.Json;

	public class Response
    {
	    #region Constructors: Public

	    public Response() { }

        public Response(bool success, string msg) {
            Success = success;
            Msg = msg;
        }

        public Response(bool success) { Success = success; }

	    #endregion

		#region Properties: Public

		public bool Success { get; set; }

        public string Msg { get; set; }

		/// <summary>
		/// Must already hold valid JSON text, since ToJsonString writes it raw, without quoting or
		/// escaping.
		/// </summary>
		public string Data { get; set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Отправляет ответ данных клиенту.
		/// <para>Метод отчищает текущий ответ.</para>
		/// </summary>
		public void Write() {
			HttpContext.Current.Response.Clear();
			HttpContext.Current.Response.Write(ToJsonString());
			// Ends the request after writing, so code after Write in the same request does not
			// run.
			HttpContext.Current.Response.End();
		}

		/// <summary>
		/// Преобразует ответ в JSON-строку.
		/// </summary>
		/// <returns>Результат.</returns>
		public string ToJsonString() {
			var sb = new StringBuilder();
			var writer = new JsonTextWriter(new StringWriter(sb));

			writer.WriteStartObject();
			writer.WritePropertyName("Success");
			writer.WriteValue(this.Success);
			// A null Msg or Data is left out rather than written as null, so new Response(true)
			// gives {"Success":true}.
			if (this.Msg != null) {
				writer.WritePropertyName("Msg");
				writer.WriteValue(this.Msg);
			}
			if (this.Data != null) {
				writer.WritePropertyName("Data");
				writer.WriteRawValue(Data);
			}
			writer.WriteEndObject();
			return sb.ToString();
		}

		#endregion

    }
}
