namespace Norlelia.Services.Metadata
{
	using System;
	using Norlelia.Common;

	#region Class: ServiceParameter

	/// <summary>
	/// Parameter of a service method: where it sits in the message, its type and default value; a parameter of
	/// object type holds its item properties.
	/// </summary>
	public class ServiceParameter
	{

		#region Fields: Private

		private ServiceParameterCollection _itemProperties;

		#endregion

		#region Properties: Public

		public Guid UId { get; set; }

		public string Name { get; set; }

		public LocalizableString Caption { get; set; }

		public ServiceParameterType Type { get; set; }

		/// <summary>
		/// Name of the data value type of the parameter's value.
		/// </summary>
		public string DataValueTypeName { get; set; }

		public ServiceParameterValue DefValue { get; set; }

		public bool IsArray { get; set; }

		/// <summary>
		/// Name of the element that holds each item of an array parameter.
		/// </summary>
		public string SequenceElementName { get; set; }

		public bool IsRequired { get; set; }

		/// <summary>
		/// Path of the parameter's value in the message.
		/// </summary>
		public string Path { get; set; }

		public ServiceParameterCollection ItemProperties {
			get {
				return _itemProperties ?? (_itemProperties = new ServiceParameterCollection());
			}
		}

		#endregion

	}

	#endregion
}
