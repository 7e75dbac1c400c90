/*
 * SQL script design item with integer install and database engine codes, a compatibility
 * confirmation flag and two lists that link it to other script items of the same type.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary>
	/// Представляет данные sql-скрипт дизайнера.
	/// </summary>
	[DataContract]
	public class SqlScriptDesignSchemaDto : BaseDesignItemDto
	{
		#region Fields: Private

		/// <summary>
		/// Serialized through this field. The DependOnSqlScripts getter creates an empty list on
		/// first read, but DependencySqlScripts has no such fallback and can be null.
		/// </summary>
		[DataMember(Name = "dependOnSqlScripts")]
		private List<SqlScriptDesignSchemaDto> _dependOnSqlScripts;

		#endregion

		#region Properties: Public

		[DataMember(Name = "installType")]
		public int InstallType { get; set; }

		[DataMember(Name = "dbEngineType")]
		public int DBEngineType { get; set; }

		[IgnoreDataMember]
		public List<SqlScriptDesignSchemaDto> DependOnSqlScripts {
			get {
				return _dependOnSqlScripts ?? (_dependOnSqlScripts = new List<SqlScriptDesignSchemaDto>());
			}
			set {
				_dependOnSqlScripts = value;
			}
		}

		[DataMember(Name = "dependencySqlScripts")]
		public List<SqlScriptDesignSchemaDto> DependencySqlScripts { get; set; }

		[DataMember(Name = "backwardCompatibilityConfirmed")]
		public bool BackwardCompatibilityConfirmed { get; set; }

		#endregion
	}
}
