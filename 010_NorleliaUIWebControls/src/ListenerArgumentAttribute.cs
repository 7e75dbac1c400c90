namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;

	#endregion

	#region Class: ListenerArgumentAttribute

	/// <summary>
	/// Describes one argument of the client event that a listener or an ajax event property handles.
	/// The arguments of an event are ordered by <see cref="Index"/>.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
	public class ListenerArgumentAttribute : Attribute
	{
		#region Constructors: Public

		/// <param name="index">Position of the argument in the client handler.</param>
		/// <param name="name">Name of the argument in the client handler.</param>
		public ListenerArgumentAttribute(int index, string name)
			: this(index, name, typeof(object), string.Empty) {
		}

		/// <param name="index">Position of the argument in the client handler.</param>
		/// <param name="name">Name of the argument in the client handler.</param>
		/// <param name="type">Type of the argument.</param>
		public ListenerArgumentAttribute(int index, string name, Type type)
			: this(index, name, type, string.Empty) {
		}

		/// <param name="index">Position of the argument in the client handler.</param>
		/// <param name="name">Name of the argument in the client handler.</param>
		/// <param name="type">Type of the argument.</param>
		/// <param name="description">Description of the argument.</param>
		public ListenerArgumentAttribute(int index, string name, Type type, string description) {
			Index = index;
			Name = name;
			Type = type;
			Description = description;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Position of the argument in the client handler.
		/// </summary>
		public int Index { get; private set; }

		/// <summary>
		/// Name of the argument in the client handler.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Type of the argument.
		/// </summary>
		public Type Type { get; private set; }

		/// <summary>
		/// Description of the argument.
		/// </summary>
		public string Description { get; private set; }

		#endregion
	}

	#endregion
}
