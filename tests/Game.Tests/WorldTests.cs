using System.Linq;
using System.Reflection;
using Evdarel;
using Evdarel.Audio;
using Evdarel.Cloudicles;
using Evdarel.Items;
using Evdarel.Particles;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;
using Type = Evdarel.ParticleSpawner.ParticleType;

namespace Game.Tests
{
    public class WorldTests
    {
        const string ToWorkshop = StartTests.ToWorkshop;

        static AudioMixerSnapshot Current(AudioMixer mixer) =>
            (AudioMixerSnapshot)typeof(AudioMixer).GetField("m_Current", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mixer);

        // The level scene's cloud is scattered from its two shapes into quads (CPU layout: no geometry shaders here).
        [Fact]
        public void CloudIsGeneratedFromItsShapes() => Isolated.Run(() =>
        {
            StartTests.Run("", 1f);
            var clouds = GameObject.Find("WorldClouds").GetComponent<CloudiclesSystem>();
            Mesh mesh = clouds.GetComponent<MeshFilter>().sharedMesh;
            Assert.Equal(50, clouds.ParticleCount);
            Assert.Equal(200, mesh.vertexCount);
            Assert.Equal(300, mesh.triangles.Length);
            Assert.True(mesh.bounds.size.y > 4 * 2f);
        });

        // With a fish radar body, the radar lists the fish in range and the portal, and no enemy;
        // a fish off screen gets an edge arrow in the near colour.
        [Fact]
        public void RadarListsTheFishInRangeAndPointsToOnesOffScreen() => Isolated.Run(() =>
        {
            // The fish radar chassis is the catalogue's second last: two shifts to the right from the starter.
            StartTests.Run(StartTests.ToLevelWith(("ShiftChassiRight", 2)), 11f);
            Assert.Equal("CH_FishRadar", GameView.Instance.GameStatusManager.CurrentChassis);
            Vector3 at = GameView.Instance.LevelView.PlayerTransform.position;
            var targets = Radar.Instance.GetTargets();
            Assert.Contains(targets, t => t.GetComponent<FishAIView>() != null);
            Assert.All(targets.Where(t => t.GetComponent<FishAIView>() != null), t => Assert.True(Vector3.Distance(at, t.position) <= Radar.Instance.EnemyRadius + 5f));
            Assert.DoesNotContain(targets, t => t.CompareTag("Enemy"));
            Assert.Contains(targets, t => t.CompareTag("Portal"));
            // A turn puts fish off the screen's side.
            Rewired.RewiredDeviceStandIn.SetAction(0, "MoveHorizontal", 1f);
            Indicator[] arrows = { };
            for (int i = 0; i < 300 && arrows.Length == 0; i++, EngineHost.Frame())
                arrows = Object.FindObjectsOfType<Indicator>().Where(a => a.fishIndicator.activeSelf).ToArray();
            Assert.NotEmpty(arrows);
            Assert.Contains(arrows, i => i.fishIndicator.GetComponent<Image>() is Image hud ? hud.color.r > 0.5f : i.fishIndicator.GetComponent<SpriteRenderer>().color.r > 0.5f);
        });

        // A requested effect is a prewarmed one from the pool and goes back after its time.
        [Fact]
        public void RequestedParticleComesFromThePoolAndGoesBack() => Isolated.Run(() =>
        {
            StartTests.Run("", 1f);
            var pool = ParticleSpawner.Instance._pools[Type.FishDeath];
            Assert.Equal(5, pool.Count);
            Assert.All(pool, p => Assert.False(p.gameObject.activeSelf));
            GameObject effect = ParticleSpawner.Instance.RequestParticleWithReference(Type.FishDeath, new Vector3(1, 2, 3));
            Assert.Same(pool[0].gameObject, effect);
            Assert.True(effect.activeSelf);
            Assert.Equal(new Vector3(1, 2, 3), effect.transform.position);
            EngineHost.RunSeconds(12.5f);
            Assert.False(effect.activeSelf);
            Assert.Equal(5, pool.Count);
        });

