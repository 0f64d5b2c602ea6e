/*
 * Singleton MonoBehaviour that drives the project's own update loops. It keeps four linked lists
 * of callbacks and, in Unity's Update, FixedUpdate and LateUpdate, calls each list front to back.
 * Listeners add and remove callbacks through the Add and Remove methods, and may do so from inside
 * a running callback. This works because the loop keeps its position in _currentElement and
 * _currentLoop, and the Remove methods adjust that position. The super-late list runs inside
 * LateUpdate, right after the late list.
 */
using System;

namespace Evdarel
{
    using System.Collections.Generic;
    using AbstractPlayerPrefs;
    using JetBrains.Annotations;
    using UnityEngine;

    public class MonoParent : MonoBehaviour
    {
        public static MonoParent Instance { get; private set; }

        private GameView _gameView;

        private IPlayerPrefs _playerPrefs;

        #region Update Handling

        /// <summary>
        /// Tells the Remove methods which list, if any, is being walked right now; it is None
        /// between loops.
        /// </summary>
        private enum UpdateLoop
        {
            None,
            Update,
            FixedUpdate,
            LateUpdate,
            SuperLateUpdate
        }

        private UpdateLoop _currentLoop = UpdateLoop.None;

        /// <summary>
        /// Node whose callback is running; each loop advances from it, so removing this node has to
        /// move it back to its predecessor.
        /// </summary>
        LinkedListNode<Action> _currentElement;

        readonly LinkedList<Action> _onUpdate = new LinkedList<Action>();
        readonly LinkedList<Action> _onFixedUpdate = new LinkedList<Action>();
        readonly LinkedList<Action> _onLateUpdate = new LinkedList<Action>();
        readonly LinkedList<Action> _onSuperLateUpdate = new LinkedList<Action>();

        #endregion

        [UsedImplicitly]
        private void Awake()
        {
            // A second MonoParent only logs an error; it stays alive, but Instance keeps pointing
            // at the first one.
            if (Instance != null)
            {
                Debug.LogError("Trying to assign Instance of View, but there already is one!");
            }
            else
            {
                Instance = this;

                _playerPrefs = SingletonPlayerPrefs.Instance;

                _gameView = new GameView();
            }
        }

        [UsedImplicitly]
        private void Start()
        {
            // Needs GameView.Instance to be non-null by Start and an active GameObject tagged
            // MainCamera, since FindGameObjectWithTag returns null when it finds none.
            GameView.Instance.MainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        }

        #region FUpdateFunctions

        public void AddUpdate(Action update)
        {
            // AddLast means a callback added while this list is being walked is reached later in
            // that same pass.
            _onUpdate.AddLast(update);
        }

        public void AddFixedUpdate(Action fixedUpdate)
        {
            _onFixedUpdate.AddLast(fixedUpdate);
        }

        public void AddLateUpdate(Action lateUpdate)
        {
            _onLateUpdate.AddLast(lateUpdate);
        }

        public void AddSuperLateUpdate(Action superLateUpdate)
        {
            _onSuperLateUpdate.AddLast(superLateUpdate);
        }

        public void RemoveUpdate(Action update)
        {
            // When the running node removes itself, the code steps back to its previous node so
            // the loop's Next lands on the node that followed it: with A, B, C and B removing
            // itself, _currentElement becomes A and the pass continues with C. Otherwise
            // LinkedList.Remove drops the first node holding an equal delegate.
            if (_currentLoop == UpdateLoop.Update && _currentElement != null && _currentElement.Value == update)
            {
                var tmp = _currentElement.Previous;
                _onUpdate.Remove(_currentElement);
                // If the removed node was first, Previous is null and the loop continues from the
                // list's new First node.
                _currentElement = tmp;
            }
            else
            {
                _onUpdate.Remove(update);
            }
        }

        public void RemoveFixedUpdate(Action fixedUpdate)
        {
            if (_currentLoop == UpdateLoop.FixedUpdate && _currentElement != null && _currentElement.Value == fixedUpdate)
            {
                var tmp = _currentElement.Previous;
                _onFixedUpdate.Remove(_currentElement);
                _currentElement = tmp;
            }
            else
            {
                _onFixedUpdate.Remove(fixedUpdate);
            }
        }

        public void RemoveLateUpdate(Action lateUpdate)
        {
            if (_currentLoop == UpdateLoop.LateUpdate && _currentElement != null && _currentElement.Value == lateUpdate)
            {
                var tmp = _currentElement.Previous;
                _onLateUpdate.Remove(_currentElement);
                _currentElement = tmp;
            }
            else
            {
                _onLateUpdate.Remove(lateUpdate);
            }
        }

        public void RemoveSuperLateUpdate(Action superLateUpdate)
        {
            if (_currentLoop == UpdateLoop.SuperLateUpdate && _currentElement != null && _currentElement.Value == superLateUpdate)
            {
                var tmp = _currentElement.Previous;
                _onSuperLateUpdate.Remove(_currentElement);
                _currentElement = tmp;
            }
            _onSuperLateUpdate.Remove(superLateUpdate);
        }

        #endregion

        #region Updates

        [UsedImplicitly]
        private void Update()
        {
            _currentLoop = UpdateLoop.Update;
            _currentElement = _onUpdate.First;
            while (_currentElement != null)
            {
                _currentElement.Value();
                _currentElement = _currentElement != null ? _currentElement.Next : _onUpdate.First;
            }

            // Reset so that a Remove call made between frames takes the plain value-based path.
            _currentLoop = UpdateLoop.None;
        }

        [UsedImplicitly]
        private void FixedUpdate()
        {
            _currentLoop = UpdateLoop.FixedUpdate;
            _currentElement = _onFixedUpdate.First;
            while (_currentElement != null)
            {
                _currentElement.Value();
                _currentElement = _currentElement != null ? _currentElement.Next : _onFixedUpdate.First;
            }
            _currentLoop = UpdateLoop.None;
        }

        [UsedImplicitly]
        private void LateUpdate()
        {
            _currentLoop = UpdateLoop.LateUpdate;
            _currentElement = _onLateUpdate.First;
            while (_currentElement != null)
            {
                _currentElement.Value();
                _currentElement = _currentElement != null ? _currentElement.Next : _onLateUpdate.First;
            }
            // Super-late callbacks run here, after every late callback of the frame has finished.
            _currentLoop = UpdateLoop.SuperLateUpdate;
            _currentElement = _onSuperLateUpdate.First;
            while (_currentElement != null)
            {
                _currentElement.Value();
                _currentElement = _currentElement != null ? _currentElement.Next : _onSuperLateUpdate.First;
            }
            _currentLoop = UpdateLoop.None;
        }

        #endregion
    }
}
