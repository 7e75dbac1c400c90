/*
 * Forwards each of the four change checks, unchanged, to an inner descriptor comparer chosen at
 * construction. The public constructor always uses a DescriptorDateTimeComparer. The internal one
 * accepts any comparer, so the wrapper's behaviour is wholly that of the instance it wraps.
 */
namespace Norlelia.Core.Packages {

	using System;
	using Norlelia.Common;

	/// <summary>
	/// Компаратор элементов датифицированного пакета.
	/// </summary>
	public class DescriptorComparer : IDescriptorComparer {

		#region Constructors: Internal

		/// <summary>
		/// Stores the given comparer as is; every public check on this instance then delegates to
		/// it.
		/// </summary>
		internal DescriptorComparer(IDescriptorComparer descriptorComparer) {
			_innerDescriptorComparer = descriptorComparer;
		}

		#endregion

		#region Constructors: Public
		
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DescriptorComparer"/>.
		/// </summary>
		[Obsolete("7.8.0 | Use DescriptorDateTimeComparer()")]
		public DescriptorComparer() {
			_innerDescriptorComparer = new DescriptorDateTimeComparer();
		}

		#endregion

		#region Fields: Private

		private readonly IDescriptorComparer _innerDescriptorComparer;

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Lets internal code reach the concrete comparer behind this wrapper, for example the
		/// date-time one set by the public constructor.
		/// </summary>
		internal IDescriptorComparer InnerDescriptorComparer {
			get {
				return _innerDescriptorComparer;
			}
		}

		#endregion
				
		/// <summary>
		/// Each of these members adds no logic of its own; results come straight from the inner
		/// comparer.
		/// </summary>
		public bool IsItemNew(Descriptor sourceItem) {
			return _innerDescriptorComparer.IsItemNew(sourceItem);
		}
	
		public bool IsItemChanged(Descriptor sourceItem, Descriptor targetItem) {
			return _innerDescriptorComparer.IsItemChanged(sourceItem, targetItem);
		}
	
		public bool IsItemDeleted(Descriptor targetItem) {
			return _innerDescriptorComparer.IsItemDeleted(targetItem);
		}
	
		public bool IsItemOrContentChanged(Descriptor sourceItem, Descriptor targetItem) {
			return _innerDescriptorComparer.IsItemOrContentChanged(sourceItem, targetItem);
		}
	}
	
}
