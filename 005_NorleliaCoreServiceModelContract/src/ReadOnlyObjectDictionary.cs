namespace Norlelia.Core.ServiceModelContract
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	
	/// <summary>
	/// This class is basically a copy ReadOnlyDictionary however has ability to remap inner dictionary object.
	/// </summary>
	public class ReadOnlyObjectDictionary<TKey, TValue> : ReadOnlyDictionary<TKey, TValue>
	{
		#region Constructors: Protected
		
		/// <summary>
		/// Represents read only dictionary for remapped.
		/// </summary>
		protected ReadOnlyObjectDictionary(IDictionary<TKey, TValue> dictionary) 
			: base(dictionary) {
			
		} 

		#endregion
	}
}
