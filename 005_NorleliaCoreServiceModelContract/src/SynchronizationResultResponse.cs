/*
 * Turns a package synchronization result into a data-contract response with two serialized arrays:
 * changed packages, each with its changed items, and errors. The internal constructors check their
 * arguments, keep the path utilities and then call SetSynchronizationResult. That method maps each
 * change to a Package, whose items become PackageItem entries, and each error to an Error. The
 * nested WorkspaceItem base stores an entry's name, state, type and id, plus the enum names and
 * localized captions, so every package, item and error entry carries both raw values and readable
 * text. Error also attaches error info built from the exception with the shared path utilities.
 */
using System.Linq;
namespace Norlelia.Core.ServiceModelContract
{
	#region Using Directives

    using System;
    using System.Runtime.Serialization;

	using Norlelia.Core.Packages;
	using Norlelia.Common;

    #endregion

	[DataContract]
	public class SynchronizationResultResponse : BaseResponse {

		#region Fields: Private

		private readonly ISecurePathUtilities _securePathUtilities;

		#endregion

		#region Constructors: Internal

		/// <summary>
		/// Wraps the raw change collection in a SynchronizationResult and passes it to the other
		/// constructor, so argument checks live in one place.
		/// </summary>
		internal SynchronizationResultResponse(PackageStorageChangeCollection synchronizationResult, ISecurePathUtilities securePathUtilities) : this(new SynchronizationResult(synchronizationResult), securePathUtilities) {}

		internal SynchronizationResultResponse(SynchronizationResult synchronizationResult, ISecurePathUtilities securePathUtilities) {
			ValidateUtilities.CheckArgumentNull(synchronizationResult, "synchronizationResult");
			ValidateUtilities.CheckArgumentNull(securePathUtilities, "securePathUtilities");
			// Must be stored before SetSynchronizationResult runs, because each Error built there
			// reads this field.
			_securePathUtilities = securePathUtilities;
			SetSynchronizationResult(synchronizationResult);
		}

		#endregion

		#region Constructors: Public

		public SynchronizationResultResponse() : this(new SynchronizationResult(), new SecurePathUtilities()) {}

		#endregion

		#region Properties: Public

		/// <summary>
		/// DataMember lets DataContractSerializer include this member even though it is internal;
		/// the private setter leaves SetSynchronizationResult as the only writer.
		/// </summary>
		[DataMember(Name = "changes")]
		internal Package[] Changes { get; private set; }

		[DataMember(Name = "errors")]
		internal Error[] Errors { get; private set; }

		#endregion

		#region Methods: Internal

		internal void SetSynchronizationResult(SynchronizationResult synchronizationResult) {
			// Each call replaces both arrays rather than appending to them. The change's Type is
			// passed as the Package state and its ItemType as the Package type.
			Changes = synchronizationResult.Changes.Select(a => new Package(a.ItemName, a.Type, a.ItemType, a.UId, a.Items)).ToArray();
			Errors = synchronizationResult.Errors.Select(a => new Error(a.Descriptor, a.Exception, _securePathUtilities)).ToArray();
		}

		#endregion

		#region Nested Classes

		[DataContract]
		internal class WorkspaceItem {

			#region Constructors: Public

			public WorkspaceItem(string name, PackageStorageObjectState state, PackageStorageObjectType type, Guid uid) {
				Name = name;
				State = state;
				// Enum.GetName returns null for a value with no named member, so StateName and
				// TypeName can be null while the numeric value still serializes.
				StateName = Enum.GetName(state.GetType(), state);
				StateCaption = state.ToLocalizedString();
				Type = type;
				TypeName = Enum.GetName(type.GetType(), type);
				TypeCaption = type.ToLocalizedString();
				UId = uid;
			}

			#endregion

			#region Properties: Public

			[DataMember(Name = "name")]
			public string Name { get; set; }

			[DataMember(Name = "state")]
			public PackageStorageObjectState State { get; set;}

			[DataMember(Name = "stateName")]
			public string StateName { get; set; }

			[DataMember(Name = "stateCaption")]
			public string StateCaption { get; set; }

			[DataMember(Name = "type")]
			public PackageStorageObjectType Type { get; set; }

			[DataMember(Name = "typeName")]
			public string TypeName { get; set; }

			[DataMember(Name = "typeCaption")]
			public string TypeCaption { get; set; }

			[DataMember(Name = "uId")]
			public Guid UId { get; set; }

			#endregion
		}

		[DataContract]
		internal class Error {

			#region Constructors: Public

			public Error(Descriptor descriptor, Exception exception, ISecurePathUtilities securePathUtilities) {
				// Both arguments are checked first, so a missing descriptor or exception throws
				// before any property is set.
				ValidateUtilities.CheckArgumentNull(descriptor, "descriptor");
				ValidateUtilities.CheckArgumentNull(exception, "exception");
				WorkspaceItem = new WorkspaceItem(descriptor.Name, descriptor.State, descriptor.Type, descriptor.UId);
				ErrorInfo = ResponseUtils.CreateErrorInfo(exception, securePathUtilities, true);
			}

			#endregion

			#region Properties: Public

			[DataMember(Name = "workspaceItem")]
			public WorkspaceItem WorkspaceItem { get; set; }

			[DataMember(Name = "errorInfo")]
			public ErrorInfo ErrorInfo { get; set; }

			#endregion
		}

		[DataContract]
		internal class Package : WorkspaceItem {


			#region Constructors: Public
			public Package(string name, PackageStorageObjectState state, PackageStorageObjectType type, Guid uid, PackageStorageChangeCollection items) : base(name, state, type, uid) {
				// Each nested change becomes a PackageItem, which also carries its culture name.
				Items = items.Select(a => new PackageItem(a.ItemName, a.Type, a.ItemType, a.UId, a.CultureName)).ToArray();
			}
			#endregion

			#region Properties: Public

			[DataMember(Name = "items")]
			public PackageItem[] Items { get; set; }

			#endregion

		}

		[DataContract]
		internal class PackageItem : WorkspaceItem {

			#region Constructors: Public

			public PackageItem(string name, PackageStorageObjectState state, PackageStorageObjectType type, Guid uid, string cultureName) :
				base(name, state, type, uid) {
				CultureName = cultureName;
			}

			#endregion

			#region Properties: Public

			[DataMember(Name = "cultureName")]
			public string CultureName { get; set; }

			#endregion
		}

		#endregion

	}
}
