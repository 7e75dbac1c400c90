/*
 * Binds the process schema contract to ProcessSchema and adds members for embedded processes: raw
 * content, the owner schema's parent identifier and name, user-written code, and whether the
 * schema defines its own methods.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System;
    using System.Runtime.Serialization;
    using Norlelia.Core.Process;

    /// <summary>
    /// <see cref="ContractEmbeddedProcessSchema"/> contract.
    /// </summary>
    [DataContract]
    public class ContractEmbeddedProcessSchema : ContractBaseProcessSchema<ProcessSchema>
    {
        #region Constructors: Public
        
        /// <summary>
        /// Leaves every member at its default.
        /// </summary>
        public ContractEmbeddedProcessSchema() { }

        /// <summary>
        /// Fills only what the base constructors copy; the five members below stay at their
        /// defaults for the caller to set.
        /// </summary>
        public ContractEmbeddedProcessSchema(ProcessSchema schema) : base(schema) { }

        #endregion

        #region Properties: Public

        /// <summary>
        /// Schema content carried as a string.
        /// </summary>
        [DataMember(Name = "content")]
        public string Content { get; set; }

        [DataMember(Name = "parentOwnerSchemaUId")]
        public Guid ParentOwnerSchemaUId { get; set; }

        [DataMember(Name = "ownerSchemaName")]
        public string OwnerSchemaName { get; set; }

        /// <summary>
        /// Serialized under the wire name userDefinedCode.
        /// </summary>
        [DataMember(Name = "userDefinedCode")]
        public string UserDefinedCode { get; set; }

        /// <summary>
        /// False unless the caller sets it.
        /// </summary>
        [DataMember(Name = "hasOwnSchemaMethods")]
        public bool HasOwnSchemaMethods { get; set; }

        #endregion
    }
}
