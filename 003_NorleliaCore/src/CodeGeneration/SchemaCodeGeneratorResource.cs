using System;
using Norlelia.Common;

namespace Norlelia.Core.CodeGeneration
{
	#region Class: SchemaCodeGeneratorResource<TSchema>

	/// <summary>
	/// Represents schema and other parameters require for source generation.
	/// </summary>
	/// <typeparam name="TSchema">some schema type</typeparam>
	public class SchemaCodeGeneratorResource<TSchema> where TSchema : Schema
	{

		#region Constructors: Protected

		/// <summary>
		/// Copy constructor used by Clone; the schema item is cloned rather than shared so changes
		/// to the copy's Item do not reach the source resource.
		/// </summary>
		protected SchemaCodeGeneratorResource(SchemaCodeGeneratorResource<TSchema> source) {
			// A resource without a schema item keeps Item null in the copy instead of failing on
			// Clone.
			if (source.Item != null) {
				Item = (TSchema)source.Item.Clone();
			}
			Name = source.Name;
			SchemaId = source.SchemaId;
			ParentName = source.ParentName;
			ParentFullName = source.ParentFullName;
			GenericConstraint = source.GenericConstraint;
			ParentGenericConstraint = source.ParentGenericConstraint;
			GenericTypeParameter = source.GenericTypeParameter;
			IsGeneric = source.IsGeneric;
			SourceName = source.SourceName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaCodeGeneratorResource{TSchema}"/> class.
		/// </summary>
		public SchemaCodeGeneratorResource() {
		}
		#endregion

		#region Properties: Public

		/// <summary>
		/// Schema itself.
		/// </summary>
		public TSchema Item { get; set; }

		/// <summary>
		/// Identificator.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Schema full identificator.
		/// </summary>
		public string SchemaName {
			get {
				// The generated class name always ends in "Schema"; "Account" becomes
				// "AccountSchema", and a null Name gives just "Schema".
				return Name + "Schema";
			}
		}

		/// <summary>
		/// New schema identifier.
		/// </summary>
		public Guid SchemaId { get; set; }

		/// <summary>
		/// Parent schema name.
		/// </summary>
		public string ParentName { get; set; }

		/// <summary>
		/// Parent schema full name.
		/// </summary>
		public string ParentFullName { get; set; }

		/// <summary>
		/// Parent schema class name.
		/// </summary>
		public string ParentSchemaName {
			get {
				// Same suffix rule as SchemaName, applied to the parent's short name.
				return string.Format("{0}Schema",ParentName);
			}
		}

		/// <summary>
		/// Parent schema full class name.
		/// </summary>
		public string ParentSchemaFullName {
			get {
				// Full parent class name; "Ns.BaseAccount" becomes "Ns.BaseAccountSchema", and
				// this value is used as the base type of the generated class.
				return string.Format("{0}Schema", ParentFullName);
			}
		}

		/// <summary>
		/// Base schema constraint for generic parameter.
		/// </summary>
		public string GenericConstraint { get; set; }

		/// <summary>
		/// Parent base schema constraint for generic parameter.
		/// </summary>
		public string ParentGenericConstraint { get; set; }

		/// <summary>
		/// Base schema generic parameter.
		/// </summary>
		public string GenericTypeParameter { get; set; }

		/// <summary>
		/// If BaseProcessSchema is generic true, otherwise false.
		/// </summary>
		public bool IsGeneric { get; set; }

		/// <summary>
		/// Specifies name of schema source.
		/// </summary>
		public string SourceName { get; set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates a new <see cref="SchemaCodeGeneratorResource{TSchema}"/> object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new <see cref="SchemaCodeGeneratorResource{TSchema}"/> object that is a copy of this instance.
		/// </returns>
		public SchemaCodeGeneratorResource<TSchema> Clone() {
			// Goes through the protected copy constructor, so the copy holds its own clone of
			// Item.
			return new SchemaCodeGeneratorResource<TSchema>(this);
		}

		#endregion
	}

	#endregion

}
