namespace Norlelia.Core
{
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Norlelia.Core.Entities;

	#region Class: CoreClientUnitSchemaDecorator

	/// <summary>
	/// Turns schemas into what the client loads: a JSON descriptor of a schema, and the source of a client unit or
	/// an entity schema as a client module.
	/// </summary>
	public class CoreClientUnitSchemaDecorator
	{

		#region Constructors: Public

		public CoreClientUnitSchemaDecorator(AppConnection appConnection)
			: this(appConnection, null) {
		}

		public CoreClientUnitSchemaDecorator(AppConnection appConnection, string cultureName) {
			AppConnection = appConnection;
			CultureName = cultureName;
		}

		#endregion

		#region Properties: Protected

		protected AppConnection AppConnection { get; }

		/// <summary>
		/// Culture of the captions, or null for the current one.
		/// </summary>
		protected string CultureName { get; }

		#endregion

		#region Methods: Private

		private static string GetDescriptor(System.Guid uId, string name, string caption) {
			return JsonConvert.SerializeObject(new Dictionary<string, object> {
				{ "uId", uId },
				{ "name", name },
				{ "caption", caption }
			});
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Sets the principal the decorating runs under; the core decorator keeps the current one.
		/// </summary>
		protected virtual void InitializeCurrentPrincipal() {
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the JSON descriptor of <paramref name="schema"/>.
		/// </summary>
		public static string GenerateJsonDescriptor(Schema schema) {
			return GetDescriptor(schema.UId, schema.Name, schema.Caption?.ToString());
		}

		/// <summary>
		/// Returns the body of the client unit <paramref name="schema"/>, which is a client module as it is written.
		/// </summary>
		public static string DecorateSource(ClientUnitSchema schema) {
			return schema.Body ?? string.Empty;
		}

		/// <summary>
		/// Returns a client module named as <paramref name="entitySchema"/> that gives its descriptor and columns.
		/// </summary>
		public static string DecorateSource(UserConnection userConnection, EntitySchema entitySchema) {
			var columns = new List<string>();
			foreach (EntitySchemaColumn column in entitySchema.Columns) {
				columns.Add(column.Name);
			}
			string descriptor = JsonConvert.SerializeObject(new Dictionary<string, object> {
				{ "uId", entitySchema.UId },
				{ "name", entitySchema.Name },
				{ "caption", entitySchema.Caption?.ToString() },
				{ "columns", columns }
			});
			return string.Format("define(\"{0}\", [], function() {{\n\treturn {1};\n}});", entitySchema.Name, descriptor);
		}

		/// <summary>
		/// Returns the JSON descriptor of the schema item <paramref name="item"/>.
		/// </summary>
		public string GetSchemaDescriptor(ISchemaManagerItem item) {
			string caption = CultureName == null ? item.Caption?.ToString() : item.Caption?.GetCultureValue(
				new System.Globalization.CultureInfo(CultureName));
			return GetDescriptor(item.UId, item.Name, caption);
		}

		/// <summary>
		/// Returns the source of the client unit <paramref name="schema"/>, decorated for combining with
		/// <paramref name="rootSchema"/>.
		/// </summary>
		public string DecorateSource(ClientUnitSchema schema, ClientUnitSchema rootSchema) {
			InitializeCurrentPrincipal();
			return DecorateSource(schema);
		}

		#endregion

	}

	#endregion

}
