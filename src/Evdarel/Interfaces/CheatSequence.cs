/*
 * Watches button presses from Rewired player 0 and matches them against the configured action
 * sequences, invoking a cheat's event once its whole sequence has been pressed in order. AnyInput
 * handles each press: getSequenceFromEnterAction narrows the candidates, getExpectedInput advances
 * or completes them, and ClearCheatSequence resets the shared state in possibleSequences,
 * expectedInputs and currentSequenceIndex. The input delegate is registered only between OnEnable
 * and OnDisable, and only if Rewired was ready when the component was enabled.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.Events;

namespace Evdarel.Interfaces
{
    public class CheatSequence : MonoBehaviour
    {
        private Player player;
        private int PlayerID = 0;

        public List<SequenceCheat> Cheats;

        /// <summary>
        /// Cheats still consistent with the presses so far; null or empty means no sequence is in
        /// progress.
        /// </summary>
        private List<SequenceCheat> possibleSequences;
        private List<int> expectedInputs;
        /// <summary>
        /// Position in each ActionSequence that the next press is compared against.
        /// </summary>
        private int currentSequenceIndex;


        /// <summary>
        /// Action names skipped before the button-down test, so scroll and mouse look movement
        /// never reaches the sequence logic.
        /// </summary>
        private List<string> anyInputIgnore;

        private void Awake()
        {
            anyInputIgnore = new List<string>();
            anyInputIgnore.Add("ScrollVertical");
            anyInputIgnore.Add("MouseLookX");
            anyInputIgnore.Add("MouseLookY");
        }

        public void OnEnable()
        {
            // When Rewired is not ready, no delegate is added and player stays null, which
            // OnDisable checks for.
            if (ReInput.isReady == false)
            {
                return;
            }

            player = ReInput.players.GetPlayer(PlayerID);

            player.AddInputEventDelegate(AnyInput, UpdateLoopType.Update);
        }

        public void OnDisable()
        {
            if (player == null)
            {
                return;
            }

            player.RemoveInputEventDelegate(AnyInput, UpdateLoopType.Update);
        }

        /// <summary>
        /// Collects each candidate's action at currentSequenceIndex while that index is before its
        /// last entry; reaching the last index fires the first candidate's cheat and resets.
        /// Example with sequence [A,B,C]: the presses of A and B run at index 0 and 1, both below
        /// 2, and return a non-empty list, so AnyInput advances the index; the press of C runs at
        /// index 2, fires the cheat and returns an empty list.
        /// </summary>
        private List<int> getExpectedInput(SequenceCheat[] possibleSC, int ca)
        {
            List<int> result = new List<int>();

            if (possibleSC.Length > 0)
            {
                foreach (SequenceCheat sc in possibleSC)
                {
                    if (currentSequenceIndex < sc.ActionSequence.Count - 1)
                    {
                        result.Add(sc.ActionSequence[currentSequenceIndex]);
                    }
                    else
                    {
                        possibleSequences.First().ActivateCheat();
                        ClearCheatSequence();
                    }
                }
            }

            return result;
        }

        void ClearCheatSequence()
        {
            currentSequenceIndex = 0;
            possibleSequences.Clear();
            if (possibleSequences != null) possibleSequences.Clear();
            if (expectedInputs != null) expectedInputs.Clear();
        }

        private void AnyInput(InputActionEventData data)
        {
            // Only the button-down edge counts, so holding a button does not repeat it.
            if (anyInputIgnore.Contains(data.actionName) == false && data.GetButtonDown())
            {
                InputAction inputAction = ReInput.mapping.GetAction(data.actionId);
                // Presses of actions outside category id 3 are ignored without touching the
                // sequence state.
                if (inputAction.categoryId != 3)
                {
                    return;
                }

                int actionId = data.actionId;

                possibleSequences = getSequenceFromEnterAction(actionId);

                if (possibleSequences.Count > 0)
                {
                    SequenceCheat[] possibleSC = possibleSequences.ToArray();
                    expectedInputs = getExpectedInput(possibleSC, actionId);

                    if (expectedInputs.Count > 0)
                    {
                        currentSequenceIndex++;
                    }
                    else
                    {
                        // Reached after a completed cheat, whose state has already been cleared.
                        ClearCheatSequence();
                    }
                }
                else
                {
                    // A press matching no candidate drops the whole sequence; that press is not
                    // retried as a new enter action.
                    ClearCheatSequence();
                }
            }
        }

        List<SequenceCheat> getSequenceFromEnterAction(int ca)
        {
            List<SequenceCheat> result = new List<SequenceCheat>();

            // With no sequence in progress, candidates are cheats whose first action equals the
            // press; otherwise the current candidates are filtered by their action at
            // currentSequenceIndex.
            if (possibleSequences == null || possibleSequences.Count <= 0)
            {
                result = Cheats.Where(c => c.EnterAction.Equals(ca)).ToList();
            }
            else
            {
                result = possibleSequences.Where(c => c.ActionSequence[currentSequenceIndex].Equals(ca)).ToList();
            }

            return result;
        }
    }

    [System.Serializable]
    public class SequenceCheat
    {
        public string Lable = "Unknown Cheat";
        public UnityEvent OnCheatEntered;
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        public List<int> ActionSequence;

        /// <summary>
        /// Both properties index into ActionSequence and need at least one entry.
        /// </summary>
        public int EnterAction => ActionSequence[0];
        public int ExitAction => ActionSequence[ActionSequence.Count - 1];

        public KeyCode KeyboardKey;

        public void ActivateCheat()
        {
            if (OnCheatEntered != null) OnCheatEntered.Invoke();
        }
    }
}
