/*
 * Caches a component of type T from the decorator's own GameObject. Start fills the cache, and the
 * getter fetches the component again whenever the cache is null, so Value also works before Start
 * has run.
 */
using JetBrains.Annotations;

namespace Evdarel.SaveSystem.Serializables.Decorators
{
	public abstract class AGenericSaveDecorator<T> : ASaveDecorator
	{
		[UsedImplicitly]
		private void Start()
		{
			Value = gameObject.GetComponent<T>();
		}

		private T _value;

		protected T Value
		{
			get
			{
				if (_value == null)
					_value = gameObject.GetComponent<T>();
				return _value;
			}
			private set { _value = value; }
		}
	}
}
