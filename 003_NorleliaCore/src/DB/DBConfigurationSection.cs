namespace Norlelia.Core.DB
{

	#region Using Directives

	using System;
	using System.Configuration;
	using System.ComponentModel;

	#endregion

	/// <summary><para>
	///   Represents a configuration group within a configuration file.</para>
	/// </summary>	
	public class DBConfigurationSectionGroup : System.Configuration.ConfigurationSectionGroup
	{

		#region Public Properties

        /// <summary>
        /// Gets the general DB configuration section.
        /// </summary>
        /// <value>The general DB configuration section.</value>
		[ConfigurationProperty( "general", IsRequired = true )]
		public DBConfigurationSection GeneralSection
        {
			// The cast assumes the section registered as "general" is a DBConfigurationSection; a
			// different type there throws InvalidCastException, and a missing section returns
			// null.
			get { return (DBConfigurationSection) Sections[ "general" ]; }
		}

		#endregion
	}

	/// <summary><para>
	///   Defines the XML configuration section for the DB configuration.</para>
	/// </summary>
	public class DBConfigurationSection : System.Configuration.ConfigurationSection
	{

		#region Public Properties


        /// <summary>
        /// Gets or sets the type of the security engine.
        /// </summary>
        /// <value>The type of the security engine.</value>
        [ConfigurationProperty( "securityEngineType", IsRequired = true )]
		[TypeConverter( typeof( TypeNameConverter ) )]
		public Type SecurityEngineType
		{
			// TypeNameConverter turns the configured name into a Type when the section is read, so
			// a name that cannot be resolved fails at configuration load, not at first use.
			get { return (Type) this["securityEngineType"]; }
			set { this["securityEngineType"] = value; }
		}


        /// <summary>
        /// Gets or sets the type of the executor.
        /// </summary>
        /// <value>The type of the executor.</value>
        [ConfigurationProperty( "executorType", IsRequired = true )]
		[TypeConverter( typeof( TypeNameConverter ) )]
		public Type ExecutorType
		{
			get { return (Type) this["executorType"]; }
			set { this["executorType"] = value; }
		}

        /// <summary>
        /// Gets or sets the type of the engine.
        /// </summary>
        /// <value>The type of the engine.</value>
        [ConfigurationProperty( "engineType", IsRequired = true )]
		[TypeConverter( typeof( TypeNameConverter ) )]
		public Type EngineType
		{
			get { return (Type) this["engineType"]; }
			set { this["engineType"] = value; }
		}

        /// <summary>
        /// Gets or sets the type of the meta engine.
        /// </summary>
        /// <value>The type of the meta engine.</value>
        [ConfigurationProperty( "metaEngineType", IsRequired = true )]
		[TypeConverter( typeof( TypeNameConverter ) )]
		public Type MetaEngineType
		{
			get { return (Type) this["metaEngineType"]; }
			set { this["metaEngineType"] = value; }
		}

        /// <summary>
        /// Gets or sets the type of the meta script.
        /// </summary>
        /// <value>The type of the meta script.</value>
        [ConfigurationProperty( "metaScriptType", IsRequired = true )]
		[TypeConverter( typeof( TypeNameConverter ) )]
		public Type MetaScriptType
		{
			get { return (Type) this["metaScriptType"]; }
			set { this["metaScriptType"] = value; }
		}

        /// <summary>
        /// Gets or sets the type of the type converter.
        /// </summary>
        /// <value>The type of the type converter.</value>
        [ConfigurationProperty( "typeConverterType", IsRequired = true )]
		[TypeConverter( typeof( TypeNameConverter ) )]
		public Type TypeConverterType
		{
			get { return (Type) this["typeConverterType"]; }
			set { this["typeConverterType"] = value; }
		}

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        [ConfigurationProperty( "userName" )]
		public string UserName
		{
			get { return (string) this["userName"]; }
			set { this["userName"] = value; }
		}

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        [ConfigurationProperty( "password" )]
		public string Password
		{
			get { return (string) this["password"]; }
			set { this["password"] = value; }
		}

        /// <summary>
        /// Gets or sets the size of the binary package.
        /// </summary>
        /// <value>The size of the binary package.</value>
        [ConfigurationProperty( "binaryPackageSize" )]
		public int BinaryPackageSize
		{
			// No DefaultValue is declared, so an absent attribute yields 0.
			get { return ( int ) this[ "binaryPackageSize" ]; }
			set { this[ "binaryPackageSize" ] = value; }
		}

        /// <summary>
        /// Gets or sets the name of the connection string.
        /// </summary>
        /// <value>The name of the connection string.</value>
        [ConfigurationProperty( "connectionStringName" )]
		public string ConnectionStringName
		{
			// ToString on the stored value throws NullReferenceException if the configuration
			// system stores null for an absent attribute; the string properties above cast
			// instead, which returns null.
			get { return this["connectionStringName"].ToString(); }
			set { this[ "connectionStringName" ] = value; }
		}

        /// <summary>
        /// Gets or sets the name of the current schema.
        /// </summary>
        /// <value>The name of the current schema.</value>
        [ConfigurationProperty( "currentSchemaName" )]
		public string CurrentSchemaName
		{
			get { return this[ "currentSchemaName" ].ToString(); }
			set { this[ "currentSchemaName" ] = value; }
		}

        /// <summary>
        /// Gets or sets a value indicating whether this instance is case insensitive.
        /// </summary>
        /// <value><c>true</c> if this instance is case insensitive; otherwise, <c>false</c>.</value>
        [ConfigurationProperty( "isCaseInsensitive" )]
		public bool IsCaseInsensitive
		{
			get { return (bool)this["isCaseInsensitive"]; }
			set { this[ "isCaseInsensitive" ] = value; }
		}

        /// <summary>
		/// Maximum number of join in request.
		/// If request contains more join statements, SqlStatement.Execute throws DBQueryJoinCountIsTooBigException exception.
		/// </summary>
		/// <value>The max ansi join count.</value>
		[ConfigurationProperty( "maxAnsiJoinCount", DefaultValue = 50 )]
		public int MaxAnsiJoinCount
		{
			// Defaults to 50 when the attribute is absent.
			get { return (int)this[ "maxAnsiJoinCount" ]; }
			set { this[ "maxAnsiJoinCount" ] = value; }
		}

        /// <summary>
        /// Gets or sets a value indicating whether [enable SQL log].
        /// </summary>
        /// <value><c>true</c> if [enable SQL log]; otherwise, <c>false</c>.</value>
        [ConfigurationProperty("enableSqlLog", DefaultValue = false)]
        public bool EnableSqlLog
        {
            get { return (bool)this["enableSqlLog"]; }
            set { this["enableSqlLog"] = value; }
        }

        /// <summary>
        /// Gets or sets the SQL log query time elapsed threshold.
        /// </summary>
        /// <value>The SQL log query time elapsed threshold.</value>
        [ConfigurationProperty("sqlLogQueryTimeElapsedThreshold", DefaultValue = 5000)]
        public int SqlLogQueryTimeElapsedThreshold
        {
            // Defaults to 5000 when absent; the unit is decided by the code that reads this
            // threshold.
            get { return (int)this["sqlLogQueryTimeElapsedThreshold"]; }
            set { this["sqlLogQueryTimeElapsedThreshold"] = value; }
        }


        /// <summary>
        /// Gets or sets the SQL log rows threshold.
        /// </summary>
        /// <value>The SQL log rows threshold.</value>
        [ConfigurationProperty("sqlLogRowsThreshold", DefaultValue = 100)]
        public int SqlLogRowsThreshold
        {
            // Defaults to 100 rows when absent.
            get { return (int)this["sqlLogRowsThreshold"]; }
            set { this["sqlLogRowsThreshold"] = value; }
        }

        /// <summary>
        /// Gets the db session settings.
        /// </summary>
        /// <value> Настройки сессии СУБД, которые будут применены к каждом новому соединению</value>
        [ConfigurationProperty("dbSession", IsRequired = false)]
        public DBSessionSectionCollection DBSessionSettings
        {
            // The collection is never null even if the dbSession element is absent; the
            // configuration system supplies an empty one.
            get { return (DBSessionSectionCollection) this["dbSession"]; }
            set { this["dbSession"] = value; }
        }
        
        /// <summary>
        /// Gets whether SQL-request has to use "ORDER BY NULL LAST/FIRST" statement.
        /// True - "ORDER BY NULL LAST", False - "ORDER BY NULL FIRST".
        /// </summary>
        /// <value>The value of "useOrderNullsPosition" element from web.config file.</value>
        [ConfigurationProperty("useOrderNullsPosition", IsRequired = false)]
        public bool? UseOrderNullsPosition
        {
            // Kept nullable so that an absent attribute can be told apart from an explicit false.
            get { return (bool?)this["useOrderNullsPosition"]; }
            set { this["useOrderNullsPosition"] = value; }
        }

        /// <summary>
        /// Значение максимальной длины схемы для сущностей и состояний.
        /// </summary>
        /// <value>Значение элемента maxEntitySchemaNameLength web.config.</value>
        [ConfigurationProperty("maxEntitySchemaNameLength", IsRequired = false)]
        public int MaxEntitySchemaNameLength
        {
            // No DefaultValue is declared, so an absent attribute yields 0.
            get { return (int)this["maxEntitySchemaNameLength"]; }
            set { this["maxEntitySchemaNameLength"] = value; }
        }   
        #endregion
    }

}
