/*
 * Declares a WCF service contract with three operations that each take a
 * UserManagementServiceToken as a JSON body over HTTP POST and return a string. WebInvoke maps the
 * operations to the relative URIs Register, Continue and SendNewCode.
 */
namespace Norlelia.Core.ServiceModelContract
{
    using System;
    using System.Web;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Web;
    using System.ComponentModel.Design;
    using m = Norlelia.Core.ServiceModelContract;
    

    
    /// <summary>
    /// Name and Namespace set the contract's identity on the wire, so renaming the interface leaves
    /// clients unaffected, but editing these strings breaks them.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Name="UserManagementService", Namespace="http://Norlelia.WebApp.ServiceModel")]
    public interface IUserManagementService {
        
        /// <summary>
        /// With Bare body style, the JSON body is the token object itself rather than a wrapper
        /// named after the parameter, so each operation must keep exactly one body parameter.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.Web.WebInvokeAttribute(Method="POST", UriTemplate="Register", BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
        string Register(m.UserManagementServiceToken token);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.Web.WebInvokeAttribute(Method="POST", UriTemplate="Continue", BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
        string Continue(m.UserManagementServiceToken token);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.Web.WebInvokeAttribute(Method="POST", UriTemplate="SendNewCode", BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json)]
        string SendNewCode(m.UserManagementServiceToken token);
    }
}
