/*
 * Eight read-only members that match IGitFetchOptions in name and type, except
 * CredentialsProvider, which is an IGitHandlers_CredentialsHandler here; there is no depth, prune,
 * tag mode or headers.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitFetchOptionsBase {

		IGitProxyOptions ProxyOptions {
			get;
		}


		IGitHandlers_CertificateCheckHandler CertificateCheck {
			get;
		}


		IGitHandlers_CredentialsHandler CredentialsProvider {
			get;
		}


		IGitHandlers_ProgressHandler OnProgress {
			get;
		}


		IGitHandlers_TransferProgressHandler OnTransferProgress {
			get;
		}


		IGitHandlers_UpdateTipsHandler OnUpdateTips {
			get;
		}


		IGitHandlers_RepositoryOperationCompleted RepositoryOperationCompleted {
			get;
		}


		IGitHandlers_RepositoryOperationStarting RepositoryOperationStarting {
			get;
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
