namespace Norlelia.Core
{
	using System;

	#region Class: DesignModeItemDescriptorCollection

	/// <summary>
	/// Collection of descriptors of designer items, looked up by name or meta property name.
	/// </summary>
	/// <typeparam name="T">Descriptor type.</typeparam>
	public class DesignModeItemDescriptorCollection<T> : BaseDesignModeDescriptorCollection<T>
		where T : BaseDesignModeItemDescriptor
	{

		#region Methods: Public

		/// <summary>
		/// Finds a descriptor by its meta property name; returns null if there is none.
		/// </summary>
		public T FindByMetaPropertyName(string metaPropertyName) {
			return Find(item => string.Equals(item.MetaPropertyName, metaPropertyName, StringComparison.Ordinal));
		}

		#endregion

	}

	#endregion

}
