/*
 * Captures the starting values of the blackboard variables listed in _variablesToReset during
 * Awake. It writes those values back each time the sibling AISkyActor raises OnActorRise, so a
 * risen actor starts again from that captured state.
 */
using Actors.ActionAI;
using Evdarel;
using Evdarel.DalraDor;
using JetBrains.Annotations;
using NodeCanvas.Framework;
using UnityEngine;

namespace ActionAI.NCExtended
{
    public class BlackboardResetter : MonoListener
    {
        [SerializeField, NCVariable(publicsOnly: false)]
        private string[] _variablesToReset = null;

        Blackboard _blackboard;
        /// <summary>
        /// Runs parallel to _variablesToReset: index i holds the value captured for the name at
        /// index i.
        /// </summary>
        object[] _variables;

        [UsedImplicitly]
        void Awake()
        {
            var actor = GetComponent<AISkyActor>();
            _blackboard = GetComponent<Blackboard>();
            _variables = new object[_variablesToReset.Length];

            for (var i = 0; i < _variablesToReset.Length; i++)
                _variables[i] = _blackboard.GetVariable(_variablesToReset[i]).value;

            // Subscribes only after _variables is filled, so OnRise always finds a captured value
            // for every name.
            actor.OnActorRise += OnRise;
        }

        private void OnRise(object sender, System.EventArgs e)
        {
            for (var i = 0; i < _variablesToReset.Length; i++)
                _blackboard.SetValue(_variablesToReset[i], _variables[i]);
        }
    }
}
