/*
 * Converts service authentication metadata to and from a serializable contract that holds an auth
 * type plus named parameter values. The explicit operator from ServiceAuthInfo dispatches on
 * AuthType: Basic and Digest both go through FromBasicAuthInfo and store "username" and "password"
 * entries, while OAuth20 stores a single "applicationId" entry as a constant. The implicit
 * operator back reads those same keys through GetAuthInfoValueByKey, which substitutes an empty
 * value for a missing key. A null contract or any other auth type yields null in both directions.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Norlelia.Services;
    using Norlelia.Services.Metadata;

    [DataContract]
    public class AuthInfoDataContract
    {
        [DataMember(Name = "authType")]
        public AuthType AuthType { get; set; }

        [DataMember(Name = "values")]
        public ObjectCollection<ParameterValueDataContract> Values { get; set; }

        private static AuthInfoDataContract FromBasicAuthInfo(ServiceAuthInfo metadata)
        {
            // Used for both Basic and Digest types; if the cast fails, basicInfo is null and the
            // null-conditional reads below do not throw at the property access.
            var basicInfo = metadata as BasicAuthInfo;
            return new AuthInfoDataContract {
                AuthType = metadata.AuthType,
                Values = new ObjectCollection<ParameterValueDataContract> {
                    Items = new Dictionary<string, ParameterValueDataContract> {
                        { "username", (ParameterValueDataContract)basicInfo?.Username },
                        { "password", (ParameterValueDataContract)basicInfo?.Password }
                    }
                }
            };
        }

        private static AuthInfoDataContract FromOAuth20AuthInfo(ServiceAuthInfo metadata)
        {
            var oauth20 = metadata as OAuth20AuthInfo;
            return new AuthInfoDataContract {
                AuthType = metadata.AuthType,
                Values = new ObjectCollection<ParameterValueDataContract> {
                    Items = new Dictionary<string, ParameterValueDataContract> {
                        { "applicationId", (ParameterValueDataContract)new ServiceParameterValue { Value = oauth20?.ApplicationId.ToString(), Source = ServiceParameterValueSource.Constant } }
                    }
                }
            };
        }

        private static ServiceParameterValue GetAuthInfoValueByKey(AuthInfoDataContract dataContract, string key)
        {
            // FirstOrDefault on a dictionary returns a default pair for a missing key, whose Value
            // is null, so the fallback builds a value with Source None.
            var value = dataContract.Values?.Items?.FirstOrDefault(item => item.Key == key).Value
                ?? (ParameterValueDataContract)new ServiceParameterValue { Source = ServiceParameterValueSource.None };
            // Callers never see a null Value; when the key was found, this writes the empty string
            // into the object stored in Values itself.
            if (value.Value == null) {
                value.Value = String.Empty;
            }
            return (ServiceParameterValue)value;
        }

        public static implicit operator ServiceAuthInfo(AuthInfoDataContract dataContract)
        {
            // A null contract makes the switch value null, which reaches default and returns null.
            switch (dataContract?.AuthType) {
                case AuthType.Basic:
                    return new BasicAuthInfo {
                        Password = GetAuthInfoValueByKey(dataContract, "password"),
                        Username = GetAuthInfoValueByKey(dataContract, "username"),
                    };
                case AuthType.Digest:
                    return new DigestAuthInfo {
                        Password = GetAuthInfoValueByKey(dataContract, "password"),
                        Username = GetAuthInfoValueByKey(dataContract, "username"),
                    };
                case AuthType.OAuth20:
                    var result = new OAuth20AuthInfo();
                    // A missing key yields an empty string, and so does any non-GUID text;
                    // TryParse then fails and ApplicationId keeps its default.
                    if (Guid.TryParse(GetAuthInfoValueByKey(dataContract, "applicationId")?.Value, out Guid guid)) {
                        result.ApplicationId = guid;
                    }
                    return result;
                default:
                    return null;
            }
        }

        public static explicit operator AuthInfoDataContract(ServiceAuthInfo metadata)
        {
            switch (metadata?.AuthType) {
                case AuthType.Basic:
                // Digest falls through to the Basic branch, so both are stored under the same
                // username and password keys.
                case AuthType.Digest:
                    return FromBasicAuthInfo(metadata);
                case AuthType.OAuth20:
                    return FromOAuth20AuthInfo(metadata);
                default:
                    return null;
            }
        }
    }
}
