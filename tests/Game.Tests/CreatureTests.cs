using System.Linq;
using Evdarel;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    // The second layer's creatures in its south-west: the old system's whale and the pirate with an oil tank.
    public class CreatureTests
    {
        static PlayerView Player => GameView.Instance.LevelView.Player0;

        // Puts the plane so that the given weapon points at the target from the given distance.
        static void Aim(Component weapon, Vector3 target, float distance) =>
            Place(Player.transform.position + target - weapon.transform.forward * distance - weapon.transform.position);

        [Fact]
        public void TheWhaleBumpedThroughItsHullTurnsOnThePlaneWithAJumpThatStampsBackOntoTheLayer() => Isolated.Run(() =>
        {
            BossTests.OnLayerTwo();
            WhaleAIView whale = Assert.Single(Object.FindObjectsOfType<WhaleAIView>());
            // Its hull, a body of its own, takes on the whale's tag and hands its hits to the whale.
            var hull = whale.GetComponentInChildren<CollisionRelais>();
            Assert.Same(whale, hull.MySkyActor);
            Assert.Equal("Enemy", hull.tag);
            Animator animator = whale.GetComponent<Animator>();
            Assert.Equal(0, animator.GetInteger("AttackType"));
            // The plane flies into its side and keeps off at its side.
            Place(whale.transform.position + whale.transform.right * 9f);
            EngineHost.RunSeconds(0.1f);
            Assert.True(whale.CurrentHealth < whale.Model.healthSystem.MaxHealth);
            float top = 0f;
            for (int i = 0; i < 40; i++)
            {
                Place(whale.transform.position + whale.transform.right * 30f);
                EngineHost.RunSeconds(0.1f);
                top = Mathf.Max(top, whale.transform.position.y);
            }
            Assert.Equal(2, animator.GetInteger("AttackType"));
            Assert.True(top > 605f, "top " + top);
            Assert.Equal(600f, whale.transform.position.y, 2);
        });

        [Fact]
        public void TheOilTankTornOffAPirateByTheHarpoonBurstsWhenShot() => Isolated.Run(() =>
        {
            BossTests.OnLayerTwo();
            Detachable tank = Object.FindObjectsOfType<Detachable>().Single(d => d.DetachableType == Detachable.DetachableTypes.TANK);
            Assert.NotNull(tank.GetComponentInChildren<OilTank>());
            Assert.Equal("EN_TankPirate(Clone)", tank.Owner.myTransform.name);
            // The plane lines its harpoon up with the tank and shoots it.
            var gun = (HarpoonGunView)Player.Harpoon;
            for (int i = 0; i < 60 && gun.Hooked != tank.gameObject; i++)
            {
                Aim(gun, tank.transform.position, 15f);
                Rewired.RewiredDeviceStandIn.SetAction(0, "ShootHarpoon", i == 10 ? 1f : 0f);
                EngineHost.Frame();
            }
            Assert.Same(tank.gameObject, gun.Hooked);
            // It pulls away until the tank tears off, then, after the tank's safe time, turns its gun on it.
            Vector3 away = -gun.transform.forward * 0.5f;
            for (int i = 0; i < 120 && !tank.IsDetached; i++)
            {
                Place(Player.transform.position + away);
                EngineHost.Frame();
            }
            Assert.True(tank.IsDetached);
            EngineHost.RunSeconds(0.6f);
            Assert.NotNull(tank);
            var weapon = (Component)Player.GetComponentsInChildren<MonoBehaviour>().OfType<IWeaponView>().First(w => !(w is HarpoonGunView));
            Rewired.RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            for (int i = 0; i < 120 && tank != null; i++)
            {
                Aim(weapon, tank.transform.position, 12f);
                EngineHost.Frame();
            }
            Assert.True(tank == null);
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith(nameof(ParticleSpawner.ParticleType.NukeExplode)));
        });
    
        [Fact]
        public void TheSnakesSegmentsFollowItsHeadAndItsTailShotOffFreesTwoDronesAndHurtsTheHead() => Isolated.Run(() =>
        {
            BossTests.OnLayerTwo(ToLevelWithTheChargeGun);
            SnakeFollowMain snake = Assert.Single(Object.FindObjectsOfType<SnakeFollowMain>());
            Assert.Equal(3, snake.MySegments.Count);
            // With the plane near, the head wanders its lair and each segment keeps its distance behind the one ahead.
            Vector3 start = snake.transform.position;
            for (int i = 0; i < 30; i++)
            {
                Place(new Vector3(-60f, 600f, -150f));
                EngineHost.RunSeconds(0.1f);
            }
            Assert.True(Vector3.Distance(start, snake.transform.position) > 5f);
            Assert.All(snake.MySegments, s => Assert.InRange(Vector3.Distance(s.transform.position, s.FollowTransform.MyTransform.position), 11.5f, 12.5f));
            // The plane shoots the tail until it comes off: it frees two of its drones and costs the head its share.
            SnakeFollowSegment tail = snake.MySegments.Last();
            var head = snake.GetComponent<Actors.ActionAI.AISkyActor>();
            int Free() => Object.FindObjectsOfType<Actors.ActionAI.AISkyActor>().Count(a => a.name == "EN_SnakeDrone(Clone)" && a.transform.parent == null);
            Assert.Equal(0, Free());
            var weapon = (Component)Player.GetComponentsInChildren<MonoBehaviour>().OfType<IWeaponView>().First(w => !(w is HarpoonGunView));
            for (int i = 0; i < 1200 && tail != null; i++)
            {
                Aim(weapon, tail.transform.position, 15f);
                Charge(i);
                EngineHost.Frame();
            }
            Assert.True(tail == null);
            Assert.Equal(2, snake.MySegments.Count);
            Assert.Equal(head.MaxHealth * 3f / 4f, head.CurrentHealth, 1);
            Assert.Equal(2, Free());
        });

        // To a launched run with the charge gun (the catalogue's fourth gun) fitted in the hangar.
        static readonly string ToLevelWithTheChargeGun = ToLevelWith(("ShiftPrimaryWeaponLeft", 3));

        // The charge gun's trigger, for the frame of the given number: held (it charges), and let go one frame in 62 (it fires).
        static void Charge(int frame) => Rewired.RewiredDeviceStandIn.SetAction(0, "ShootWeapon", frame % 62 == 61 ? 0f : 1f);

        // The player circles the snake with the charge gun, shooting the foes that come within 60 (the oil tank pirate, the freed
        // drones) and else the snake's tail, and its head once no segment is left, until the snake falls: its defeat is kept and
        // unlocks the second boss achievement, in a fight of one to two minutes that the starter plane outlives.
        [Fact]
        public void TheSnakeFoughtByAPlayerWithTheChargeGunFallsToItsDefeat() => Isolated.Run(() =>
        {
            BossTests.OnLayerTwo(ToLevelWithTheChargeGun);
            SnakeFollowMain snake = Assert.Single(Object.FindObjectsOfType<SnakeFollowMain>());
            string name = snake.GetComponentInChildren<EnemyNotifier>().DisplayName;
            var defeated = GameView.Instance.GameStatusManager.DefeatedBosses;
            float start = Time.time;
            for (int i = 0; !defeated.Contains(name) && GameView.Instance.CurrentState == GameModel.State.LEVEL && Time.time < start + 150f; i++)
            {
                Vector3 plane = Player.transform.position, head = snake.transform.position, off = plane - head;
                off.y = 0f;
                // The stick along the circle of 40 round the head, steering in or out to keep on it.
                Vector3 move = (new Vector3(-off.z, 0f, off.x).normalized + off.normalized * (40f - off.magnitude) / 20f).normalized;
                Rewired.RewiredDeviceStandIn.SetAction(0, "MoveHorizontal", move.x);
                Rewired.RewiredDeviceStandIn.SetAction(0, "MoveVertical", move.z);
                Vector3 at = Object.FindObjectsOfType<Actors.ActionAI.AISkyActor>().Where(a => a.transform.parent == null && a.CurrentHealth > 0f)
                    .Select(a => a.transform.position).Where(p => (p - plane).magnitude < 60f).OrderBy(p => (p - plane).sqrMagnitude)
                    .DefaultIfEmpty(snake.MySegments.Count > 0 ? snake.MySegments.Last().transform.position : head).First();
                MetaTests.AimAt(at);
                Charge(i);
                EngineHost.Frame();
            }
            Assert.Contains(name, defeated);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            Assert.InRange(Time.time - start, 60f, 120f);
            Assert.False(GameView.Instance.AchievementManager.GetAchievement("DEFEAT_BOSS_2").IsLocked);
            // Dived home, the hub's shelf shows the snake's trophy.
            EconomyTests.Hold("ReturnHome", 1.5f);
            RunExtrasTests.Until(GameModel.State.RETURN_HOME, 12f);
            Assert.True(GameObject.Find("HubTrophy_" + name).transform.GetChild(0).gameObject.activeSelf);
        });
    }
}
