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

		protected T Value { get; private set; }
	}
}
