/*
 * Holds the scene's AI settings (detachable prefab, default weapon tree and shield value) behind a
 * static Instance.
 */
using JetBrains.Annotations;
using NodeCanvas.BehaviourTrees;
using UnityEngine;

namespace Actors.ActionAI.Core
{
    public class AISettings : MonoBehaviour
    {
		static AISettings _instance;

		[SerializeField]
		private GameObject _detachablePerfab = null;
		public GameObject DetachablePrefab => _detachablePerfab;

		[SerializeField]
		private BehaviourTree _defaultWeaponTree = null;
		public BehaviourTree DefaultWeaponTree => _defaultWeaponTree;

		[SerializeField]
		private float _shieldValue = 0.2f;
		public float ShieldValue => _shieldValue;

		public static AISettings Instance => _instance;

		[UsedImplicitly]
		void Awake()
		{
			// The first instance to wake wins; later ones destroy only this component, not their
			// GameObject.
			if (_instance != null)
				Destroy(this);
			else
				_instance = this;
		}
    }
}
