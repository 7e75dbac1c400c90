/*
 * Reads and writes configuration values, each optionally tied to a GitConfigurationLevel. Get
 * returns typed IGitConfigurationEntry<T> records and GetValueOrDefault returns bare values with a
 * fallback; a key can be passed whole, as a string array, or as three parts. Find returns string
 * entries matched by a regexp.
 */
using System;
using System.Collections.Generic;

namespace Norlelia.Common.Git {
	public interface IGitConfiguration {

		void Add(string key, string value);

		void Add(string key, string value, GitConfigurationLevel level);

		IGitSignature BuildSignature(DateTimeOffset now);
		/// <summary>
		/// Dispose is declared without IDisposable, so a using statement accepts an instance only
		/// if its class also implements IDisposable.
		/// </summary>
		void Dispose();
		bool Equals(object obj);

		IEnumerable<IGitConfigurationEntry<string>> Find(string regexp);

		IEnumerable<IGitConfigurationEntry<string>> Find(string regexp, GitConfigurationLevel level);

		IGitConfigurationEntry<T> Get<T>(string[] keyParts);

		IGitConfigurationEntry<T> Get<T>(string key);
		IGitConfigurationEntry<T> Get<T>(string key, GitConfigurationLevel level);
		IGitConfigurationEntry<T> Get<T>(string firstKeyPart, string secondKeyPart, string thirdKeyPart);
		int GetHashCode();
		Type GetType();

		/// <summary>
		/// Twelve overloads combine three key forms (single key, key array, three parts) with three
		/// default forms (none, a value, a Func&lt;T&gt; selector); only the single key also has
		/// level-bound versions.
		/// </summary>
		T GetValueOrDefault<T>(string key);

		T GetValueOrDefault<T>(string[] keyParts);

		T GetValueOrDefault<T>(string key, T defaultValue);

		T GetValueOrDefault<T>(string key, GitConfigurationLevel level);

		T GetValueOrDefault<T>(string[] keyParts, T defaultValue);

		T GetValueOrDefault<T>(string key, Func<T> defaultValueSelector);

		T GetValueOrDefault<T>(string[] keyParts, Func<T> defaultValueSelector);

		T GetValueOrDefault<T>(string key, GitConfigurationLevel level, T defaultValue);

		/// <summary>
		/// With T as string, GetValueOrDefault&lt;string&gt;("user","name","fallback") binds here,
		/// so "fallback" becomes the third key part, not a default; a default needs the
		/// four-argument form.
		/// </summary>
		T GetValueOrDefault<T>(string firstKeyPart, string secondKeyPart, string thirdKeyPart);

		T GetValueOrDefault<T>(string firstKeyPart, string secondKeyPart, string thirdKeyPart, T defaultValue);

		T GetValueOrDefault<T>(string firstKeyPart, string secondKeyPart, string thirdKeyPart, Func<T> defaultValueSelector);

		T GetValueOrDefault<T>(string key, GitConfigurationLevel level, Func<T> defaultValueSelector);
		bool HasConfig(GitConfigurationLevel level);

		void Set<T>(string key, T value);

		void Set<T>(string key, T value, GitConfigurationLevel level);
		string ToString();
		bool Unset(string key);
		bool Unset(string key, GitConfigurationLevel level);
		bool UnsetAll(string key);
		bool UnsetAll(string key, GitConfigurationLevel level);
		void WithinTransaction(Action action);
	}
}
