using System.Linq;
using Evdarel;
using Evdarel.Items;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AbilityTests
    {
        const string ToLevel = StartTests.ToLevel;

        // Boots to the level with the catalogue's engine of the ability fitted in the hangar (the engines follow the starter in
        // the abilities' order); held still where the harpoon's shot must meet what is held in its line of fire.
        static PlayerView Level(string script, float seconds, EngineItemModel.SpecialAbility ability, bool still = false)
        {
            StartTests.Run(StartTests.ToLevelWith(("ShiftEngineLeft", (int)ability)) + script, seconds);
            PlayerView player = GameView.Instance.LevelView.Player0;
            Assert.Equal(ability, player.GetComponentInChildren<EngineItemView>().Model.specialAbility);
            player.GetComponent<Rigidbody>().isKinematic = still;
            return player;
        }

        static float[] Amplifiers(PlayerView player) => Object.FindObjectsOfType<StandardShotView>().Where(s => s.Owner == player).Select(s => s.Model.DamageAmplifier).ToArray();

        [Fact]
        public void AnOverdriveEngineDoublesTheShotsDamageWhileItLasts() => Isolated.Run(() =>
        {
            PlayerView player = Level("11 press SpecialAbility 0.2\n12 press ShootWeapon 0.1\n20.5 press ShootWeapon 0.1", 10.5f, EngineItemModel.SpecialAbility.OVERDRIVE);
            EngineHost.RunSeconds(1.7f);
            Assert.Equal(new[] { 2f }, Amplifiers(player).Distinct());
            EngineHost.RunSeconds(8.5f);
            Assert.Equal(new[] { 1f }, Amplifiers(player).Distinct());
        });

        // Rage runs out after ten seconds, its effect with it, and after its cooldown it serves again.
        [Fact]
        public void ARageEngineAmplifiesTheShotsWhileItLastsAndAgainAfterItsCooldown() => Isolated.Run(() =>
        {
            PlayerView player = Level("11 press SpecialAbility 0.2\n12 press ShootWeapon 0.1\n23.5 press SpecialAbility 0.2\n24 press ShootWeapon 0.1", 12.2f, EngineItemModel.SpecialAbility.RAGE);
            Assert.Equal(new[] { 1.5f }, Amplifiers(player).Distinct());
            EngineHost.RunSeconds(10f);
            Assert.DoesNotContain(Object.FindObjectsOfType<DestroyBridge>(), b => b.name.StartsWith("DaredevilRage"));
            EngineHost.RunSeconds(2f);
            Assert.Equal(new[] { 1.5f }, Amplifiers(player).Distinct());
        });

        // The boost ramps the engine's speed up, then gives the plane back its engine's speed.
        [Fact]
        public void ABoostEngineSpeedsThePlaneUpForAWhile() => Isolated.Run(() =>
        {
            // The plane turns, clear of the level's edge; it flies a fifth of its speed in units a second.
            PlayerView player = Level("11 press SpecialAbility 0.2\n12 press MoveHorizontal 3 1", 11.8f, EngineItemModel.SpecialAbility.BOOST);
            float speed = player.GetComponentInChildren<EngineItemView>().Model.speed;
            Assert.True(player.GetSpeed() > speed);
            EngineHost.RunSeconds(3f);
            Assert.Equal(speed, player.GetSpeed());
            Assert.InRange(player.GetComponent<Rigidbody>().velocity.magnitude, speed / 5f - 5f, speed / 5f + 5f);
        });

        [Fact]
        public void AReflectEngineTurnsAnEnemyShotBackWhileItLasts() => Isolated.Run(() =>
        {
            PlayerView player = Level("11 press SpecialAbility 0.2", 11.5f, EngineItemModel.SpecialAbility.REFLECT);
            ISkyActorView pirate = Object.FindObjectsOfType<MonoBehaviour>().OfType<ISkyActorView>().First(a => a.ActorType == ActorType.Pirate);
            RunTests.OnlyThePlaneAnd(pirate.myTransform);
            pirate.myTransform.gameObject.SetActive(false);
            Transform plane = player.transform;
            var reflected = GameView.Instance.GetObjectFromPool(player.Weapon.ShotPrefab.gameObject, plane.position - plane.forward * 3f, plane.rotation).GetComponent<StandardShotView>();
            reflected.SetOwner(pirate);
            EngineHost.RunFrames(3);
            Assert.Same(player, reflected.Owner);
            Assert.True(reflected.gameObject.activeSelf);
            // When it has run out, the plane reflects no more shots.
            EngineHost.RunSeconds(6f);
            Assert.False(player.ReflectsBullets);
        });

        [Fact]
        public void AStandoffEngineArmoursAndHoldsThePlaneOnlyWhileTheButtonIsHeld() => Isolated.Run(() =>
        {
            PlayerView player = Level("11 press SpecialAbility 2", 10.9f, EngineItemModel.SpecialAbility.STANDOFF);
            float armour = player.CurrentArmor;
            EngineHost.RunSeconds(0.6f);
            Assert.Equal(armour + 50f, player.CurrentArmor);
            Assert.False(player.Movement.Model.CanMove);
            EngineHost.RunSeconds(2f);
            Assert.Equal(armour, player.CurrentArmor);
            Assert.True(player.Movement.Model.CanMove);
        });

        [Fact]
        public void ASlowdownGasEngineLeavesACloudThatSlowsWhatItTouchesUntilItIsGone() => Isolated.Run(() =>
        {
            PlayerView player = Level("", 10.5f, EngineItemModel.SpecialAbility.SLOWDOWNGAS);
            // The plane flies at the level's pirate and lets the gas out when it is near.
            Rigidbody pirate = Object.FindObjectsOfType<MonoBehaviour>().OfType<ISkyActorView>().First(a => a.ActorType == ActorType.Pirate).myRigidbody;
            for (float t = 0f; t < 10f && Vector3.Distance(pirate.position, player.transform.position) > 10f; t += EngineHost.FrameTime)
            {
                StartTests.FlyAndAim(pirate.position);
                EngineHost.Frame();
            }
            float speed = pirate.velocity.magnitude;
            Assert.True(speed > 1f);
            Rewired.RewiredDeviceStandIn.SetAction(0, "SpecialAbility", 1f);
            EngineHost.Frame();
            Rewired.RewiredDeviceStandIn.SetAction(0, "SpecialAbility", 0f);
            EngineHost.RunFrames(3);
            Assert.True(pirate.velocity.magnitude < speed * 0.5f);
            // The cloud is gone after its time (its emission and its particles' life).
            EngineHost.RunSeconds(14f);
            Assert.Empty(Object.FindObjectsOfType<SlowdownGasParticleCollider>());
        });

        [Fact]
        public void ABodysPassiveAbilityShowsOnThePlaneTheRadarTheMapAndTheSpawns() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToLevelWith(("ShiftChassiLeft", 1)), 11f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            Assert.Equal("CH_Protector", GameView.Instance.GameStatusManager.CurrentChassis);
            Assert.False(player.Model.takesBumpDamage);
            // The other chassis are fitted as the hangar's apply fits a part, through the game status.
            void Give(BodyItemModel.PassiveAbility ability)
            {
                GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.CHASSIS, "CH_" + string.Concat(ability.ToString().Split('_').Select(w => w[0] + w.Substring(1).ToLowerInvariant())));
                EngineHost.RunSeconds(0.1f);
                Assert.Equal(ability, player.GetComponentInChildren<BodyItemView>().Model.passiveAbility);
            }
            Give(BodyItemModel.PassiveAbility.SUMMON);
            Assert.Equal(0.5f, GameView.Instance.GlobalSpawnRateFactor);
            Give(BodyItemModel.PassiveAbility.SAFETY_NET);
            Assert.Equal(1f, GameView.Instance.GlobalSpawnRateFactor);
            Assert.Equal(0.5f, player.Movement.DiveSpeed);
            Give(BodyItemModel.PassiveAbility.FISH_RADAR);
            Assert.Equal(Radar.RadarFilterMatrix.PORTALS | Radar.RadarFilterMatrix.FISHES, Radar.Instance.GetFilterMatrix());
            Give(BodyItemModel.PassiveAbility.ENEMY_RADAR);
            Assert.Equal(Radar.RadarFilterMatrix.PORTALS | Radar.RadarFilterMatrix.ENEMY, Radar.Instance.GetFilterMatrix());
            Give(BodyItemModel.PassiveAbility.MINIMAP);
            Assert.True(UIMiniMap.Instance.transform.GetChild(0).gameObject.activeSelf);
            Give(BodyItemModel.PassiveAbility.LASER_SIGHT);
            LineRenderer laser = player.GetComponent<PlaneCustomizationManager>().MyTurret.GetComponentInChildren<LineRenderer>();
            Assert.True(Vector3.Distance(player.AimDir.normalized, (laser.GetPosition(1) - laser.GetPosition(0)).normalized) < 1e-3f);
            // The plane flies round to the north of the level's bonus tree and south through it (clear of the gate race to its
            // east, whose screen holds the magnet off); the tree throws a health pack beside it, which the plane circles until
            // the magnet draws it in.
            Transform tree = Object.FindObjectOfType<HealthPackTrigger>().transform;
            Give(BodyItemModel.PassiveAbility.PICKUP_MAGNET);
            PickupView pack = null;
            bool north = false, attracted = false;
            for (float t = 0f; t < 15f && !attracted; t += EngineHost.FrameTime)
            {
                north |= player.transform.position.z > tree.position.z + 60f;
                pack = pack ?? Object.FindObjectsOfType<PickupView>().FirstOrDefault(p => p.Model.LootType == Loot.LootType.HEALTH);
                StartTests.FlyAndAim(pack != null ? new Vector3(Mathf.Min(pack.transform.position.x, tree.position.x - 10f), 300f, pack.transform.position.z)
                    : north ? tree.position : tree.position + new Vector3(-20f, 0f, 80f));
                EngineHost.Frame();
                attracted = pack != null && pack.Model.Attracting;
            }
            Assert.True(attracted);
        });

        static void Hold(HarpoonGunView gun, System.Action place, float seconds = 1f)
        {
            for (float t = 0f; t < seconds && gun.Hooked == null; t += EngineHost.FrameTime)
            {
                place();
                EngineHost.Frame();
            }
        }

        [Fact]
        public void TheHarpoonHooksAFishAndReelsItIn() => Isolated.Run(() =>
        {
            PlayerView player = Level("12 press ShootHarpoon 0.1\n13 press ReelIn 3", 11.9f, EngineItemModel.SpecialAbility.NONE, true);
            var gun = (HarpoonGunView)player.Harpoon;
            // The level's fisher hunts the school too: the fish farthest from it is taken.
            Vector3 fisher = Object.FindObjectOfType<FisherAIView>().transform.position;
            FishAIView fish = Object.FindObjectsOfType<FishAIView>().OrderByDescending(f => Vector3.Distance(f.transform.position, fisher)).First();
            // The fish swims, so it is held in the harpoon's line of fire until something is hooked.
            Hold(gun, () => fish.transform.position = gun.transform.position + gun.transform.forward * 25f);
            Assert.Same(fish.gameObject, gun.Hooked);
            Assert.True(fish.IsHooked);
            Assert.Equal("HarpoonStump", fish.transform.parent.name);
            float distance = gun.HarpoonRope.CurrentDistance;
            EngineHost.RunSeconds(3f);
            Assert.True(gun.HarpoonRope.CurrentDistance < distance);
        });

        [Fact]
        public void TheHarpoonBouncesOffTheWreckAndIsGone() => Isolated.Run(() =>
        {
            PlayerView player = Level("12 press ShootHarpoon 0.1", 11.9f, EngineItemModel.SpecialAbility.NONE, true);
            var gun = (HarpoonGunView)player.Harpoon;
            Transform wreck = GameObject.Find("Wreck(Clone)").transform;
            bool Flying() => Object.FindObjectsOfType<HarpoonShotView>().Any(s => s.MyWeapon == (IWeaponView)gun);
            for (float t = 0f; t < 1f && (t < 0.2f || Flying()); t += EngineHost.FrameTime)
            {
                wreck.GetComponent<Rigidbody>().position = wreck.position = gun.transform.position + gun.transform.forward * 20f;
                EngineHost.Frame();
            }
            Assert.False(Flying());
            Assert.NotEmpty(Object.FindObjectsOfType<Evdarel.HarpoonRope.DeflectHarpoon>());
            Assert.Null(gun.Hooked);
        });

        [Fact]
        public void TheHarpoonTearsTheWeaponMountOffAPirate() => Isolated.Run(() =>
        {
            PlayerView player = Level("13 press ShootHarpoon 0.1\n16 press ShootHarpoon 0.1", 11.9f, EngineItemModel.SpecialAbility.NONE, true);
            var gun = (HarpoonGunView)player.Harpoon;
            Detachable mount = Object.FindObjectsOfType<Detachable>().First(d => d.Owner != null);
            var pirate = mount.Owner;
            Assert.NotNull(pirate.myTransform.GetComponentInChildren<IWeaponView>());
            // The pirate flies, so it is held in the harpoon's line of fire, near enough that nothing else passes between, where it turns its nose (the mount) to the plane before the shot.
            Hold(gun, () => pirate.myRigidbody.position = pirate.myTransform.position += gun.transform.position + gun.transform.forward * 20f - mount.transform.position, 2f);
            Assert.Same(mount.gameObject, gun.Hooked);
            // The plane pulls away until the rope is taut and has built force enough.
            Vector3 away = (player.transform.position - mount.transform.position).normalized * 0.5f;
            for (float t = 0f; t < 1.5f && !mount.IsDetached; t += EngineHost.FrameTime)
            {
                player.GetComponent<Rigidbody>().position = player.transform.position += away;
                EngineHost.Frame();
            }
            Assert.True(mount.IsDetached);
            Assert.Null(mount.transform.parent);
            Assert.Null(pirate.myTransform.GetComponentInChildren<IWeaponView>());
            EngineHost.RunSeconds(2.5f);
            Assert.Null(gun.Hooked);
            Assert.False(gun.HasARope);
        });
    }
}
