/*
 * Process schema element that calls a SOAP web method when it runs. It keeps the WSDL address,
 * service, method and parameter settings as strings. WriteMetaData stores them under short keys,
 * and ApplyMetaDataValue reads them back under the same keys. At run time the element reads its
 * arguments from the process Result and writes the call's return value back into it. Clone and the
 * copy constructor carry all five settings over to the new instance.
 */
namespace Norlelia.Core.Process
{
	#region Using directives

	using System;
	using System.Net;
	using Norlelia.Common;

	#endregion

	/// <summary>
	/// Представляет задание вызова метода веб-сервиса.
	/// </summary>
	[Obsolete("Class is not in use or may be removed in upcoming builds")]
	[MetaType("{A83693EA-2C2E-42E4-B2A9-FD1860FF9D46}")]
	[DesignModeClass(ResourceManager = "Norlelia.Core", DefNamePrefix = "ServiceTask")]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeGroup(Name = "WebService", Position = 2)]
	[DesignModeProperty(Name = "IsForCompensation", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "WSDLUrl", Group = "WebService", Position = 1, IsRequired = true)]
	[DesignModeProperty(Name = "WSDLContent", Group = "WebService", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "WebService", Group = "WebService", Position = 2, IsRequired = true)]
	[DesignModeProperty(Name = "WebMethod", Group = "WebService", Position = 3, IsRequired = true)]
	[DesignModeProperty(Name = "WebMethodParameters", Group = "WebService", Position = 4)]
	public class ProcessSchemaServiceTask : ProcessSchemaTask
	{
		/// <summary>
		/// These keys are shared by WriteMetaData and ApplyMetaDataValue, so changing one stops
		/// stored metadata from being read back into that property.
		/// </summary>
		private const string WSDLUrlPropertyName = "EQ1";
		private const string WSDLContentPropertyName = "EQ2";
		private const string WebServicePropertyName = "EQ3";
		private const string WebMethodPropertyName = "EQ4";
		private const string WebMethodParametersPropertyName = "EQ5";
		private const string ServiceTaskImageName = "servicetask-img-main.png";

		#region Constructors: Public

		public ProcessSchemaServiceTask() {
		}

		/// <summary>
		/// The base constructor copies the inherited state, and this copies the five web service
		/// settings.
		/// </summary>
		public ProcessSchemaServiceTask(ProcessSchemaServiceTask source)
			: base(source) {
			WSDLUrl = source.WSDLUrl;
			WSDLContent = source.WSDLContent;
			WebService = source.WebService;
			WebMethod = source.WebMethod;
			WebMethodParameters = source.WebMethodParameters;
		}

		public ProcessSchemaServiceTask(ProcessSchema processSchema)
			: base(processSchema) {
		}

		#endregion

		#region Properties: Public

		[MetaTypeProperty("{6895B33C-1F3B-4D65-83C1-20AAF3475249}")]
		public string WSDLUrl { get; set; }

		[MetaTypeProperty("{8D9B7146-012E-4C3A-854E-15A3EAB0B3C7}")]
		public string WSDLContent { get; set; }

		[MetaTypeProperty("{E4441321-626F-4AB9-A61B-1086DD011AA9}")]
		public string WebService { get; set; }

		[MetaTypeProperty("{36D0554D-BFFE-4FC9-9B60-AB1F76987AA5}")]
		public string WebMethod { get; set; }

		[MetaTypeProperty("{75554C1F-53EE-4C03-9E82-B50A219A94F3}")]
		public string WebMethodParameters { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// См. <see cref="ProcessSchemaElement.InternalExecute(ProcessExecutingContext)"/>.
		/// </summary>
		protected override bool InternalExecute(ProcessExecutingContext context) {
			object result;
			// new Uri throws when WSDLUrl is null or not a valid absolute address, so the task
			// fails before any call. The call is made with null credentials.
			var soapManager = new SoapInvoker(new Uri(WSDLUrl), (ICredentials)null);
			// The text of WebMethodParameters is never sent; it only decides whether arguments are
			// passed.
			if (String.IsNullOrWhiteSpace(WebMethodParameters)) {
				result = soapManager.InvokeMethod<object>(WebService, WebMethod);
			} else {
				// The arguments come from the process Result. If that is not an object[], the "as"
				// cast yields null, and null is passed as the argument array.
				result = soapManager.InvokeMethod<object>(WebService, WebMethod, context.Process.Result as object[]);
			}
			// The previous Result is overwritten, so whatever next reads Result gets this call's
			// return value.
			context.Process.Result = result;
			// The method returns true whenever the call returns; an exception from the SOAP call
			// propagates out of it.
			return true;
		}

		internal override void InitializeProperties() {
			// The base initialization runs first, so the service task image is the one left set.
			base.InitializeProperties();
			ImageName = ServiceTaskImageName;
		}

		#endregion

		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class handles the inherited keys; names that match no case here are
			// ignored.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case WSDLUrlPropertyName:
					WSDLUrl = reader.GetStringValue();
					break;
				case WSDLContentPropertyName:
					WSDLContent = reader.GetStringValue();
					break;
				case WebServicePropertyName:
					WebService = reader.GetStringValue();
					break;
				case WebMethodPropertyName:
					WebMethod = reader.GetStringValue();
					break;
				case WebMethodParametersPropertyName:
					WebMethodParameters = reader.GetStringValue();
					break;
			}
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Each value is written with string.Empty as its default argument.
			writer.WriteValue(WSDLUrlPropertyName, WSDLUrl, string.Empty);
			writer.WriteValue(WSDLContentPropertyName, WSDLContent, string.Empty);
			writer.WriteValue(WebServicePropertyName, WebService, string.Empty);
			writer.WriteValue(WebMethodPropertyName, WebMethod, string.Empty);
			writer.WriteValue(WebMethodParametersPropertyName, WebMethodParameters, string.Empty);
		}

		public override void WriteUIData(DataWriter writer) {
			base.WriteUIData(writer);
			// The UI data marks this element as a Service task, with Task passed as the default.
			writer.WriteValue("TaskType", ProcessSchemaEditTaskType.Service.ToString(),
				ProcessSchemaEditTaskType.Task.ToString());
		}

		#region ICloneable

		/// <summary>
		/// Выполняет глубокое копирование экземпляра класса.
		/// </summary>
		/// <returns>Новый экзепмляр класса <see cref="ProcessSchemaServiceTask"/></returns>
		public override object Clone() {
			// The copy constructor does the work, so a new setting must be copied there to survive
			// cloning.
			return new ProcessSchemaServiceTask(this);
		}

		#endregion

	}
}
