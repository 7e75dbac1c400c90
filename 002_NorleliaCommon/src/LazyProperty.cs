/*
 * Holds a property value for an object that may not exist yet. With a null instance, the value is
 * stored here; with an instance, the getter and setter delegates act on it directly. InitValue
 * copies a stored value onto the instance once it exists.
 */
namespace Norlelia.Common
{
	using System;

	#region Class: LazyProperty<TInstance, TValue>

	internal class LazyProperty<TInstance, TValue> : ILazyProperty<TInstance>
		where TInstance : class
	{
		#region Fields: Private

		private TValue _value;
		private bool _valueDefined;
		private readonly Func<TInstance, TValue> _propertyGetter;
		private readonly Action<TInstance, TValue> _propertySetter;

		#endregion

		#region Contructors: Public

		public LazyProperty(Func<TInstance, TValue> propertyGetter, Action<TInstance, TValue> propertySetter) {
			_propertyGetter = propertyGetter;
			_propertySetter = propertySetter;
		}

		#endregion

		#region Methods: Public

		public TValue GetValue(TInstance instance, Func<TInstance> initFunc) {
			if (instance == null) {
				if (!_valueDefined) {
					// Without a stored value, an instance from initFunc supplies the property's
					// initial value; this class does not keep that instance.
					return _propertyGetter(initFunc());
				}
				return _value;
			}
			return _propertyGetter(instance);
		}

		public void SetValue(TInstance instance, TValue value) {
			if (instance != null) {
				_propertySetter(instance, value);
				return;
			}
			_value = value;
			_valueDefined = true;
		}

		public void InitValue(TInstance instance) {
			if (!_valueDefined) {
				return;
			}
			_propertySetter(instance, _value);
		}

		#endregion
	}

	#endregion
}
