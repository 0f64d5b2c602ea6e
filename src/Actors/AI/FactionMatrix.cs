/*
 * Holds two square boolean tables indexed by the integer value of ActorType. One tells whether the
 * row type may attack the column type, the other whether the two are friends. Init sizes both to
 * the number of enum members and fills every cell with false. The lookups cast both types to int
 * and read the row first, then the column. The tables are not symmetric by construction, so A
 * toward B and B toward A are separate entries.
 */
using System;
using UnityEngine;
using JetBrains.Annotations;
using Object = System.Object;

namespace Actors.AI
{
    /// <summary>
    /// Legt fest, welcher Actor einen anderen Actor angreifen kann.
    /// Wir nutzen eine ViereckArray abgeleitet von einem 2DArray 
    /// https://stackoverflow.com/questions/2933010/setting-a-2d-array-into-serializable-class-with-unity4
    /// </summary>
    public class FractionMatrix : MonoBehaviour
    {

        /// <summary>
        /// Set by the first instance to wake; later instances leave it unchanged.
        /// </summary>
        public static FractionMatrix Instance;

        [SerializeField]
        public Row[] Grid2D;

        [SerializeField]
        public Row[] FriendshipGrid2D;

        private int _actorTypeCount;

        [UsedImplicitly]
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void Init()
        {
            _actorTypeCount = Enum.GetValues(typeof (ActorType)).Length;
            RebuildAttackMatrix();
            RebuildFriendshipMatrix();
        }

        /// <summary>
        /// Replaces the attack grid with an N by N table of false values, where N is the count of
        /// ActorType members; earlier entries are discarded.
        /// </summary>
        public void RebuildAttackMatrix()
        {
            _actorTypeCount = Enum.GetValues(typeof (ActorType)).Length;
            Grid2D = new Row[_actorTypeCount];
            for (var i = 0; i < _actorTypeCount; i++)
            {
                Grid2D[i] = new Row {Column = new bool[_actorTypeCount]};
            }
        }

        /// <summary>
        /// Works like RebuildAttackMatrix but for the friendship grid.
        /// </summary>
        public void RebuildFriendshipMatrix()
        {
            _actorTypeCount = Enum.GetValues(typeof (ActorType)).Length;
            FriendshipGrid2D = new Row[_actorTypeCount];
            for (var i = 0; i < _actorTypeCount; i++)
            {
                FriendshipGrid2D[i] = new Row {Column = new bool[_actorTypeCount]};
            }
        }

        /// <summary>
        /// Prüft wer wen Angreifen darf.
        /// </summary>
        /// <param name="typeA">Actor der zuerst gefragt wird</param>
        /// <param name="typeB">Actor, der angegriffen werden darf</param>
        /// <returns>wenn <c>false</c>, dann nicht angreiffen</returns>
        public bool CheckForAttack(ActorType typeA, ActorType typeB)
        {
            // The cast values must lie between 0 and N-1, otherwise the array access throws.
            var rows = (int) typeA;
            var column = (int) typeB;

            return Grid2D[rows].Column[column];
        }

        public bool CheckForFriend(ActorType typeA, ActorType typeB)
        {
            var rows = (int)typeA;
            var column = (int)typeB;

            return FriendshipGrid2D[rows].Column[column];
        }
    }

    /// <summary>
    /// Wraps a row in its own serializable class, since Unity does not serialize nested arrays
    /// directly.
    /// </summary>
    [Serializable]
    public class Row
    {
        [SerializeField]
        public bool[] Column;
    }
}
