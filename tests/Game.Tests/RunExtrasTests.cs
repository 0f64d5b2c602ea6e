using System.Linq;
using Evdarel;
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

        [Fact]
        public void HoldingReturnHomeDivesHomeAndCommitsTheRunsOil() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel + "11 press ReturnHome 1.5\n18 click ButtonWorkshop", 10.5f);
            GameStatusManagerView status = GameView.Instance.GameStatusManager;
            int money = status.CurrentMoney;
            status.ChangeCurrentOil(100f);
            EngineHost.RunSeconds(8f);
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.DIVE, GameModel.State.RETURN_HOME, GameModel.State.WORKSHOP }, From(run, GameModel.State.LEVEL));
            Assert.Equal(0f, status.CurrentOil);
            Assert.True(status.CurrentMoney > money);
        });

        [Fact]
        public void LosingAllHealthCrashesHome() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel + "18 click ButtonWorkshop", 11f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            player.GotAttackedBy(player, player.Model.healthSystem.MaxHealth * 2, true);
            EngineHost.RunSeconds(8f);
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.DIVE, GameModel.State.CRASH_HOME, GameModel.State.WORKSHOP }, From(run, GameModel.State.LEVEL));
        });

        [Fact]
        public void QuittingFromThePauseScreenThrowsTheRunAway() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel + "11 press Pause\n12 click ButtonStartMainMenu\n13 click button2", 10.5f);
            GameStatusManagerView status = GameView.Instance.GameStatusManager;
            int money = status.CurrentMoney;
            status.ChangeCurrentOil(100f);
            EngineHost.RunSeconds(3f);
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.PAUSE, GameModel.State.MAIN_MENU }, From(run, GameModel.State.LEVEL));
            Assert.Equal(0f, status.CurrentOil);
            Assert.Equal(money, status.CurrentMoney);
        });
    
        [Fact]
        public void FlyingIntoTheOpenPortalRisesToLayerTwo() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel, 11f);
            LevelView level = GameView.Instance.LevelView;
            level.Player0.GetComponent<Rigidbody>().position = level.Player0.transform.position = new Vector3(-150f, 300f, -25f);
            EngineHost.RunSeconds(8f);
            Assert.Equal(new[] { GameModel.State.LEVEL_RISE, GameModel.State.LEVEL, GameModel.State.LEVEL_RISE, GameModel.State.LEVEL }, From(run, GameModel.State.CUSTOMISATION).Skip(1));
            Assert.Equal(2, level.CurrentLayer);
            Assert.Equal(600f, level.Player0.transform.position.y, 1);
            Assert.Equal(PlayerSettings.LEVEL_SETRADIUS[1], level.LevelBounds);
        });
    
        [Fact]
        public void ABoostEngineMultipliesCollisionDamageForTheBoostOnly() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel + "11 press SpecialAbility 0.2", 5.5f);
            ItemManagerView.Instance.Model.enginePrefabs[0].GetComponent<EngineItemView>().Model.specialAbility = EngineItemModel.SpecialAbility.BOOST;
            EngineHost.RunSeconds(5f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            player.GetComponent<Rigidbody>().isKinematic = true;
            // Health enough to outlast the level's enemies' fire, so the run stays in the level.
            player.Model.healthSystem.MaxHealth = player.Model.healthSystem.Health = 1000f;
            float damage = player.DealingCollisionDamage;
            EngineHost.RunSeconds(1f);
            Assert.Equal(damage * 5f, player.DealingCollisionDamage);
            EngineHost.RunSeconds(9f);
            Assert.Equal(damage, player.DealingCollisionDamage);
        });
    
        [Fact]
        public void ARageEngineMakesThePlaneTakeHalfAgainTheDamageWhileItLasts() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel + "11 press SpecialAbility 0.2", 5.5f);
            ItemManagerView.Instance.Model.enginePrefabs[0].GetComponent<EngineItemView>().Model.specialAbility = EngineItemModel.SpecialAbility.RAGE;
            EngineHost.RunSeconds(6f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            float health = player.Health;
            player.GotAttackedBy(player, 2f, true);
            Assert.Equal(health - 3f, player.Health, 3);
        });
    }
}
