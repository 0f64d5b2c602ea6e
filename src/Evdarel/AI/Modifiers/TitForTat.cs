/*
 * Scores how hostile recent draws have been and keeps a three-state mode (Standard, Punishment,
 * Parole). AddDraw records each draw as 1 for unfriendly or 0 for friendly, and advances the
 * Punishment and Parole counters. Recalculate then folds the history into a four-bit StackValue,
 * and it is the only place where Standard turns into Punishment. While in Parole, the 20- and
 * 100-draw thresholds are lowered, so a paroled actor trips them sooner.
 */
using System.Linq;

namespace Evdarel.AI.Modifiers
{
    public class TitForTat : IModifier
    {
        /// <summary>
        /// Starts as Standard, the enum's default value, and counter likewise starts at 0.
        /// </summary>
        private enum Mode { Standard, Punishment, Parole };

        /// <summary>
        /// These are the minimum unfriendly draws within the last 1, 3, 20 and 100 draws that set
        /// bits 0 to 3 of StackValue.
        /// </summary>
        private const int TIT_FOR_TAT_TRIGGER_N1 = 1;
        private const int TIT_FOR_TAT_TRIGGER_N3 = 2;
        private const int TIT_FOR_TAT_TRIGGER_N20 = 5;
        private const int TIT_FOR_TAT_TRIGGER_N100 = 12;

        private const int TIT_FOR_TAT_PAROLE_DRAWS = 6; // currently 'hard retaliation'
        private const int TIT_FOR_TAT_PAROLE_CLEAN_DRAWS = 12; // currently hard tolerance
        private const float TIT_FOR_TAT_PAROLE_FACTOR = 0.6f; // factor to decrease all N*s for paroled fish

        private Mode currentMode;

        private LimitedQueue<int> _history;
        private int _stackValue;
        /// <summary>
        /// Counts draws in the current Punishment or Parole stint and is reset to 0 on every mode
        /// change.
        /// </summary>
        private int counter;

        public TitForTat()
        {
            _history = new LimitedQueue<int>(100);
            _stackValue = 0;
        }

        /// <summary>
        /// Punishment ends after seven draws of any kind, because counter must exceed 6. Parole
        /// returns to Standard after the thirteenth clean draw, and a single unfriendly draw during
        /// Parole restarts Punishment from zero.
        /// </summary>
        public void AddDraw(bool unfriendly)
        {
            _history.Enqueue(unfriendly ? 1 : 0);
            if (currentMode.Equals(Mode.Punishment))
            {
                ++counter;
                if (counter > TIT_FOR_TAT_PAROLE_DRAWS)
                {
                    currentMode = Mode.Parole;
                    counter = 0;
                }
            }
            else if (currentMode.Equals(Mode.Parole))
            {
                if (!unfriendly)
                {
                    ++counter;
                    if (counter > TIT_FOR_TAT_PAROLE_CLEAN_DRAWS)
                    {
                        currentMode = Mode.Standard;
                        counter = 0;
                    }
                }
                else
                {
                    currentMode = Mode.Punishment;
                    counter = 0;
                }
            }
        }
        /// <summary>
        /// Example: if the last draw was unfriendly, 2 of the last 3 were unfriendly, and fewer
        /// than 5 of the last 20 were, value is 0b0011 = 3. Call this after AddDraw, since it reads
        /// both the history and the current mode.
        /// </summary>
        public void Recalculate()
        {
            int value = 0;
            if (UnfriendlyLast1Rounds)
            {
                value |= 0b0001;
            }
            if (UnfriendlyLast3Rounds)
            {
                value |= 0b0010;
            }
            if (UnfriendlyLast20Rounds)
            {
                value |= 0b0100;
            }
            if (UnfriendlyLast100Rounds)
            {
                value |= 0b1000;
            }

            _stackValue = value;

            // Only Standard reacts here. A nonzero value during Parole does not re-enter
            // Punishment in this method; that happens in AddDraw on the next unfriendly draw.
            if (currentMode.Equals(Mode.Standard) && value > 0)
            {
                currentMode = Mode.Punishment;
                counter = 0;
            }
        }

        private bool UnfriendlyLast1Rounds
        {
            get
            {
                return GetUnfriendlyCount(1) >= TIT_FOR_TAT_TRIGGER_N1;
            }
        }
        private bool UnfriendlyLast3Rounds
        {
            get
            {
                return GetUnfriendlyCount(3) >= TIT_FOR_TAT_TRIGGER_N3;
            }
        }
        private bool UnfriendlyLast20Rounds
        {
            get
            {
                int neededDraws = TIT_FOR_TAT_TRIGGER_N20;
                if (currentMode.Equals(Mode.Parole))
                    neededDraws = (int)(neededDraws * TIT_FOR_TAT_PAROLE_FACTOR);
                return GetUnfriendlyCount(20) >= neededDraws;
            }
        }
        private bool UnfriendlyLast100Rounds
        {
            get
            {
                int neededDraws = TIT_FOR_TAT_TRIGGER_N100;
                if (currentMode.Equals(Mode.Parole))
                    neededDraws = (int)(neededDraws * TIT_FOR_TAT_PAROLE_FACTOR);
                return GetUnfriendlyCount(100) >= neededDraws;
            }
        }

        private int GetUnfriendlyCount(int rounds)
        {
            int result = 0;
            // A history shorter than the window scores 0, so the 100-draw bit cannot be set until
            // 100 draws are held.
            if (_history.Count < rounds)
                return 0;
            for (int i = 0; i < rounds; i++)
            {
                // The count sums the last `rounds` entries in the queue's enumeration order.
                result += _history.ElementAt(_history.Count - rounds + i);
            }
            return result;
        }

        public LimitedQueue<int> History { get { return _history; } }
        public int StackValue { get { return _stackValue; } }
    }
}
