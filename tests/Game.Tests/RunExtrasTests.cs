using System.Collections.Generic;
using System.Linq;
using Actors.ActionAI;
using Evdarel;
using Evdarel.Data;
using Evdarel.Items;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RunExtrasTests
    {
        const string ToLevel = StartTests.ToLevel;

        static GameModel.State[] From(GameRun run, GameModel.State first) => run.States.Skip(run.States.LastIndexOf(first)).ToArray();

        // The exceptions that the game logs from here on.
        internal static List<string> Thrown()
        {
            var thrown = new List<string>();
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception) thrown.Add(message + "\n" + stack); };
            return thrown;
        }

        // Flies the plane by the stick through the nearest fish until one is caught (its worth in oil), then lets go of the stick.
        // The fish flee the plane, each roll of the level its own way: the chase takes from two seconds to several.
        static void CatchAFish()
        {
            Transform plane = GameView.Instance.LevelView.Player0.transform;
            for (float end = Time.time + 12f; GameView.Instance.GameStatusManager.CurrentOil == 0f && Time.time < end; EngineHost.Frame())
                StartTests.FlyAndAim(Object.FindObjectsOfType<FishAIView>().Select(f => f.transform.position).OrderBy(at => (at - plane.position).sqrMagnitude).First());
            StartTests.FlyAndAim(plane.position);
            Assert.True(GameView.Instance.GameStatusManager.CurrentOil > 0f);
        }

        // Runs frames until the run is in the state, for at most the seconds.
        internal static void Until(GameModel.State state, float seconds)
        {
            for (float end = Time.time + seconds; GameView.Instance.CurrentState != state && Time.time < end; ) EngineHost.Frame();
        }

        // Holds ReturnHome, steering the plane at the point (away from the portal), until the dive starts; then lets go of both.
        static void DiveHome(Vector3 towards)
        {
            Rewired.RewiredDeviceStandIn.SetAction(0, "ReturnHome", 1f);
            for (float end = Time.time + 3f; GameView.Instance.CurrentState == GameModel.State.LEVEL && Time.time < end; EngineHost.Frame())
                StartTests.FlyAndAim(towards);
            Rewired.RewiredDeviceStandIn.SetAction(0, "ReturnHome", 0f);
            StartTests.FlyAndAim(GameView.Instance.LevelView.Player0.transform.position);
        }

        [Fact]
        public void HoldingReturnHomeDivesHomeAndCommitsTheRunsOil() => Isolated.Run(() =>
        {
            List<string> thrown = Thrown();
            GameRun run = StartTests.Run(ToLevel, 10.5f);
            GameStatusManagerView status = GameView.Instance.GameStatusManager;
            int money = status.CurrentMoney;
            CatchAFish();
            // Held over a second while the plane flies on, towards the level's middle, away from the portal beside the fish.
            StartTests.FlyAndAim(new Vector3(0f, 300f, 0f));
            EconomyTests.Hold("ReturnHome", 1.5f);
            StartTests.FlyAndAim(GameView.Instance.LevelView.Player0.transform.position);
            Until(GameModel.State.RETURN_HOME, 15f);
            EngineHost.RunSeconds(1f);
            StartTests.Click("ButtonWorkshop");
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.DIVE, GameModel.State.RETURN_HOME, GameModel.State.WORKSHOP }, From(run, GameModel.State.LEVEL));
            Assert.Equal(0f, status.CurrentOil);
            Assert.True(status.CurrentMoney > money);
            Assert.Empty(thrown);
        });

        // A second run home in the same start is saved as the first: its oil committed, its finds merged.
        [Fact]
        public void TwoReturnsHomeInOneStartAreBothSaved() => Isolated.Run(() =>
        {
            List<string> thrown = Thrown();
            GameRun run = StartTests.Run(ToLevel, 10.5f);
            GameStatusManagerView status = GameView.Instance.GameStatusManager;
            Vector3 launch = GameView.Instance.LevelView.Player0.transform.position;
            for (int i = 0; i < 2; i++)
            {
                int money = status.CurrentMoney, known = Evdarel.Data.Encyclopedia.Instance.GlobalList.Count;
                // A fish caught in flight: its oil, and its entry among the run's finds.
                CatchAFish();
                DiveHome(launch);
                Until(GameModel.State.RETURN_HOME, 12f);
                EngineHost.RunSeconds(1f);
                StartTests.Click("ButtonWorkshop");
                Assert.True(status.CurrentMoney > money);
                Assert.True(Evdarel.Data.Encyclopedia.Instance.GlobalList.Count > known);
                if (i > 0) break;
                StartTests.Click("ButtonStartHangar");
                StartTests.Click("ButtonStartLevel");
                Until(GameModel.State.LEVEL, 6f);
            }
            Assert.Equal(2, run.States.Count(s => s == GameModel.State.RETURN_HOME));
            Assert.Equal(GameModel.State.WORKSHOP, GameView.Instance.CurrentState);
            Assert.Empty(thrown);
        });

        [Fact]
        public void LosingAllHealthCrashesHome() => Isolated.Run(() =>
        {
            var errors = new List<string>();
            Application.logMessageReceived += (message, stack, type) => { if (type != LogType.Log && type != LogType.Warning) errors.Add(message); };
            GameRun run = StartTests.Run(ToLevel, 10.5f);
            StartTests.ShotDown();
            // The HUD stays up through the fall.
            EngineHost.RunSeconds(1f);
            Assert.Equal(GameModel.State.DIVE, GameView.Instance.CurrentState);
            Assert.True(Object.FindObjectOfType<GameScreen>().gameObject.activeInHierarchy);
            Until(GameModel.State.CRASH_HOME, 10f);
            EngineHost.RunSeconds(1f);
            StartTests.Click("ButtonWorkshop");
            Assert.DoesNotContain(errors, e => e.Contains("Coroutine") || e.Contains("Exception"));
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.DIVE, GameModel.State.CRASH_HOME, GameModel.State.WORKSHOP }, From(run, GameModel.State.LEVEL));
        });

        // A hit that shoots the plane down rumbles the pad on through the fall; the crash home stops both of its motors.
        [Fact]
        public void TheCrashHomeStopsThePadsRumbleOnBothMotors() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel + "7.5 pad connect Xbox_One", 12.5f);
            Rewired.Joystick pad = Rewired.ReInput.controllers.Joysticks.Single();
            PlayerView plane = GameView.Instance.LevelView.Player0;
            plane.GotAttackedBy(null, plane.CurrentHealth);
            EngineHost.RunSeconds(1f);
            Assert.True(pad.vibrationRightMotor > 0f);
            Until(GameModel.State.CRASH_HOME, 10f);
            EngineHost.Frame();
            Assert.Equal((GameModel.State.CRASH_HOME, 0f, 0f), (GameView.Instance.CurrentState, pad.vibrationLeftMotor, pad.vibrationRightMotor));
        });

        [Fact]
        public void QuittingFromThePauseScreenThrowsTheRunAway() => Isolated.Run(() =>
        {
            List<string> thrown = Thrown();
            // Paused once a fish is caught; the script's clicks end the run in the frame's UI phase, as a player's.
            GameRun run = StartTests.Run(ToLevel + "23 click ButtonStartMainMenu\n24 click button2\n25 click ButtonShowOptions\n26 press UICancel", 10.5f);
            GameStatusManagerView status = GameView.Instance.GameStatusManager;
            int money = status.CurrentMoney;
            CatchAFish();
            EconomyTests.Hold("Pause", 0.01f);
            EngineHost.RunSeconds(26.5f - Time.unscaledTime);
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.PAUSE, GameModel.State.MAIN_MENU, GameModel.State.OPTIONS, GameModel.State.MAIN_MENU }, From(run, GameModel.State.LEVEL));
            Assert.Equal(0f, status.CurrentOil);
            Assert.Equal(money, status.CurrentMoney);
            Assert.Empty(thrown);
        });
    
        [Fact]
        public void FlyingIntoTheOpenPortalRisesToLayerTwo() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel, 11f);
            LevelView level = GameView.Instance.LevelView;
            Vector3 portal = Object.FindObjectOfType<PortalManagerView>().transform.position;
            for (int i = 0; i < 1200 && GameView.Instance.CurrentState == GameModel.State.LEVEL; i++)
            {
                StartTests.FlyAndAim(portal);
                EngineHost.Frame();
            }
            EngineHost.RunSeconds(8f);
            Assert.Equal(new[] { GameModel.State.LEVEL_RISE, GameModel.State.LEVEL, GameModel.State.LEVEL_RISE, GameModel.State.LEVEL }, From(run, GameModel.State.CUSTOMISATION).Skip(1));
            Assert.Equal(2, level.CurrentLayer);
            Assert.Equal(600f, level.Player0.transform.position.y, 1);
            Assert.Equal(PlayerSettings.LEVEL_SETRADIUS[1], level.LevelBounds);
        });
    
        [Fact]
        public void ABoostEngineMultipliesCollisionDamageForTheBoostOnly() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToLevelWith(("ShiftEngineLeft", (int)EngineItemModel.SpecialAbility.BOOST)) + "11 press SpecialAbility 0.2", 10.5f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            float damage = player.DealingCollisionDamage;
            EngineHost.RunSeconds(1f);
            Assert.Equal(damage * 5f, player.DealingCollisionDamage);
            EngineHost.RunSeconds(9f);
            Assert.Equal(damage, player.DealingCollisionDamage);
        });
    
        [Fact]
        public void ARageEngineMakesThePlaneTakeHalfAgainTheDamageWhileItLasts() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToLevelWith(("ShiftEngineLeft", (int)EngineItemModel.SpecialAbility.RAGE)), 10.5f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            // The pirate by the launch fires at the plane: a shot of its before the rage, and one while it lasts.
            ISkyActorView pirate = Object.FindObjectsOfType<AISkyActor>().Single(a => a.name.StartsWith("EN_Pirate"));
            float ShotByThePirate()
            {
                for (float health = player.Health, end = Time.time + 5f; Time.time < end; health = player.Health)
                {
                    EngineHost.Frame();
                    if (player.Health < health && player.GetLastAttacker() == pirate) return health - player.Health;
                }
                return 0f;
            }
            float shot = ShotByThePirate();
            Assert.True(shot > 0f);
            EconomyTests.Hold("SpecialAbility", 0.2f);
            Assert.Equal(shot * 1.5f, ShotByThePirate(), 3);
        });

        [Fact]
        public void ThePortalClosesWhileAHostileIsNearAndOpensWhenTheAreaIsClear() => Isolated.Run(() =>
        {
            // The pirate, shot at, turns on the plane and follows it: drawn near the portal it closes it; shot at again it goes, the
            // area clears and the portal opens.
            StartTests.Run(ToLevel, 10.5f);
            PortalManagerView portal = Object.FindObjectOfType<PortalManagerView>();
            AISkyActor pirate = Object.FindObjectsOfType<AISkyActor>().Single(a => a.name.StartsWith("EN_Pirate"));
            Assert.True(portal.PortalCollider.enabled);
            Rewired.RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            for (int i = 0; i < 600 && !pirate.IsHostile; i++)
            {
                StartTests.FlyAndAim(pirate.transform.position);
                EngineHost.Frame();
            }
            Rewired.RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 0f);
            Assert.True(pirate.IsHostile);
            // The plane circles a point off the portal (out of its reach), kept 60 degrees round from the pirate's side: the pirate,
            // following the plane at its distance and in its sight, closes in on the portal.
            Vector3 gate = portal.transform.position;
            for (int i = 0; i < 900 && portal.PortalCollider.enabled; i++)
            {
                StartTests.FlyAndAim(gate + Quaternion.Euler(0f, 60f, 0f) * (pirate.transform.position - gate).normalized * 50f);
                EngineHost.Frame();
            }
            Assert.False(portal.PortalCollider.enabled);
            // Shot at again, the pirate falls or dives away (low on health), and the area clears.
            Rewired.RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            for (int i = 0; i < 900 && !portal.PortalCollider.enabled; i++)
            {
                StartTests.FlyAndAim(pirate.transform.position);
                EngineHost.Frame();
            }
            Rewired.RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 0f);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            Assert.True(portal.PortalCollider.enabled);
        });

        [Fact]
        public void TheRunsTimeLimitForcesTheDive() => Isolated.Run(() =>
        {
            // ExhibitionMode, switched by the pad sequence at the main menu once the options' code opened the cheat panel, ends
            // a run by a dive after its 300 s; the plane circles and fires now and then, as a player at the fair who is not idle.
            string fly = "13.5 press MoveHorizontal 320 0.3\n" + string.Concat(Enumerable.Range(1, 5).Select(m => $"{13 + 60 * m} press ShootWeapon 1\n"));
            GameRun run = StartTests.Run(StartTests.ToMainMenu + "5 click ButtonShowOptions\n5.5 type CheatInput DevMasterCode\n6 click CheckCheat\n6.5 click OptionsScreen/ButtonBack\n" +
                "7 press DPadUp\n7.2 press DPadUp\n7.4 press DPadDown\n7.6 press DPadDown\n8 click ButtonStartLevel\n9 click ButtonStartHangar\n10 click ButtonStartLevel\n" + fly, 9f);
            Assert.Equal("ExhibitionMode", GameModeSettings.Current.name);
            // The circle crosses the gate race's start: the clock starts over as the mission's screen gives way to the level.
            float level = 0f, dive = 0f;
            GameModel.AddOnGameStateChanged((sender, e) => { if (e.Value == GameModel.State.LEVEL) level = Time.time; else if (e.Value == GameModel.State.DIVE) dive = Time.time; });
            Until(GameModel.State.DIVE, 320f);
            EngineHost.Frame();
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.DIVE }, From(run, GameModel.State.LEVEL).Take(2));
            Assert.Equal(300f, dive - level, 0);
        });

        // The crash screen rolls each fitted part (by the seed's draws): a part it loses is marked and taken, and the
        // starter fitted in its place; a starting part lost stays fitted (one of the three starting guns, in a gun's slot),
        // and one the plane owns once is kept whatever its roll. Launched, the plane flies on to 10.6 s before it circles: shot
        // down then, its crash's rolls lose a part.
        [Fact]
        public void ACrashLosesPartsByTheirRollsAndFitsTheStartersInTheirPlace() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(StartTests.ToLevelWith(("ShiftPrimaryWeaponLeft", 3), ("ShiftEngineLeft", 1), ("ShiftChassiLeft", 1)), 12.6f);
            GameStatusManagerView status = GameView.Instance.GameStatusManager;
            Inventory inventory = GameView.Instance.Inventory;
            GameModeData mode = GameModeSettings.Current;
            string[] Fitted() => new[] { status.CurrentMainWeapon, status.CurrentAlternateWeapon, status.CurrentEngine, status.CurrentChassis, status.CurrentWings };
            string[] fitted = Fitted(), starters = { mode.Start_Primary_Weapon, mode.Start_Alternate_Weapon, mode.Start_Engine, mode.Start_Chassis, mode.Start_Wings };
            string[] guns = { mode.Start_Primary_Weapon, mode.Start_Alternate_Weapon, mode.Start_Secondary_Weapon };
            bool[] starter = fitted.Select((id, i) => i < 2 ? guns.Contains(id) : id == starters[i]).ToArray();
            int[] owned = fitted.Select(id => inventory.NumItemsOwned(id, ItemModel.ItemType.Item)).ToArray();
            Assert.Equal(new[] { false, true, false, false, true }, fitted.Select((id, i) => id == starters[i]));
            StartTests.ShotDown();
            Until(GameModel.State.CRASH_HOME, 15f);
            EngineHost.RunSeconds(1f);
            Assert.Equal(GameModel.State.CRASH_HOME, run.States.Last());
            CrashLostPartsStatsPanel panel = Object.FindObjectOfType<CrashLostPartsStatsPanel>(true);
            bool[] lost = new[] { panel.PrimaryWeaponImg, panel.AlternateWeaponImg, panel.EngineImg, panel.ChassisImg, panel.WingsImg }.Select(img => img.transform.GetChild(0).gameObject.activeSelf).ToArray();
            Assert.Contains(true, lost);
            for (int i = 0; i < lost.Length; i++)
            {
                Assert.Equal(lost[i] && !starter[i] ? starters[i] : fitted[i], Fitted()[i]);
                Assert.Equal(owned[i] - (lost[i] ? 1 : 0), inventory.NumItemsOwned(fitted[i], ItemModel.ItemType.Item));
                if (owned[i] == 1 && starter[i]) Assert.False(lost[i]);
            }
        });

        [Fact]
        public void MissingTheIslandInACrashIsGameOverAndTheHangarStartsAfresh() => Isolated.Run(() =>
        {
            // A gun fitted in the hangar; circled over the home island until low, then round the layer's centre, so that it is shot
            // down heading along the round and falls beside the home island.
            GameRun run = StartTests.Run(StartTests.ToLevelWith(("ShiftPrimaryWeaponLeft", 3)), 10.5f);
            GameStatusManagerView status = GameView.Instance.GameStatusManager;
            Assert.NotEqual(GameModeSettings.Current.Start_Primary_Weapon, status.CurrentMainWeapon);
            PlayerView player = GameView.Instance.LevelView.Player0;
            while (GameView.Instance.CurrentState == GameModel.State.LEVEL && player.CurrentHealth > 0.2f * player.MaxHealth) StartTests.ShotDown(0.2f);
            // The island lies below the layer's centre.
            for (float end = Time.time + 60f; GameView.Instance.CurrentState == GameModel.State.LEVEL && Time.time < end; EngineHost.Frame())
                StartTests.FlyAndAim(player.transform.position + Vector3.Cross(player.transform.position, Vector3.up));
            Until(GameModel.State.GAME_OVER, 25f);
            EngineHost.RunSeconds(1f);
            StartTests.Click("ButtonStartHangar");
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.DIVE, GameModel.State.GAME_OVER, GameModel.State.CUSTOMISATION }, From(run, GameModel.State.LEVEL));
            Assert.Equal(GameModeSettings.Current.Start_Primary_Weapon, status.CurrentMainWeapon);
        });

        [Fact]
        public void ARockOnTheWayDownSlowsTheDiveAndDropsTheLastCargoShownAsLostAtHome() => Isolated.Run(() =>
        {
            // The cargo: the material that the level's turret drops, shot down and its drop flown into.
            StartTests.Run(ToLevel, 10.5f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            Vector3 launch = player.transform.position;
            EconomyTests.ShootDown("EN_Turret");
            DiveHome(launch);
            Assert.Equal(GameModel.State.DIVE, GameView.Instance.CurrentState);
            Transform rocks = GameView.Instance.LevelView.DiveManager.islandParent.Find("Rocks");
            float speed = 0f;
            while (rocks.gameObject.activeSelf && GameView.Instance.CurrentState == GameModel.State.DIVE)
            {
                speed = player.Movement.DiveSpeed;
                EngineHost.Frame();
            }
            Assert.True(player.Movement.DiveSpeed < speed);
            Assert.False(rocks.gameObject.activeSelf);
            EngineHost.RunSeconds(8f);
            Assert.Equal(GameModel.State.RETURN_HOME, GameView.Instance.CurrentState);
            // The seed's draws drop the cargo, the last taken first; the home screen counts what went.
            Assert.NotEmpty(LostCargoTracker.LostItems);
            Transform lost = Object.FindObjectOfType<ReturnHomeScreen>().craftableStatsPanel.Pipes.transform;
            Assert.Equal("CR_Tube", lost.name);
            Assert.Equal(LostCargoTracker.LostItems.Count(i => i == "CR_Tube").ToString(), lost.GetComponentInChildren<UnityEngine.UI.Text>().text);
        });
    }
}
