/*
 * Maps a ServiceNamespace to and from a DataContract with the JSON members uId, name, prefix and
 * isDefault, copying those four values field by field through implicit operators.
 */
using System.Runtime.Serialization;
using Norlelia.Services.Metadata;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	[DataContract]
	public class ServiceNamespaceDataContract
	{
		[DataMember(Name= "uId")]
		public System.Guid UId { get; set; }

		[DataMember(Name= "name")]
		public string Name { get; set; }
		
		[DataMember(Name= "prefix")]
		public string Prefix { get; set; }

		[DataMember(Name = "isDefault")]
		public bool IsDefault { get; set; }

		/// <summary>
		/// Neither direction checks for null, so converting a null object throws
		/// NullReferenceException.
		/// </summary>
		public static implicit operator ServiceNamespaceDataContract(ServiceNamespace serviceNamespace) =>
			new ServiceNamespaceDataContract {
				UId = serviceNamespace.UId,
				Name = serviceNamespace.Name,
				Prefix = serviceNamespace.Prefix,
				IsDefault = serviceNamespace.IsDefault
			};

		public static implicit operator ServiceNamespace(ServiceNamespaceDataContract serviceNamespace) =>
			new ServiceNamespace {
				UId = serviceNamespace.UId,
				Name = serviceNamespace.Name,
				Prefix = serviceNamespace.Prefix,
				IsDefault = serviceNamespace.IsDefault
			};
	}
}
