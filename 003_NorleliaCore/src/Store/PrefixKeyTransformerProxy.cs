/*
 * Key-rewriting cache proxy that prepends a prefix set either by the constructor or by the
 * "prefix" parameter of Initialize.
 */
namespace Norlelia.Core.Store
{
	using System.Collections.Generic;

	public class PrefixKeyTransformerProxy : KeyTransformerProxy
	{
		private string _prefix;

		public PrefixKeyTransformerProxy() { }

		public PrefixKeyTransformerProxy(string prefix, ICacheStore store) {
			_prefix = prefix;
			CacheStore = store;
		}

		/// <summary>
		/// With no prefix set, the field is null and the concatenation leaves the key as it is.
		/// </summary>
		protected override string TransformKey(string key) {
			return _prefix + key;
		}

		public override void Initialize(IDictionary<string, string> parameters) {
			base.Initialize(parameters);
			string prefix;
			parameters.TryGetValue("prefix", out prefix);
			// A blank or missing prefix keeps the current one. The parameters dictionary must be
			// non-null.
			if (!string.IsNullOrWhiteSpace(prefix)) {
				_prefix = prefix;
			}
		}
	}

}
