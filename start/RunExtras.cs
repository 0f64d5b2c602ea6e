using System.Linq;
using Evdarel;
using Evdarel.Data;
using Evdarel.Items;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    // How a run goes on and ends: the dive level, the end screens, the portal and the plane's abilities (Level scene).
    public static partial class Scenes
    {
        static partial void BuildRunExtras()
        {
            var game = Object.FindObjectOfType<GameScreen>(true);
            Nest(game.DiveTimerBar.transform, "DiveTimer", "DiveTimerFrame");
            Nest(game.moneyText.transform, "Money");
            Nest(game.moneyTextCoop.transform, "MoneyCoop");
            game.FlyInEasing ??= AnimationCurve.Linear(0f, 0f, 1f, 1f);
            game.FlyOutEasing ??= game.FlyInEasing;
            game.TransitionEasing ??= game.FlyInEasing;
            Transform icons = Node("Icons", game.SpecialAbilityAnnouncer).transform;
            foreach (var f in typeof(GameScreen).GetFields().Where(f => f.Name.StartsWith("SpecialAbility_")))
                ((Component)f.GetValue(game)).transform.SetParent(icons, false);
            foreach (string part in new[] { "Fill", "Frame", "Time" })
                Node(part, game.TimeLimitGame.transform, part == "Time" ? typeof(Text) : typeof(Image));
            ItemManagerView.Instance.Model.DiveLevel = DiveLevel();
            Harpoon(ItemManagerView.Instance.Model.harpoonPrefab.GetComponent<HarpoonGunView>());
            var numbers = Object.FindObjectOfType<DamageNumberParticles>();
            typeof(DamageNumberParticles).GetField("ps", Fields).SetValue(numbers, Enumerable.Range(0, 10).Select(i => Node("Digit" + i, numbers.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray());
            var particles = Object.FindObjectOfType<ParticleSpawner>();
            if (particles.allParticles.Length == 0)
                particles.allParticles = System.Enum.GetNames(typeof(ParticleSpawner.ParticleType)).Select(n => Asset(new GameObject(n, typeof(ParticleSystem), typeof(DestroyBridge)))).ToArray();
            new GameObject("LostCargoTracker").AddComponent<LostCargoTracker>();
            EndScreens();
            Portal(GameObject.Find(GameModeSettings.Current.LevelPrefix + 1).GetComponent<Level>(), new Vector2(-150f, 0f));
        }

        // A portal up to the next layer, beside the plane's start (out of its flight path): open while no hostile is near; its
        // rise clip sets the bridge's flags as the scene's animation would.
        static PortalManagerView Portal(Level level, Vector2 at)
        {
            const float seconds = 2f;
            var go = new GameObject("Portal", typeof(RadarSender)) { tag = "Portal" };
            go.SetActive(false);
            go.transform.SetParent(level.transform, false);
            go.transform.position = new Vector3(at.x, PlayerSettings.Level_Y_Interval, at.y);
            var portal = go.AddComponent<PortalManagerView>();
            portal.Model = new PortalManagerModel { StoryToShow = StoryPanelTypeEnum.NONE, ExcludeActorTypes = new ActorType[0] };
            portal.PortalLevel = level;
            portal.PortalCollider = go.AddComponent<SphereCollider>();
            portal.PortalCollider.isTrigger = true;
            portal.PortalCollider.radius = 10f;
            portal.TransitionEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            var rise = Node("UpwardsAnim", go.transform, typeof(Animation));
            portal.UpwardsAnim = rise.GetComponent<Animation>();
            portal.UpwardsAnim.clip = new AnimationClip { name = "Rise", length = seconds };
            portal.UpwardsAnim.clip.SetCurve("", typeof(PortalAnimatorBridge), "running", AnimationCurve.Linear(0f, 1f, seconds, 1f));
            portal.UpwardsAnim.clip.SetCurve("", typeof(PortalAnimatorBridge), "finished", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(seconds - 0.01f, 0f), new Keyframe(seconds, 1f)));
            rise.AddComponent<PortalAnimatorBridge>().myPortal = portal;
            Wire(portal);
            return portal;
        }

        // Puts a wired child under holder objects, as the screen's prefab nests it.
        static void Nest(Transform child, params string[] holders)
        {
            Transform parent = child.parent;
            foreach (string h in holders) parent = Node(h, parent).transform;
            child.SetParent(parent, false);
        }

        // The dive level prefab (ItemManagerModel.DiveLevel): home island at the origin, wide enough to land on from
        // the level's middle and to be missed by a crash steered aside; on the way down, under the islands' parent that
        // turns to where the dive starts, rocks in the dive's line and a floating island beside it, each slowing the dive
        // once and dropping cargo.
        static GameObject DiveLevel()
        {
            var go = new GameObject("DiveLevel");
            go.SetActive(false);
            var dive = go.AddComponent<DiveManagerView>();
            dive.Model = new DiveManagerModel { planeDistance = 50f, CrashSpeedCurve = AnimationCurve.Linear(0f, 0.2f, 1f, 0.5f), MaxCrashSpeed = 30000f };
            dive.prefabDummyPlayer = Asset(new GameObject("DummyPlayer", typeof(GameObjectLerper)));
            dive.prefabExplosionProxy = Asset(new GameObject("ExplosionProxy"));
            Wire(dive, "diveAnimationPlayerHinge", "crashHomeCamera", "diveHomeCamera");
            var island = Node("HomeIsland", go.transform, typeof(BoxCollider), typeof(ReportCollisionWithPlayer));
            island.transform.localPosition = new Vector3(0f, -20f, 0f);
            island.GetComponent<BoxCollider>().size = new Vector3(300f, 40f, 300f);
            var floating = Node("FloatingIsland", dive.islandParent).AddComponent<Island>();
            floating.transform.localPosition = new Vector3(35f, 0f, 180f);
            floating.IslandColliders = new Collider[] { Obstacle(floating.transform, 40f) };
            var rocks = Node("Rocks", dive.islandParent);
            rocks.transform.localPosition = new Vector3(0f, 0f, 90f);
            Obstacle(rocks.transform, 30f).tag = "Rock";
            dive.diveCam.SetActive(false);
            dive.crashCam.SetActive(false);
            Asset(go);
            go.SetActive(true);
            return go;
        }

        static BoxCollider Obstacle(Transform parent, float size)
        {
            var box = Node("Obstacle", parent, typeof(BoxCollider)).GetComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(size, size, size);
            return box;
        }

        // The harpoon's rope (a line of jointed bodies) and the stump it leaves in what it hooks.
        static void Harpoon(HarpoonGunView gun)
        {
            var joint = new GameObject("RopeJoint", typeof(Rigidbody), typeof(ConfigurableJoint));
            var rope = new GameObject("HarpoonRope", typeof(LineRenderer)).AddComponent<ConstrainedRope>();
            rope.RopeJoint = Asset(joint);
            gun.harpoonManagerPrefab = Asset(rope.gameObject).transform;
        }

        static void EndScreens()
        {
            var home = EndScreen<ReturnHomeScreen>("ReturnHomeCanvas", GameModel.State.RETURN_HOME);
            home.statsPanel = Stats<ReturnHomeStatsPanel>(home.transform);
            home.craftableStatsPanel = Stats<CrashLostCargoStatsPanel>(home.transform);
            Wire(home);
            Buttons(home, "ButtonWorkshop", "ButtonStartMainMenu");
            var crash = EndScreen<CrashHomeScreen>("CrashHomeCanvas", GameModel.State.CRASH_HOME);
            crash.lostCargoPanel = Stats<CrashLostCargoStatsPanel>(crash.transform);
            crash.salvagedCargoPanel = Stats<CrashLostCargoStatsPanel>(crash.transform);
            crash.salvagedCargoPanel.ItemStatType = CrashLostCargoStatsPanel.ItemStatTypeEnum.SALVAGED;
            Wire(crash);
            Stats<CrashLostPartsStatsPanel>(crash.transform).gameObject.AddComponent<AudioSource>();
            Buttons(crash, "ButtonWorkshop", "ButtonStartMainMenu");
            var over = EndScreen<GameOverScreen>("GameOverCanvas", GameModel.State.GAME_OVER, GameModel.State.ZEPPELIN_GAME_OVER);
            Buttons(over, "ButtonStartHangar", "ButtonStartMainMenu");
            var won = EndScreen<GameWonScreen>("GameWonCanvas", GameModel.State.GAME_WON);
            Buttons(won, "ButtonStartMainMenu");
        }

        static T EndScreen<T>(string name, params GameModel.State[] states) where T : Component
        {
            var canvas = Screen(name, states);
            Transform panel = canvas.transform.GetChild(0);
            panel.gameObject.SetActive(false);
            return Node(typeof(T).Name, panel.GetChild(0)).AddComponent<T>();
        }

        static T Stats<T>(Transform parent) where T : AbstractStatsPanel
        {
            var panel = Wire(Node(typeof(T).Name, parent).AddComponent<T>());
            if (panel is PauseStatsPanel stats)
                for (int i = 0; i < stats.FishRarityTexts.Length; i++) stats.FishRarityTexts[i] = Node("FishRarity" + i, panel.transform, typeof(Text)).GetComponent<Text>();
            // The cargo panel reads each material's count under its image's name: the catalogue's materials.
            if (panel is CrashLostCargoStatsPanel cargo)
                (cargo.MetalScrap.name, cargo.Machinery.name, cargo.Gunpowder.name, cargo.Pipes.name) = ("CR_Scrap", "CR_Spring", "CR_Powder", "CR_Tube");
            // Each image's first child is the mark that the cargo panel shows on a lost material; its amount follows it.
            foreach (var f in typeof(T).GetFields().Where(f => f.FieldType == typeof(Image)))
            {
                Node("LostMark", ((Image)f.GetValue(panel)).transform, typeof(Image));
                Node("Amount", ((Image)f.GetValue(panel)).transform, typeof(Text));
            }
            return panel;
        }
    }
}
