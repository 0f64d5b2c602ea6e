/*
 * Bundles a save system's metadata, its registrar and its six begin/finish events for save, load
 * and delete into one object. The constructor stores each argument once, and every property is
 * get-only, so nothing in the bundle can be reassigned afterwards.
 */
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.Registrar;

namespace Evdarel.SaveSystem
{
	public class SaveSystemMemento
	{
		public SaveSystemMemento(
			SaveMetaData saveMetaData,
			ISaveableRegistrar registrar,
			SaveSystemEvent onBeginSave,
			SaveSystemEvent onFinishSave,
			SaveSystemEvent onBeginLoad,
			SaveSystemEvent onFinishLoad,
			SaveSystemEvent onBeginDelete,
			SaveSystemEvent onFinishDelete
		)
		{
			SaveMetaData = saveMetaData;
			Registrar = registrar;
			OnBeginSave = onBeginSave;
			OnFinishSave = onFinishSave;
			OnBeginLoad = onBeginLoad;
			OnFinishLoad = onFinishLoad;
			OnBeginDelete = onBeginDelete;
			OnFinishDelete = onFinishDelete;
		}

		public SaveMetaData SaveMetaData { get; }
		public ISaveableRegistrar Registrar { get; }

		public SaveSystemEvent OnBeginSave { get; }
		public SaveSystemEvent OnFinishSave { get; }
		public SaveSystemEvent OnBeginLoad { get; }
		public SaveSystemEvent OnFinishLoad { get; }
		public SaveSystemEvent OnBeginDelete { get; }
		public SaveSystemEvent OnFinishDelete { get; }
	}
}
