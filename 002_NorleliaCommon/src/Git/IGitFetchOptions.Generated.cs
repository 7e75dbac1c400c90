/*
 * Fetch settings: callbacks for certificates, progress, transfer, tip updates and operation start
 * and end, plus proxy, depth, prune, tag mode and custom headers.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitFetchOptions {

		IGitHandlers_CertificateCheckHandler CertificateCheck {
			get;
		}


		string[] CustomHeaders {
			get;
		}


		/// <summary>
		/// A plain Func with the same parameter and return types as
		/// IGitHandlers_CredentialsHandler.Invoke, which IGitFetchOptionsBase uses here instead;
		/// neither interface extends the other.
		/// </summary>
		Func<string, string, GitSupportedCredentialTypes, IGitCredentials> CredentialsProvider {
			get;
		}


		int Depth {
			get; // Int32
		}


		IGitHandlers_ProgressHandler OnProgress {
			get;
		}


		IGitProxyOptions ProxyOptions {
			get;
		}


		bool Prune {
			get; // Boolean
		}


		IGitHandlers_RepositoryOperationCompleted RepositoryOperationCompleted {
			get;
		}


		IGitHandlers_RepositoryOperationStarting RepositoryOperationStarting {
			get;
		}


		GitTagFetchMode TagFetchMode {
			get;
		}


		IGitHandlers_TransferProgressHandler OnTransferProgress {
			get;
		}


		IGitHandlers_UpdateTipsHandler OnUpdateTips {
			get;
		}

	}
}