        // The pool grows when exhausted; an effect that follows a target (here the hub's drifting cloud) keeps its offset.
        [Fact]
        public void ExhaustedPoolGrowsAndAFollowerKeepsItsOffset() => Isolated.Run(() =>
        {
            StartTests.Run("", 1f);
            Transform target = GameObject.Find("DriftingCloud").transform;
            for (int i = 0; i < 5; i++) ParticleSpawner.Instance.RequestParticle(Type.Crash, Vector3.zero);
            GameObject follower = ParticleSpawner.Instance.RequestParticleWithReference(Type.Crash, target.position + new Vector3(0, 5, 0), target);
            Assert.Equal(6, ParticleSpawner.Instance._pools[Type.Crash].Count);
            Vector3 from = target.position;
            EngineHost.RunFrames(6);
            Assert.True(follower.activeSelf);
            Assert.NotEqual(from, target.position);
            Assert.True(Vector3.Distance(target.position + new Vector3(0, 5, 0), follower.transform.position) < 1e-3f);
        });

        // The master slider sets the mixer's value in dB; the workshop switches to its snapshot.
        [Fact]
        public void MixerFollowsTheAudioOptionsAndTheStateSwitchesTheSnapshot() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToMainMenu + "5 click ButtonShowOptions\n6 type uiSliderMasterVolume 0.5\n7 click ButtonBack\n8 click ButtonStartLevel", 9f);
            AudioManager audio = AudioManager.Instance;
            Assert.True(audio.MasterMixer.GetFloat("volMaster", out float db));
            Assert.Equal(-6.02f, db, 2);
            Assert.Same(audio.workshopSnap, Current(audio.MasterMixer));
            Assert.Equal(0.5f, audio.SaveSet.AUDIO_VOL_MASTER, 2);
        });

        [Fact]
        public void SilentSliderIsTheMixerFloorAndTheMenuHasItsSnapshot() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToMainMenu + "5 click ButtonShowOptions\n6 type uiSliderSfxVolume 0", 7f);
            Assert.True(AudioManager.Instance.MasterMixer.GetFloat("volSfx", out float db));
            Assert.Equal(-80f, db);
            Assert.Equal(-80f, AudioManager.CalculateToDecibel(0));
            Assert.Same(AudioManager.Instance.menuSnap, Current(AudioManager.Instance.MasterMixer));
        });

        // The hub's ambient props go off one a frame in a level and come back in the menu.
        [Fact]
        public void HubPropsShowInTheirStatesOnly() => Isolated.Run(() =>
        {
            // Launched from the hangar, and the run quit to the main menu from the pause.
            StartTests.Run(StartTests.ToLevel + "10.5 press Pause\n10.8 click ButtonStartMainMenu\n11 click button2", 9f);
            Transform props = GameObject.Find("HubAmbientProps").transform;
            Assert.All(props.Cast<Transform>(), c => Assert.True(c.gameObject.activeSelf));
            for (int i = 0; i < 120 && GameView.Instance.CurrentState != GameModel.State.LEVEL; i++) EngineHost.Frame();
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            Assert.False(props.GetChild(0).gameObject.activeSelf);
            EngineHost.RunFrames(3);
            Assert.All(props.Cast<Transform>(), c => Assert.False(c.gameObject.activeSelf));
            for (int i = 0; i < 180 && GameView.Instance.CurrentState != GameModel.State.MAIN_MENU; i++) EngineHost.Frame();
            Assert.Equal(GameModel.State.MAIN_MENU, GameView.Instance.CurrentState);
            EngineHost.RunFrames(3);
            Assert.All(props.Cast<Transform>(), c => Assert.True(c.gameObject.activeSelf));
        });

        // The windmill turns at its speed in degrees a second.
        [Fact]
        public void WindmillTurnsOverFrames() => Isolated.Run(() =>
        {
            StartTests.Run("", 1f);
            Transform mill = GameObject.Find("HubWindmill").transform;
            float before = mill.eulerAngles.y;
            EngineHost.RunSeconds(1f);
            Assert.Equal(30f, Mathf.DeltaAngle(before, mill.eulerAngles.y), 0);
        });

        // The camera's effects, the hub's moving props, the guns' shot sound and the plane's
        // damage smoke and layer ring, each acting on the world as the run goes.
        [Fact]
        public void TheWorldsSmallEffectsActInPlay() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToLevel + "12 press ShootWeapon 0.5", 12.1f);
            Camera camera = Camera.main;
            Assert.Equal((800f, DepthTextureMode.Depth), (camera.layerCullDistances[8], camera.depthTextureMode));
            Assert.Equal(1 << 11, camera.transform.Find(Evdarel.ParticleCamera.ParticlesCamera.PARTICLES_CAMERA_NAME).GetComponent<Camera>().cullingMask);
            Assert.Equal(0, camera.cullingMask & (1 << 11));
            PlayerView player = GameView.Instance.LevelView.Player0;
            Assert.Contains(player.GetComponentsInChildren<AudioActionObject>(), a => a.GetComponent<AudioSource>().isPlaying);
            Transform ring = player.transform.Find("LayerRing");
            Assert.Equal((300f, 33), (ring.position.y, ring.GetComponent<LineRenderer>().positionCount));
            var firework = GameObject.Find("HubFirework");
            Assert.False(firework.GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(12.5f, firework.transform.position.z, 0);

            Transform lantern = GameObject.Find("HubLanternGlow").transform, cloud = GameObject.Find("DriftingCloud").transform;
            (float scale, float drift) = (lantern.localScale.x, cloud.position.z);
            ISkyActorView enemy = Object.FindObjectsOfType<MonoBehaviour>().OfType<ISkyActorView>().First(a => a.ActorType != ActorType.Player);
            player.GotAttackedBy(enemy, player.Model.healthSystem.MaxHealth * 0.3f);
            EngineHost.RunSeconds(0.3f);
            Assert.NotEqual(scale, lantern.localScale.x);
            Assert.Equal(drift + 0.6f, cloud.position.z, 1);
            // A smoke more for each quarter of the health lost.
            float damage = 100f - 100f * player.Model.healthSystem.Percentage;
            Assert.Equal(new[] { 1, 2, 3 }.Select(i => damage > 25f * i), new[] { 1, 2, 3 }.Select(i => player.transform.Find("DamageSmoke" + i).gameObject.activeSelf));
            Assert.Contains(true, new[] { 1, 2, 3 }.Select(i => player.transform.Find("DamageSmoke" + i).gameObject.activeSelf));
        });

        // The splash's fades end at their colours; in the hangar the launch arrow blinks and sways and
        // the propeller icon turns; the hangar's fan turns at full speed in the hub and slower in the run.
        [Fact]
        public void TheScreensMovingPartsActWhileTheirScreenShows() => Isolated.Run(() =>
        {
            StartTests.Run(ToWorkshop + "6 click ButtonStartHangar\n7 click ButtonStartLevel", 6.5f);
            GameObject backdrop = Object.FindObjectsOfType<Image>(true).First(i => i.name == "SplashBackdrop").gameObject;
            Assert.Equal(1f, backdrop.GetComponent<Image>().color.a);
            Assert.Null(backdrop.GetComponent<FadeOutAlpha>());
            Transform arrow = GameObject.Find("LaunchArrow").transform, propeller = GameObject.Find("PropellerIcon").transform, fan = GameObject.Find("HangarFan").transform;
            (float alpha, float y, float turn, float fanTurn) = (arrow.GetComponent<Image>().color.a, ((RectTransform)arrow).anchoredPosition3D.y, propeller.eulerAngles.z, fan.eulerAngles.z);
            EngineHost.RunSeconds(0.25f);
            Assert.NotEqual(alpha, arrow.GetComponent<Image>().color.a);
            Assert.NotEqual(y, ((RectTransform)arrow).anchoredPosition3D.y);
            Assert.Equal(45f, Mathf.DeltaAngle(turn, propeller.eulerAngles.z), 1);
            Assert.Equal(22.5f, Mathf.DeltaAngle(fanTurn, fan.eulerAngles.z), 1);
            EngineHost.RunSeconds(1f);
            Assert.Equal(GameModel.State.LEVEL_RISE, GameView.Instance.CurrentState);
            fanTurn = fan.eulerAngles.z;
            EngineHost.RunSeconds(0.25f);
            Assert.Equal(11.25f, Mathf.DeltaAngle(fanTurn, fan.eulerAngles.z), 1);
        });
    }
}
