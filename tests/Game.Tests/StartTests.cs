using System.Linq;
using Evdarel;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        // Input scripts to the main menu, the workshop and a launched run (LEVEL at about 10 s).
        public const string ToMainMenu = "3 key Space\n4 press UISubmit\n";
        public const string ToWorkshop = ToMainMenu + "5 click ButtonStartLevel\n";
        public const string ToLevel = ToWorkshop + "6 click ButtonStartHangar\n7 click ButtonStartLevel\n";

        // To a launched run with parts fitted in the hangar: each shift button clicked the given times (the catalogue's next part each).
        public static string ToLevelWith(params (string shift, int times)[] clicks) =>
            ToWorkshop + "6 click ButtonStartHangar\n" + string.Concat(clicks.SelectMany(c => Enumerable.Repeat("6.5 click " + c.shift + "\n", c.times))) + "7 click ButtonStartLevel\n";

        // The player prefs a start finds: a new player's (none), one who has done the in-game tutorial that a
        // new player's first launch shows, and a returning player's, who has also seen the story that the first
        // launch after the tutorial shows.
        public const string NewPlayer = "", TutorialDone = "i\tingametutorial\t1\n", ReturningPlayer = TutorialDone + "i\tPPKEY_CHERRYBLOSSOM_STORY\t1\n";

        static PlayerView Player => GameView.Instance.LevelView.Player0;

        // Puts the flying plane at the point.
        public static void Place(Vector3 at) => Player.GetComponent<Rigidbody>().position = Player.transform.position = at;

        // Keeps the flying plane about the point: set back there each tenth of a second.
        public static void HoldAt(Vector3 at, float seconds)
        {
            for (float t = 0f; t < seconds - 0.05f; t += 0.1f)
            {
                Place(at);
                EngineHost.RunSeconds(0.1f);
            }
        }

        // Steers the plane and its guns at the point by both sticks.
        public static void FlyAndAim(Vector3 at)
        {
            Vector3 d = (at - Player.transform.position).normalized;
            foreach (string axis in new[] { "Move", "Aim" })
            {
                Rewired.RewiredDeviceStandIn.SetAction(0, axis + "Horizontal", d.x);
                Rewired.RewiredDeviceStandIn.SetAction(0, axis + "Vertical", d.z);
            }
        }

        // Circles the plane by both sticks 60 units about the layer's middle, over the home island (a plane shot down there
        // crashes home), until the run leaves the level (the plane shot down by the pirates' fire and rams; a micro mission's
        // screen keeps it flying) or the seconds pass.
        public static void ShotDown(float seconds = 120f)
        {
            for (float end = Time.time + seconds; GameView.Instance.CurrentState is GameModel.State.LEVEL or GameModel.State.MICROMISSIONS_SCREEN && Time.time < end; EngineHost.Frame())
            {
                Vector3 p = Vector3.ProjectOnPlane(Player.transform.position, Vector3.up);
                FlyAndAim(Player.transform.position + Vector3.Cross(p, Vector3.up).normalized * 60f + p.normalized * (60f - p.magnitude));
            }
            FlyAndAim(Player.transform.position);
        }

        // A click on the shown button of that name, as the script's click.
        public static void Click(string name)
        {
            GameObject target = Object.FindObjectsOfType<UnityEngine.UI.Selectable>().Single(s => s.name == name && s.gameObject.activeInHierarchy).gameObject;
            // Sent in the frame's UI phase, after its starts and physics steps, as the EventSystem sends a player's click.
            System.Action click = () => UnityEngine.EventSystems.ExecuteEvents.Execute(target, new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current), UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
            EngineHost.BeforeUpdate += click;
            EngineHost.Frame();
            EngineHost.BeforeUpdate -= click;
            EngineHost.Frame();
        }

        // Boots the start's scenes (with the given data folder, kept between starts, holding the given prefs
        // when it has none yet) and runs the input script.
        public static GameRun Run(string script, float seconds, string dataFolder = null, string prefs = ReturningPlayer)
        {
            if (dataFolder != null) EngineHost.PersistentDataPath = dataFolder;
            string file = System.IO.Path.Combine(Application.persistentDataPath, "playerprefs.txt");
            if (prefs != NewPlayer && !System.IO.File.Exists(file))
            {
                System.IO.Directory.CreateDirectory(Application.persistentDataPath);
                System.IO.File.WriteAllText(file, prefs);
            }
            // The engine seeds its Random by the clock: each test's start draws from one seed.
            Random.InitState(1);
            // The game's own generator, made when the game starts, takes one seed too.
            bool seeded = false;
            EngineHost.BeforeFrame += () =>
            {
                if (seeded || GameView.Instance == null) return;
                seeded = true;
                CydaNix.Util.RealRandom.rnd = CydaNix.Util.RealRandom.GetNewRandomGen(1);
            };
            var run = new GameRun(InputScript.Parse(script));
            run.Run(seconds);
            return run;
        }

        [Fact]
        public void BootsThroughTheLoaderAndPressesThroughTheMenus() => Isolated.Run(() =>
        {
            GameRun run = Run(ToWorkshop, 6f);
            Assert.Equal(new[] { GameModel.State.SPLASH_SCREEN, GameModel.State.START, GameModel.State.MAIN_MENU, GameModel.State.WORKSHOP }, run.States);
        });

        [Fact]
        public void SplashWaitsItsMinimumTimeBeforeAKeyStartsTheGame() => Isolated.Run(() =>
        {
            GameRun run = Run("1 key Space", 2.5f);
            Assert.Equal(new[] { GameModel.State.SPLASH_SCREEN }, run.States);
        });
    }
}
