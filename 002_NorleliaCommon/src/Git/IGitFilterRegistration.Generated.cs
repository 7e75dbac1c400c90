/*
 * Filter registration returned by IGitGlobalSettings.RegisterFilter, with name, validity flag, its
 * own Priority, and FilterPriorityMin and FilterPriorityMax values.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitFilterRegistration {

		IGitFilter Filter {
			get;
		}


		int FilterPriorityMax {
			get; // Int32
		}


		int FilterPriorityMin {
			get; // Int32
		}


		int Priority {
			get; // Int32
		}


		bool IsValid {
			get; // Boolean
		}


		string Name {
			get; // String
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
