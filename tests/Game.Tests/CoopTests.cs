using System.Collections.Generic;
using System.Linq;
using Evdarel;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class CoopTests
    {
        // To the zeppelin hangar; players 0 and 1 join (Submit) and player 0 launches (PauseGame): LEVEL at about 10 s.
        const string ToHangar = StartTests.ToMainMenu + "5 click ButtonStarCoOp\n";
        const string ToZeppelin = ToHangar + "6 press Submit\n6.5 press 1 Submit\n7 press PauseGame\n";

        static GameModel.State[] From(GameRun run, GameModel.State first) => run.States.Skip(run.States.IndexOf(first)).ToArray();

        [Fact]
        public void TwoPlayersJoinInTheHangarAndLaunchTheZeppelin() => Isolated.Run(() =>
        {
            // The radar that the HUD brings up with the zeppelin finds its hyper fuels without a fault.
            List<string> thrown = RunExtrasTests.Thrown();
            GameRun run = StartTests.Run(ToZeppelin, 12f);
            Assert.Empty(thrown);
            Assert.Equal(new[] { GameModel.State.ZEPPELIN_HANGAR, GameModel.State.ZEPPELIN_LEVEL_RISE, GameModel.State.LEVEL }, From(run, GameModel.State.ZEPPELIN_HANGAR));
            var crew = ZeppelinCoopPlayerManager.Instance.ZeppelinPlayers;
            Assert.Equal(new[] { true, true, false, false }, crew.Select(p => p.HasJoined));
            Assert.All(crew.Take(2), p => Assert.True(p.IsAtStation && p.InputRegistered));
            PlayerCoopView zeppelin = GameView.Instance.LevelView.PlayerCoop;
            Assert.Same(crew[1].MyEmptyStation, zeppelin.EmptyStationP2);
            Assert.Equal(300f, zeppelin.transform.position.y, 1);
        });

        [Fact]
        public void OneSteersAtTheRudderWhileTheOtherFiresTheTurretAtAWave() => Isolated.Run(() =>
        {
            // Player 0 points up to the rudder and gets in, player 1 right to the left turret; then 0 steers and 1 aims and fires.
            StartTests.Run(ToZeppelin + "11 press StickY 0.3\n11.5 press Submit\n11 press 1 StickX 0.3\n11.5 press 1 Submit\n13 press StickX 1\n13 press 1 Interact 1\n13 press 1 StickX 1 0.906\n13 press 1 StickY 1 -0.42", 12.9f);
            PlayerCoopView zeppelin = GameView.Instance.LevelView.PlayerCoop;
            Assert.Equal(1, zeppelin.LeftTurretStation.CurrentPlayer.PlayerID);
            Assert.Equal(0, zeppelin.RudderStation.CurrentPlayer.PlayerID);
            Quaternion heading = zeppelin.transform.rotation;
            int shots = Object.FindObjectsOfType<StandardShotView>().Length;
            EngineHost.RunSeconds(1f);
            Assert.NotEqual(heading, zeppelin.transform.rotation);
            Assert.True(Object.FindObjectsOfType<StandardShotView>().Length > shots);
            // Player 1's stick, held right and a little down, keeps the turret aimed along it: +z and a little +x.
            Assert.True(Vector3.Angle(new Vector3(0.42f, 0f, 0.906f), ((TurretStation)zeppelin.LeftTurretStation).WeaponView.Transform.forward) < 1f);
            EngineHost.RunSeconds(3f);
            Assert.Equal(3, Object.FindObjectsOfType<Collider>().Count(c => c.name.StartsWith("WaveDrone")));
        });
        [Fact]
        public void TheStationsGaugesFollowTheirStationsUnturnedAsTheZeppelinTurns() => Isolated.Run(() =>
        {
            StartTests.Run(ToZeppelin + "11 press StickY 0.3\n11.5 press Submit\n12 press StickX 2", 12f);
            PlayerCoopView zeppelin = GameView.Instance.LevelView.PlayerCoop;
            DecoupleAndFollow[] gauges = Object.FindObjectsOfType<DecoupleAndFollow>(true);
            Assert.Equal(new[] { "EngineCanvas", "RudderCanvas", "SmartBombCanvas" }, gauges.Select(g => g.name).OrderBy(n => n));
            Quaternion[] level = gauges.Select(g => g.transform.rotation).ToArray();
            Quaternion heading = zeppelin.transform.rotation;
            EngineHost.RunSeconds(1.5f);
            Assert.NotEqual(heading, zeppelin.transform.rotation);
            Assert.All(gauges, g => Assert.Null(g.transform.parent));
            Assert.Equal(level, gauges.Select(g => g.transform.rotation));
            Assert.True(Vector3.Distance(zeppelin.RudderStation.transform.position, gauges.Single(g => g.name == "RudderCanvas").transform.position) < 1f);
        });

        [Fact]
        public void APlayerWhoseControllerDropsOutLeavesTheCrew() => Isolated.Run(() =>
        {
            StartTests.Run(ToZeppelin, 11f);
            Rewired.RewiredDeviceStandIn.ConnectJoystick();
            Rewired.Joystick second = Rewired.RewiredDeviceStandIn.ConnectJoystick();
            var crew = ZeppelinCoopPlayerManager.Instance.ZeppelinPlayers;
            PlayerCoopView zeppelin = GameView.Instance.LevelView.PlayerCoop;
            Assert.Same(crew[1], zeppelin.EmptyStationP2.CurrentPlayer);
            Rewired.RewiredDeviceStandIn.DisconnectJoystick(second);
            Assert.False(crew[1].HasJoined || crew[1].InputRegistered || crew[1].IsAtStation);
            Assert.Null(zeppelin.EmptyStationP2.CurrentPlayer);
            Assert.False(GameScreen.Instance.P2Panel.gameObject.activeSelf);
            Assert.True(crew[0].HasJoined && crew[0].IsAtStation);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
        });

        [Fact]
        public void TheZeppelinsDestructionEndsInZeppelinGameOver() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToZeppelin, 11f);
            PlayerCoopView zeppelin = GameView.Instance.LevelView.PlayerCoop;
            // The waves' drones close in and fire at the zeppelin until it breaks apart.
            for (int i = 0; i < 180 && GameView.Instance.CurrentState == GameModel.State.LEVEL; i++) EngineHost.RunSeconds(1f);
            Assert.True(zeppelin == null || zeppelin.CurrentHealth <= 0f);
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.ZEPPELIN_GAME_OVER }, From(run, GameModel.State.LEVEL));
            // The game-over screen shows, and its button leads back to the main menu.
            ExecuteEvents.Execute(Object.FindObjectOfType<GameOverScreen>().transform.Find("ButtonStartMainMenu").gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(GameModel.State.MAIN_MENU, run.States.Last());
            Assert.Null(GameView.Instance.LevelView);
            Assert.False(GameObject.Find(GameModeSettings.Current.LevelPrefix + 1).transform.Find("WaveCoopSpawner").gameObject.activeSelf);
        });

        [Fact]
        public void ASecondPlayerJoinsASinglePlayerRunInArcadeMode() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToLevel + "11 press 1 Submit", 10.9f);
            LevelView level = GameView.Instance.LevelView;
            Assert.Null(level.Player1);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(PlayerStyleEnum.ARCADE_COOP, GameView.Instance.Style.CurrentPlayerStyle);
            Assert.NotNull(level.Player1);
            Assert.NotSame(level.Player0, level.Player1);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            // Player 0's health, worn down by the level's enemies, still shows on the HUD as in a single-player run.
            float health = level.Player0.Health;
            for (int i = 0; i < 40 && level.Player0.Health == health; i++) EngineHost.RunSeconds(0.25f);
            Assert.True(level.Player0.Health < health);
            Assert.Equal(Mathf.RoundToInt(level.Player0.Health).ToString(), GameScreen.Instance.healthText.text);
        });
        [Fact]
        public void TheArcadeSecondPlayersPlaneGoesWithTheRunItJoined() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToLevel + "11 press 1 Submit", 11.5f);
            PlayerView second = GameView.Instance.LevelView.Player1;
            Assert.NotNull(second);
            EconomyTests.Hold("ReturnHome", 1.5f);
            RunExtrasTests.Until(GameModel.State.RETURN_HOME, 12f);
            EngineHost.Frame();
            Assert.Equal(GameModel.State.RETURN_HOME, GameView.Instance.CurrentState);
            Assert.True(second == null);
            Assert.Empty(Object.FindObjectsOfType<PlayerView>());
        });
        [Fact]
        public void AfterAnArcadeRunTheNextRunsPortalRaisesTheLayerOnce() => Isolated.Run(() =>
        {
            // The second player joins, the run dives home, and the next run's plane flies into the portal to layer 2.
            StartTests.Run(StartTests.ToLevel + "11 press 1 Submit\n12 press ReturnHome 1.5\n23 click ButtonWorkshop\n24 click ButtonStartHangar\n25 click ButtonStartLevel", 30f);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            var layers = new List<int>();
            LevelModel.OnLevelChanged += (sender, e) => layers.Add(e.Value);
            StartTests.Place(new Vector3(-150f, 300f, -25f));
            EngineHost.RunSeconds(3f);
            Assert.Equal(new[] { 2 }, layers);
            Assert.Equal(2, GameView.Instance.LevelView.CurrentLayer);
        });
        [Fact]
        public void InTheExhibitionModeTheTimeLimitStartsTheZeppelinsClockOverWithoutAFault() => Isolated.Run(() =>
        {
            // ExhibitionMode by the cheat panel's pad sequence at the main menu, the zeppelin kept whole by its invincibility
            // sequence in the level, and a press each minute so that the crew is not idle; the dive level takes only the
            // single-player plane, so the zeppelin flies on as its clock starts over.
            List<string> thrown = RunExtrasTests.Thrown();
            GameRun run = StartTests.Run(StartTests.ToMainMenu + "5 click ButtonShowOptions\n5.5 type CheatInput DevMasterCode\n6 click CheckCheat\n6.5 click OptionsScreen/ButtonBack\n" +
                "7 press DPadUp\n7.2 press DPadUp\n7.4 press DPadDown\n7.6 press DPadDown\n8 click ButtonStarCoOp\n9 press Submit\n9.5 press 1 Submit\n10 press PauseGame\n" +
                "14 press DPadLeft\n14.2 press DPadRight\n14.4 press DPadLeft\n14.6 press DPadRight\n" + string.Concat(Enumerable.Range(1, 5).Select(m => $"{13 + 60 * m} press DPadUp\n")), 15f);
            Assert.True(GameView.Instance.InvincibleCheat);
            Assert.Equal(GameModel.State.LEVEL, run.States.Last());
            // LEVEL from about 13.5 s: the limit runs out near 313.5 s, and the bar shows the new clock's start at 325 s.
            for (int i = 0; i < 310 && thrown.Count == 0; i++) EngineHost.RunSeconds(1f);
            Assert.Empty(thrown);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            Assert.True(GameScreen.Instance.TimeLimitGame.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().fillAmount > 0.9f);
        });
        [Fact]
        public void FlyingIntoThePortalRisesTheZeppelinToLayerTwo() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToZeppelin, 11f);
            LevelView level = GameView.Instance.LevelView;
            PlayerCoopView zeppelin = level.PlayerCoop;
            float rise = 0f, risen = 0f;
            GameModel.AddOnGameStateChanged((sender, e) => { if (e.Value == GameModel.State.ZEPPELIN_LEVEL_RISE) rise = Time.time; else if (e.Value == GameModel.State.LEVEL) risen = Time.time; });
            zeppelin.GetComponent<Rigidbody>().position = zeppelin.transform.position = new Vector3(-150f, 300f, -25f);
            EngineHost.RunSeconds(8f);
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.ZEPPELIN_LEVEL_RISE, GameModel.State.LEVEL }, From(run, GameModel.State.LEVEL));
            // The cut-scene, played at the speed that fits it to the helper's rise duration (3 s), ends with the rise.
            Assert.Equal(3f, risen - rise, 1);
            Assert.Equal(2, level.CurrentLayer);
            Assert.Equal(600f, zeppelin.transform.position.y, 1);
            Assert.Null(zeppelin.transform.parent);
        });
        [Fact]
        public void AtTheShieldStationAPlayerBuildsAShieldThatStopsTheEnemysShotsButNotTheCrews() => Isolated.Run(() =>
        {
            // A third player, player 2, points up-right to the shield station and gets in, points up at its slot and starts a
            // build, the prompts showing its keys; player 1 gets in at the left turret.
            List<string> thrown = RunExtrasTests.Thrown();
            StartTests.Run(ToHangar + "6 press Submit\n6.5 press 1 Submit\n6.7 press 2 Submit\n7 press PauseGame\n11 press 1 StickX 0.3\n11.5 press 1 Submit\n11 press 2 StickX 0.5\n11 press 2 StickY 0.5\n11.2 press 2 Submit\n12 press 2 StickY 0.2\n12.5 press 2 Submit", 12.6f);
            PlayerCoopView zeppelin = GameView.Instance.LevelView.PlayerCoop;
            Assert.Equal(2, zeppelin.ShieldStation.CurrentPlayer.PlayerID);
            var sequence = (System.Collections.IList)typeof(ShieldStation).GetField("currentSequence", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(zeppelin.ShieldStation);
            Assert.Equal(2, sequence.Count);
            // Its prompts show player 2's keys for Submit (U) and Interact (O).
            Assert.Equal(sequence.Cast<object>().Select(i => i.ToString() == "SUBMIT" ? "Keyboard/U" : "Keyboard/O"), ((ShieldStation)zeppelin.ShieldStation).SequenceHolder.GetComponentsInChildren<UnityEngine.UI.Image>().Select(i => i.sprite?.name));
            foreach (object input in sequence)
            {
                string action = input.ToString() == "SUBMIT" ? "Submit" : "Interact";
                Rewired.RewiredDeviceStandIn.SetAction(2, action, 1f);
                EngineHost.RunSeconds(0.1f);
                Rewired.RewiredDeviceStandIn.SetAction(2, action, 0f);
                EngineHost.RunSeconds(0.1f);
            }
            CoopShield shield = zeppelin.GetComponentInChildren<CoopShield>();
            Assert.Equal(0, shield.CurrentShieldLevel);
            Assert.Equal(new[] { true, false, false }, shield.ShieldLevels.Select(l => l.activeSelf));
            // The crew's own shots pass through it: player 1 turns the left turret up at it and fires.
            Rewired.RewiredDeviceStandIn.SetAction(1, "StickY", 1f);
            Rewired.RewiredDeviceStandIn.SetAction(1, "Interact", 1f);
            EngineHost.RunSeconds(1.5f);
            Rewired.RewiredDeviceStandIn.SetAction(1, "Interact", 0f);
            Assert.True(shield != null && shield.CurrentShieldLevel == 0);
            Assert.Empty(thrown);
            // The waves' shots on it at level 0 remove it, while the zeppelin flies on.
            for (int i = 0; i < 60 && shield != null; i++) EngineHost.RunSeconds(1f);
            Assert.True(shield == null);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            Assert.Empty(thrown);
        });
        [Fact]
        public void InTheHangarCancelLeavesAndWithNobodyJoinedGoesBackToTheMainMenu() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToHangar + "6 press Submit\n6.5 press 1 Submit\n7 press 1 Cancel", 7.5f);
            ZeppelinHangarPanel hangar = Object.FindObjectOfType<ZeppelinHangarPanel>();
            var crew = ZeppelinCoopPlayerManager.Instance.ZeppelinPlayers;
            Assert.Equal(new[] { true, false }, crew.Take(2).Select(p => p.HasJoined));
            Assert.True(hangar.LaunchButton.activeSelf);
            Rewired.RewiredDeviceStandIn.SetAction(0, "Cancel", 1f);
            EngineHost.RunSeconds(0.1f);
            Rewired.RewiredDeviceStandIn.SetAction(0, "Cancel", 0f);
            EngineHost.RunSeconds(0.1f);
            Assert.False(crew[0].HasJoined || hangar.LaunchButton.activeSelf);
            Assert.Equal(GameModel.State.ZEPPELIN_HANGAR, GameView.Instance.CurrentState);
            Rewired.RewiredDeviceStandIn.SetAction(0, "Cancel", 1f);
            EngineHost.RunSeconds(0.1f);
            Assert.Equal(new[] { GameModel.State.ZEPPELIN_HANGAR, GameModel.State.MAIN_MENU }, From(run, GameModel.State.ZEPPELIN_HANGAR));
        });
    }
}
