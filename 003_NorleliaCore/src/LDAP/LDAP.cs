/*
 * Defines two serializable value types for directory records. A group holds an id, a name and a
 * distinguished name, and a user adds contact fields, a job title and an active flag.
 */
using System;

namespace Norlelia.Core.LDAP
{

	#region Class: LdapGroup

	[Serializable]
	public struct LdapGroup
	{
		public string Id;
		public string Name;
		public string Dn;

		public LdapGroup(string id, string name, string dn)
		{
			Id = id;
			Name = name;
			Dn = dn;
		}
	}

	#endregion

	#region Class: LdapUser

	[Serializable]
	public struct LdapUser
	{
		public string Id;
		public string Name;
		public string FullName;
		public string Company;
		public string Email;
		public string Phone;
		public string JobTitle;
		public bool IsActive;
		public string Dn;
		
		/// <summary>
		/// Fills every optional text field with an empty string and marks the user active, matching
		/// the defaults of the longer constructor.
		/// </summary>
		public LdapUser(string id, string name)
		{
			Id = id;
			Name = name;
			FullName = string.Empty;
			Company = string.Empty;
			Email = string.Empty;
			Phone = string.Empty;
			JobTitle = string.Empty;
			IsActive = true;
			Dn = string.Empty;
		}

		/// <summary>
		/// A call with only id and name binds to the two-argument constructor above, because C#
		/// prefers the overload that needs no defaulted parameters. This one is chosen once a third
		/// argument is passed.
		/// </summary>
		public LdapUser(string id, string name, string fullName = "",
			string company = "", string email = "",string phone = "",
			string jobTitle = "",bool isActive = true, string dn = "")
		{
			Id = id;
			Name = name;
			FullName = fullName;
			Company = company;
			Email = email;
			Phone = phone;
			JobTitle = jobTitle;
			IsActive = isActive;
			Dn = dn;
		}
	}

	#endregion

}
