/*
 * Runs the game headless: the constructor registers the scenes and hooks the input script into the
 * engine's frame and update events, then Run boots the engine for a set time. Each frame applies
 * the script at unscaled time and records the game state whenever it changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evdarel;
using UnityEngine;

namespace Start
{
    // The host: registers the build's scenes, loads scene 0 and runs the frame loop, printing the
    // game's log and each game state change; input comes from the input script.
    public sealed class GameRun
    {
        /// <summary>
        /// Only changes are added: LEVEL, LEVEL, PAUSE, LEVEL records LEVEL, PAUSE, LEVEL.
        /// </summary>
        public readonly List<GameModel.State> States = new List<GameModel.State>();
        readonly InputScript _script;
        readonly bool _examples;

        public GameRun(InputScript script, bool examples = false)
        {
            _script = script;
            _examples = examples;
            Scenes.Register(examples);
            EngineHost.BeforeFrame += OnFrame;
            EngineHost.BeforeUpdate += _script.ApplyUi;
        }

        void OnFrame()
        {
            _script.Apply(Time.unscaledTime);
            if (_examples) Scenes.ShowExamples();
            // Frames before the game view exists record nothing.
            if (GameView.Instance == null) return;
            GameModel.State state = GameView.Instance.CurrentState;
            if (States.Count > 0 && States[States.Count - 1] == state) return;
            States.Add(state);
            Console.WriteLine("[state] " + state);
        }

        public void Run(float seconds)
        {
            EngineHost.Boot();
            EngineHost.RunSeconds(seconds);
        }
    }

    public static class Program
    {
        // dotnet run --project start [examples] [input-script] [seconds]
        public static int Main(string[] args)
        {
            bool examples = args.Length > 0 && args[0] == "examples";
            // "examples" counts only as the first argument, so the script path and seconds move up
            // one place.
            if (examples) args = args.Skip(1).ToArray();
            InputScript script = args.Length > 0 ? InputScript.Load(args[0]) : InputScript.Parse("");
            // Defaults to three seconds past the script's end, e.g. a 10 s script runs 13 s;
            // invariant culture makes "2.5" parse in any locale.
            float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : script.Length + 3f;
            new GameRun(script, examples).Run(seconds);
            return 0;
        }
    }
}
