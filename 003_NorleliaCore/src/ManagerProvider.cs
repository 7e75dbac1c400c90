/*
 * Creates the managers named in a configuration section and caches one instance per name.
 * Initialize must run first. It stores the section in Settings and fills ManagerNames with the
 * names whose scope matches. GetManager then reads Settings to build any manager that is not yet
 * cached. GetManager and Clear share the cache and both lock on it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;

namespace Norlelia.Core
{
	public class ManagerProvider
	{
		#region Constructors: Public

		public ManagerProvider(AppConnection appConnection) {
			_appConnection = appConnection;
		}

		#endregion

		#region Constants: Private

		/// <summary>
		/// Filled only by Initialize, which clears it first, so initializing again replaces the
		/// list instead of appending to it.
		/// </summary>
		private readonly Collection<string> _managerNames = new Collection<string>();

		#endregion

		#region Fields: Private

		private Dictionary<string, IManager> _managers;

		private AppConnection _appConnection;

		#endregion

		#region Properties: Protected

		protected Dictionary<string, IManager> Managers {
			get { return _managers ?? (_managers = new Dictionary<string, IManager>()); }
		}

		protected ManagerProviderConfigurationSection Settings {
			get;
			set;
		}

		protected string ConfigurationSectionName {
			get;
			set;
		}

		#endregion

		#region Properties: Public

		public AppConnection AppConnection {
			get {
				return _appConnection;
			}
		}

		public UserConnection UserConnection {
			get;
			set;
		}

		public Collection<string> ManagerNames {
			get { return _managerNames; }
		}

		#endregion

		#region Methods: Public

		public void Initialize(ConfigurationSection managerProviderConfigurationSection, ManagerScope scope) {
			Settings = (ManagerProviderConfigurationSection)managerProviderConfigurationSection;
			_managerNames.Clear();
			foreach (ManagerProviderConfigurationElement item in Settings.ManagerTypes) {
				if (item.Scope == scope) {
					_managerNames.Add(item.Name);
				}
			}
		}

		/// <summary>
		/// Returns the cached instance when there is one. Otherwise it builds the manager from the
		/// section entry of that name without checking scope, so a name missing from ManagerNames
		/// can still be created. A constructor taking AppConnection is preferred, and the
		/// parameterless one is used otherwise. The manager is initialized with this provider and
		/// its entry before it is cached, so if Initialize throws, nothing is cached.
		/// </summary>
		public IManager GetManager(string name) {
			lock (Managers) {
				IManager result;
				if (Managers.TryGetValue(name, out result)) {
					return result;
				}
				ManagerProviderConfigurationElement mapProviderConfigurationElement =
					Settings.ManagerTypes[name];
				Type managerType = mapProviderConfigurationElement.ManagerType;
				var ctor = managerType.GetConstructor(new[] {typeof(AppConnection)});
				if (ctor == null) {
					result = (IManager)Activator.CreateInstance(managerType);
				} else {
					result = (IManager)ctor.Invoke(new object[] {AppConnection});
				}
				result.Initialize(this, mapProviderConfigurationElement);
				Managers.Add(name, result);
				return result;
			}
		}

		/// <summary>
		/// Lets each cached manager clear itself, then empties the cache, so the next GetManager
		/// call builds fresh instances.
		/// </summary>
		public void Clear() {
			lock (Managers) {
				foreach (KeyValuePair<string, IManager> item in Managers) {
					item.Value.Clear();
				}
				Managers.Clear();
			}
		}

		#endregion
	}
}
