/*
 * Holds the current game state and runs two ordered handler lists around each change. ChangeState
 * calls every before-change handler with the requested state while GameState still has the old
 * value. It then records LastState, stores the new state, calls every after-change handler and
 * passes the state name to an analytics screen-hit call. The lists and the iteration cursor are
 * static and shared by all instances, and the Remove methods adjust that cursor so a handler can
 * unregister itself while it runs.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Evdarel
{
    public class GameModel : BaseModel
    {
        /// <summary>
        /// Members up to UPDATES_STACK take implicit values 0 through 20. The rest have explicit
        /// values from 25 up, leaving 21 to 24 and 28 unassigned, so adding a member before
        /// UPDATES_STACK shifts only the implicit values.
        /// </summary>
        public enum State
        {
            NONE,
            LEVEL,
            WORKSHOP,
            MAIN_MENU,
            WORKBENCH,
            OPTIONS,
            CUSTOMISATION,
            LEVEL_RISE,
            PAUSE,
            GAME_OVER,
            GAME_WON,
            SHOP,
            DIVE,
            RETURN_HOME,
            START,
            ENCYCLOPEDIA,
            CRASH_HOME,
            SPLASH_SCREEN,
            CREDITS_SCREEN,
            UPDATES_SCREEN,
            UPDATES_STACK,
            GUNSMITH_SHOP = 25,
            SCREENSHOT_SCREEN = 26,
            INSTANTEQUIPMENT_SCREEN = 27,
            IDLE_SCREEN = 29,
            SIGNUP_SCREEN = 30,
            SIGNUP_WIN_SCREEN = 31,
            INTRO_SCREEN = 32,
            MICROMISSIONS_SCREEN = 33,
            STORY_SCREEN = 34,
            USECONTROLLER_MODAL_SCREEN = 35,
            CINEMATICS_SCREEN = 36,
            ENDCREDITS_SCREEN = 37,
            PLS_SIGN_IN_SCREEN = 38,
            ZEPPELIN_HANGAR = 39,
            ZEPPELIN_LEVEL_RISE = 40,
            ZEPPELIN_GAME_OVER = 41,
            Bubblemenu = 42,

        }

        public bool IsCoOp;
        public bool IsMultiplayer;

        private static readonly LinkedList<EventHandler<EventArgs<State>>> OnBeforeGameStateChange =
            new LinkedList<EventHandler<EventArgs<State>>>();

        private static readonly LinkedList<EventHandler<EventArgs<State>>> OnGameStateChanged =
            new LinkedList<EventHandler<EventArgs<State>>>();

        /// <summary>
        /// True while ChangeState walks the before-change list and false while it walks the
        /// after-change list; the Remove methods use it to tell which list the shared cursor is in.
        /// </summary>
        private static bool _before;

        private static LinkedListNode<EventHandler<EventArgs<State>>> _currentElement;

        public static event EventHandler<EventArgs<int>> OnPlayerCountChanged;

        public GameStatusManagerView GameStatusManager { get; set; }

        public GameModel() { }

        public State GameState { get; private set; }
        public State LastState { get; private set; }

        public State StateBeforeOptions { get; set; }

        public float TimeScale { get; set; }

        public bool invincibleCheat;
        public bool MasterCheat;

        public static void AddOnBeforeGameStateChange(EventHandler<EventArgs<State>> action) { OnBeforeGameStateChange.AddLast(action); }

        public static void AddOnGameStateChanged(EventHandler<EventArgs<State>> action) { OnGameStateChanged.AddLast(action); }

        public static void RemoveOnBeforeGameStateChange(EventHandler<EventArgs<State>> action)
        {
            // If the handler being removed is the one now running, the cursor steps back to the
            // previous node so the loop's Next lands on the following handler. With handlers A, B
            // and C, B removing itself leaves the cursor on A and the loop goes on with C. If A
            // removes itself, the cursor becomes null and the loop restarts from First, which is
            // now B.
            if (_before && _currentElement != null && _currentElement.Value == action)
            {
                LinkedListNode<EventHandler<EventArgs<State>>> nextElement = _currentElement.Previous;
                OnBeforeGameStateChange.Remove(_currentElement);
                _currentElement = nextElement;
            }
            else
            {
                OnBeforeGameStateChange.Remove(action);
            }
        }

        public static void RemoveOnGameStateChanged(EventHandler<EventArgs<State>> action)
        {
            if (!_before && _currentElement != null && _currentElement.Value == action)
            {
                LinkedListNode<EventHandler<EventArgs<State>>> nextElement = _currentElement.Previous;
                OnGameStateChanged.Remove(_currentElement);
                _currentElement = nextElement;
            }
            else
            {
                OnGameStateChanged.Remove(action);
            }
        }

        public void PlayerCountChanged(int count)
        {
            if (OnPlayerCountChanged != null)
            {
                OnPlayerCountChanged(this, new EventArgs<int>(count));
            }
        }

        public void ChangeState(State newState)
        {
            _before = true;

            _currentElement = OnBeforeGameStateChange.First;

            while (_currentElement != null)
            {
                _currentElement.Value(this, newState);

                // A null cursor here means the running handler removed the first node, so
                // iteration restarts at the new head.
                _currentElement = _currentElement == null ? OnBeforeGameStateChange.First : _currentElement.Next;
            }

            // This runs even when newState equals GameState, so LastState can end up equal to the
            // current state.
            LastState = GameState;

            GameState = newState;

            _before = false;

            _currentElement = OnGameStateChanged.First;

            while (_currentElement != null)
            {
                _currentElement.Value(this, GameState);

                _currentElement = _currentElement == null ? OnGameStateChanged.First : _currentElement.Next;
            }

            CydaNix.Analytics.AnalyticsCommon.GUAScreenHit(newState.ToString());
        }
    }
}
