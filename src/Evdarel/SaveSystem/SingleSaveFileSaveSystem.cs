/*
 * Treats every registered save type as part of one stored entry named SingleFileSaveType. Every
 * Save, Load and Delete overload ignores its arguments and runs the matching whole-file method.
 * That method gathers data for all registered types into one map whose keys carry a per-type
 * prefix. If gathering fails, it raises the begin event with ExceptionThrown and stops. Otherwise
 * it raises a successful begin event, hands the map to the strategy, and in the strategy's
 * callback runs the after-hooks and raises the finish event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.Registrar;
using Evdarel.SaveSystem.SaveStrategies;
using Evdarel.SaveSystem.SerializeMethods;
using Evdarel.SaveSystem.SType;
using Evdarel.Utilities;

namespace Evdarel.SaveSystem
{
	/// <inheritdoc cref="ISingleSaveFileSaveSystem" />
	/// <remarks>
	/// Serves as an implementation for single file save systems, inheriting all functionality from the base save system
	/// <see cref="SaveSystem" />
	/// </remarks>
	/// <seealso cref="ISingleSaveFileSaveSystem" />
	/// <seealso cref="SaveSystem" />
	public class SingleSaveFileSaveSystem : SaveSystem, ISingleSaveFileSaveSystem
	{
		protected SingleSaveFileSaveSystem(
			ISaveableRegistrar registrar,
			ISaveStrategy strategy,
			SaveMetaData saveMetaData
		) : base(registrar, strategy, saveMetaData)
		{
			// Strategies that implement the single-file interface are switched into single-file
			// mode; all others are used unchanged.
			if (SaveStrategy is ISingleSaveFileAwareStrategy singleFileStrategy)
			{
				singleFileStrategy.IsSingleSaveFile = true;
			}
		}

		public SingleSaveFileSaveSystem(ISaveableRegistrar registrar, ISaveStrategy strategy) : this(registrar,
			strategy, new SaveMetaData()) { }

		/// <summary>
		/// Defaults to PlayerPrefsStrategy with the base SaveKeyPrefix and JSON serialization, plus
		/// fresh metadata.
		/// </summary>
		public SingleSaveFileSaveSystem(ISaveableRegistrar registrar) : this(registrar,
			new PlayerPrefsStrategy(SaveKeyPrefix, new JsonSerializer()), new SaveMetaData()) { }

		/// <inheritdoc cref="SaveSystem.Save(Evdarel.SaveSystem.SType.SaveType[])" />
		/// <remarks>For the <see cref="SingleSaveFileSaveSystem" /> this method behaves equal to <see cref="SaveAll" />.</remarks>
		public sealed override void Save(params SaveType[] saveTypes)
		{
			// The saveTypes argument is ignored. Because these overrides are sealed,
			// SaveAllSingleFile is the only place a subclass can change saving.
			SaveAllSingleFile();
		}

		/// <inheritdoc cref="SaveSystem.SaveExcept(Evdarel.SaveSystem.SType.SaveType)" />
		/// <remarks>For the <see cref="SingleSaveFileSaveSystem" /> this method behaves equal to <see cref="SaveAll" />.</remarks>
		public sealed override void SaveExcept(SaveType saveType)
		{
			SaveAllSingleFile();
		}

		/// <inheritdoc cref="SaveSystem.SaveAll" />
		public sealed override void SaveAll()
		{
			SaveAllSingleFile();
		}

		/// <inheritdoc cref="ISingleSaveFileSaveSystem.SaveAllSingleFile" />
		public virtual void SaveAllSingleFile()
		{
			// Declared outside the try so the strategy callback can reach the same list later.
			IList<SaveType> usedSaveTypes;

			// One map is shared by all save types; the per-type prefix keeps equal member keys
			// from different types apart.
			var saveableObjectsDictionary = new Dictionary<string, object>();

			try
			{
				usedSaveTypes = Registrar.RegisteredSaveTypes;
				foreach (var currentSaveState in usedSaveTypes)
				{
					var metaObjects = Registrar.GetMetaObjectsOfSaveType(currentSaveState);
					// A type's before-save hooks run before its values are read, so any changes
					// they make are saved.
					InvokeBeforeSaveMethods(metaObjects);
					ReflectSaveableDictFromMetaObjects(metaObjects, saveableObjectsDictionary,
						CreateSingleFileKeyPrefix(currentSaveState));
				}
			}
			catch (Exception e)
			{
				// A gathering failure is reported only through OnBeginSave; the strategy is never
				// called and OnFinishSave is not raised.
				OnBeginSave.Invoke(new SaveSystemEventArgs(Events.ResultState.ExceptionThrown,
					new[] { SingleFileSaveType },
					e));
				return;
			}


			OnBeginSave.Invoke(new SaveSystemEventArgs(Events.ResultState.Successful, new[] { SingleFileSaveType },
				null));

			try
			{
				// The callback may run later, and it queries the registrar again. The after-save
				// hooks therefore reach the objects registered at that time, not necessarily the
				// ones that were saved.
				SaveStrategy.Save(SingleFileSaveType, saveableObjectsDictionary, results =>
				{
					usedSaveTypes.ForEach(saveType => { InvokeAfterSaveMethods(Registrar.GetMetaObjectsOfSaveType(saveType)); });

					OnFinishSave.Invoke(new SaveSystemEventArgs(results.State,
						new[] { SingleFileSaveType }, null));
				});
			}
			catch (Exception e)
			{
				// Catches exceptions thrown while Save runs, including those from the callback
				// when the strategy invokes it synchronously.
				OnFinishSave.Invoke(new SaveSystemEventArgs(Events.ResultState.ExceptionThrown,
					new[] { SingleFileSaveType }, e));
			}
		}

		/// <inheritdoc cref="SaveSystem.Load(Evdarel.SaveSystem.SType.SaveType[])" />
		/// <remarks>For the <see cref="SingleSaveFileSaveSystem" /> this method behaves equal to <see cref="LoadAll" />.</remarks>
		public sealed override void Load(params SaveType[] saveTypes)
		{
			LoadAllSingleFile();
		}

		/// <inheritdoc cref="SaveSystem.LoadExcept(Evdarel.SaveSystem.SType.SaveType)" />
		/// <remarks>For the <see cref="SingleSaveFileSaveSystem" /> this method behaves equal to <see cref="LoadAll" />.</remarks>
		public sealed override void LoadExcept(SaveType saveType)
		{
			LoadAllSingleFile();
		}

		/// <inheritdoc cref="SaveSystem.LoadAll" />
		public sealed override void LoadAll()
		{
			LoadAllSingleFile();
		}

		/// <inheritdoc cref="ISingleSaveFileSaveSystem.LoadAllSingleFile" />
		public virtual void LoadAllSingleFile()
		{
			var saveTypes = Registrar.RegisteredSaveTypes;

			// loadTypes tells the strategy each key's expected type, and memberMap tells
			// LoadCallback where each loaded value belongs. Both use the same prefixed keys.
			var loadTypes = new Dictionary<string, Type>();
			var memberMap = new Dictionary<string, LoadMemberData>();
			var beforeLoadMethods = new List<Pair<ISaveable, System.Reflection.MethodInfo>>();
			var afterLoadMethods = new List<Pair<ISaveable, System.Reflection.MethodInfo>>();

			try
			{
				foreach (var saveType in saveTypes)
				{
					var metaObjects = Registrar.GetMetaObjectsOfSaveType(saveType);

					ReflectLoadDatafromMetaObjects(metaObjects, out var loadDataBeforeLoad,
						out var loadDataAfterLoad,
						out var loadTypesDict, out var memberMapDict);

					foreach (var loadType in loadTypesDict)
					{
						// Members with no member data are skipped, so the strategy is never asked
						// for a key that has nowhere to go.
						memberMapDict.TryGetValue(loadType.Key, out var memberData);
						if (memberData == null)
						{
							continue;
						}

						// Built with the same prefix as the save path, because the loaded keys
						// must match the saved ones.
						var key = CreateSingleFileKeyPrefix(saveType) + loadType.Key;
						// Dictionary.Add throws on a repeated key; the catch then reports
						// ExceptionThrown through OnBeginLoad.
						loadTypes.Add(key, loadType.Value);
						memberMap.Add(key, memberData);
					}

					// Hooks from every save type are merged into two lists that are passed
					// together to LoadCallback.
					beforeLoadMethods.AddRange(loadDataBeforeLoad);
					afterLoadMethods.AddRange(loadDataAfterLoad);
				}
			}
			catch (Exception e)
			{
				OnBeginLoad.Invoke(new SaveSystemEventArgs(Events.ResultState.ExceptionThrown,
					new[] { SingleFileSaveType },
					e));
				return;
			}


			OnBeginLoad.Invoke(new SaveSystemEventArgs(Events.ResultState.Successful, new[] { SingleFileSaveType },
				null));
			try
			{
				SaveStrategy.Load(SingleFileSaveType, loadTypes, data =>
				{
					// LoadCallback receives the loaded data, the merged hooks and the member map,
					// and its result state is forwarded to OnFinishLoad.
					LoadCallback(data, SingleFileSaveType, beforeLoadMethods, afterLoadMethods, memberMap,
						result =>
						{
							OnFinishLoad.Invoke(new SaveSystemEventArgs(result,
								new[] { SingleFileSaveType }, null));
						});
				});
			}
			catch (Exception e)
			{
				OnFinishLoad.Invoke(new SaveSystemEventArgs(Events.ResultState.ExceptionThrown,
					new[] { SingleFileSaveType }, e));
			}
		}

		/// <inheritdoc cref="SaveSystem.Delete(Evdarel.SaveSystem.SType.SaveType[])" />
		/// <remarks>For the <see cref="SingleSaveFileSaveSystem" /> this method behaves equal to <see cref="DeleteAll" />.</remarks>
		public sealed override void Delete(params SaveType[] saveTypes)
		{
			DeleteAllSingleFile();
		}

		/// <inheritdoc cref="SaveSystem.DeleteExcept(Evdarel.SaveSystem.SType.SaveType)" />
		/// <remarks>For the <see cref="SingleSaveFileSaveSystem" /> this method behaves equal to <see cref="DeleteAll" />.</remarks>
		public sealed override void DeleteExcept(SaveType saveType)
		{
			DeleteAllSingleFile();
		}

		/// <inheritdoc cref="SaveSystem.DeleteAll" />
		public sealed override void DeleteAll()
		{
			DeleteAllSingleFile();
		}

		/// <inheritdoc cref="ISingleSaveFileSaveSystem.DeleteAllSingleFile" />
		public virtual void DeleteAllSingleFile()
		{
			// Held outside the try so the after-delete hooks run on exactly the objects whose
			// before-delete hooks ran.
			IList<SaveableObjectMetadata> metaObjectList;

			try
			{
				IEnumerable<SaveableObjectMetadata> metaObjects = Enumerable.Empty<SaveableObjectMetadata>();
				Registrar.RegisteredSaveTypes.ForEach(saveType =>
				{
					// Concat only builds a lazy chain; the ToList below runs it inside the try, so
					// registrar errors are caught.
					metaObjects = metaObjects.Concat(Registrar.GetMetaObjectsOfSaveType(saveType));
				});

				metaObjectList = metaObjects.ToList();
				InvokeBeforeDeleteMethods(metaObjectList);
			}
			catch (Exception e)
			{
				OnBeginDelete.Invoke(new SaveSystemEventArgs(Events.ResultState.ExceptionThrown,
					new[] { SingleFileSaveType },
					e));
				return;
			}


			OnBeginDelete.Invoke(new SaveSystemEventArgs(Events.ResultState.Successful, new[] { SingleFileSaveType },
				null));
			try
			{
				// Deletes the single stored entry rather than one entry per save type.
				SaveStrategy.Delete(SingleFileSaveType, result =>
				{
					InvokeAfterDeleteMethods(metaObjectList);
					OnFinishDelete.Invoke(new SaveSystemEventArgs(result.State, new[] { SingleFileSaveType },
						null));
				});
			}
			catch (Exception e)
			{
				OnFinishDelete.Invoke(new SaveSystemEventArgs(Events.ResultState.ExceptionThrown,
					new[] { SingleFileSaveType }, e));
			}
		}
		/// <summary>
		/// Identifier of the one stored entry, and the only save type reported in event args.
		/// </summary>
		public static readonly SaveType SingleFileSaveType = "SingleFileSave";
	}
}
