namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;
    using Norlelia.Nui.ServiceModel.Extensions;
    using Norlelia.Services;
    using Norlelia.Services.Metadata;

    /// <summary>
    /// Represents a service object's metadata.
    /// </summary>
    [DataContract]
    public class ServiceDataContract : BaseSchema
    {
        /// <summary>
        /// Parameterless constructor for deserialization; collections stay null until they are set.
        /// </summary>
        public ServiceDataContract()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>ServiceDataContract</c> class with specified schema.
        /// </summary>
        /// <param name="schema">A data service object's metadata.</param>
        public ServiceDataContract(ServiceSchema schema) : base(schema)
        {
            // Copies the service schema into a wire form; description and caption become
            // dictionaries.
            BaseUri = schema.BaseUri;
            Type = schema.Type;
            Name = schema.Name;
            PackageUId = schema.PackageUId;
            Description = schema.Description.ToDictionary();
            Caption = schema.Caption.ToDictionary();
            RetryCount = schema.RetryCount;
            // The explicit conversion returns null for auth types other than Basic, Digest and
            // OAuth 2.0, so AuthInfo can be null.
            AuthInfo = (AuthInfoDataContract)schema.AuthInfo;
            // Namespaces and methods are keyed by their UId string, so two items with the same UId
            // make ToDictionary throw.
            Namespaces = new ObjectCollection<ServiceNamespaceDataContract> {
                Items = schema.ServiceNamespaces.ToDictionary(k => k.UId.ToString(), v => (ServiceNamespaceDataContract) v)
            };
            Methods = new ObjectCollection<ServiceMethodDataContract> {
                Items = schema.ServiceMethods.ToDictionary(k => k.UId.ToString(), v => (ServiceMethodDataContract)v)
            };
        }

        #region Properties: Public

        /// <summary>
        /// The base URL of the data service.
        /// </summary>
        [DataMember(Name = "baseUri")]
        public string BaseUri { get; set; }
        
        /// <summary>
        /// Type of the data service.
        /// </summary>
        [DataMember(Name = "type")]
        public ServiceType Type { get; set; }
        
        /// <summary>
        /// Number of retries to execute the data service action in case of Web exception.
        /// </summary>
        [DataMember(Name = "retryCount")]
        public int RetryCount { get; set; }
        
        /// <summary>
        /// A data service namespaces collection.
        /// </summary>
        [DataMember(Name = "namespaces")]
        public ObjectCollection<ServiceNamespaceDataContract> Namespaces { get; set; }

        /// <summary>
        /// A data service methods collection.
        /// </summary>
        [DataMember(Name = "methods")]
        public ObjectCollection<ServiceMethodDataContract> Methods { get; set; }

        /// <summary>
        /// Service authtorization info.
        /// </summary>
        [DataMember(Name = "authInfo")]
        public AuthInfoDataContract AuthInfo { get; set; }

        #endregion
    }
}
