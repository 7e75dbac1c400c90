/*
 * Settings for filters, config search paths, extensions, user agent and several enable switches,
 * mostly as Get and Set method pairs, plus properties for the native library path, owner
 * validation and log configuration, and a read-only version.
 */
using System;
using System.Collections.Generic;

namespace Norlelia.Common.Git {
	public interface IGitGlobalSettings {

		void DeregisterFilter(IGitFilterRegistration registration);

		IEnumerable<string> GetConfigSearchPaths(GitConfigurationLevel level);
		string[] GetExtensions();
		bool GetOwnerValidation();
		IEnumerable<IGitFilterRegistration> GetRegisteredFilters();
		string GetUserAgent();

		/// <summary>
		/// Returns the registration that DeregisterFilter later takes; the second overload adds an
		/// int priority.
		/// </summary>
		IGitFilterRegistration RegisterFilter(IGitFilter filter);

		IGitFilterRegistration RegisterFilter(IGitFilter filter, int priority);
		void SetConfigSearchPaths(GitConfigurationLevel level, params string[] paths);
		void SetEnableCaching(bool enabled);
		void SetEnableOfsDelta(bool enabled);
		void SetEnableStrictObjectCreation(bool enabled);
		void SetExtensions(params string[] extensions);
		void SetOwnerValidation(bool enabled);
		void SetStrictHashVerification(bool enabled);
		void SetUserAgent(string userAgent);
		string NativeLibraryPath {
			get; 
			set;
		}
		bool OwnerValidation {
			get; 
			set;
		}

		IGitLogConfiguration LogConfiguration {
			get; 
			set;
		}

		IGitVersion Version {
			get;
		}

	}
}
