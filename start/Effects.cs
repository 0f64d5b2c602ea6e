using System.Linq;
using Evdarel;
using Evdarel.Audio;
using Evdarel.Effects;
using Evdarel.Items;
using Evdarel.Effects.DepthOutliner;
using Evdarel.ParticleCamera;
using Evdarel.Particles;
using Evdarel.SoundFX;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Start
{
    // The world's small effects and sounds (Level scene): the main camera's culling, outline and
    // particle camera; the guns' shot sound and the harpoon rope's strain sound; the plane's damage
    // smoke and layer ring; the particle pool's returns; the hub's moving props; the hangar's build
    // hologram and fan; and the screens' moving texts and icons.
    public static partial class Scenes
    {
        // A child part of a prefab, built inactive so that nothing of it wakes before the prefab is used.
        static GameObject PrefabPart(string name, GameObject prefab, params System.Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var c in components) go.AddComponent(c);
            go.transform.SetParent(prefab.transform, false);
            return go;
        }

        static void ActivateAsset(GameObject go)
        {
            Asset(go);
            go.SetActive(true);
        }

        static AudioClip Sound(string name) => AudioClip.Create(name, 22050, 1, 44100, false);

        static void BuildEffects()
        {
            GameObject camera = Camera.main.gameObject;
            var culling = camera.AddComponent<CameraCullingMask>();
            (culling.groundDistance, culling.cityDistance, culling.cloudDistance) = (800, 600, 1500);
            typeof(DepthOutliner).GetField("_outlinerMaterial", Fields).SetValue(camera.AddComponent<DepthOutliner>(), new Material((Shader)null) { name = "DepthOutliner" });
            typeof(ParticlesCamera).GetField("_particleMask", Fields).SetValue(camera.AddComponent<ParticlesCamera>(), (LayerMask)(1 << 11));
            camera.AddComponent<CameraLerper>();
            camera.AddComponent<CameraLerperTrigger>();

            // Each gun sounds its shot into the players' weapon group of the effects mixer.
            new AudioMixerGroup(Object.FindObjectOfType<AudioManager>()._sfxMixer, "SfxWeaponsPlayer");
            foreach (Transform weapon in ItemManagerView.Instance.Model.weaponPrefabs)
            {
                var audio = PrefabPart("GunAudio", weapon.gameObject);
                audio.AddComponent<AudioActionObject>().sfxClip = Sound("Shot");
                ActivateAsset(audio);
            }

            // The rope strains audibly when pulled tight: a fade, a random pitch, then the player.
            GameObject rope = ItemManagerView.Instance.Model.harpoonPrefab.GetComponent<HarpoonGunView>().harpoonManagerPrefab.gameObject;
            rope.AddComponent<AudioSource>().clip = Sound("RopeStrain");
            var player = rope.AddComponent<SFXPlayer>();
            var pitch = rope.AddComponent<PitchRandomizerSFX>();
            typeof(PitchRandomizerSFX).GetField("_nextEffect", Fields).SetValue(pitch, player);
            var fade = rope.AddComponent<FadeSFX>();
            typeof(FadeSFX).GetField("_nextEffect", Fields).SetValue(fade, pitch);
            typeof(FadeSFX).GetField("_fadeCurve", Fields).SetValue(fade, AnimationCurve.Linear(0f, 0f, 1f, 1f));
            typeof(ConstrainedRope).GetField("_effect", Fields).SetValue(rope.GetComponent<ConstrainedRope>(), fade);

            // The plane smokes more as it takes damage, and a ring marks its layer's height around it.
            GameObject plane = ItemManagerView.Instance.Model.Player;
            plane.AddComponent<ParticleLifeShower>().damageParticleSystems = new[] { 1, 2, 3 }.Select(i =>
            {
                var smoke = PrefabPart("DamageSmoke" + i, plane, typeof(ParticleSystem));
                ActivateAsset(smoke);
                return smoke;
            }).ToArray();
            var ring = PrefabPart("LayerRing", plane, typeof(LineRenderer));
            var circle = ring.AddComponent<LineCircle>();
            (circle.segments, circle.xradius, circle.yradius) = (32, 20f, 20f);
            ActivateAsset(ring);

            // Pooled effects go back to the pool once their particles are gone; a deflected harpoon's sparks after a time.
            var pool = Object.FindObjectOfType<ParticleSpawner>();
            foreach (GameObject effect in pool.allParticles) effect.AddComponent<PoolOnStop>();
            pool.allParticles[(int)ParticleSpawner.ParticleType.HarpoonDeflect].AddComponent<DestroyTimed>().destroytime = 3f;

            // The hub's props move by themselves.
            var lantern = new GameObject("HubLanternGlow").AddComponent<SinusScale>();
            typeof(SinusScale).GetField("scaleSpeed", Fields).SetValue(lantern, 2f);
            typeof(SinusScale).GetField("sinusAmplitude", Fields).SetValue(lantern, 1f);
            typeof(SinusScale).GetField("keepSinusPositive", Fields).SetValue(lantern, true);
            var buoy = Node("Buoy", new GameObject("HubBuoy").transform).AddComponent<SwayMeByAxis>();
            (buoy.intensity, buoy.swayY) = (2f, true);
            new GameObject("DriftingCloud").AddComponent<TranslateMe>().speed = 2f;
            new GameObject("HubSignpost").AddComponent<LookAtTarget>().Target = camera.transform;
            var windmill = GameObject.Find("HubWindmill");
            var sharp = windmill.AddComponent<SetAnimationSharp>();
            (sharp.anim, sharp.clip) = (windmill.AddComponent<Animation>(), new AnimationClip { name = "Spin", length = 2f });
            var firework = new GameObject("HubFirework", typeof(ParticleSystem));
            var fireworkMain = firework.GetComponent<ParticleSystem>().main;
            fireworkMain.loop = true;
            firework.GetComponent<ParticleSystem>().Play();
            firework.AddComponent<CFX_AutoStopLoopedEffect>();
            firework.AddComponent<CFX_Demo_Translate>().speed = 5f;
            new GameObject("FireworkCamera", typeof(Camera)).AddComponent<CFX_Demo_RotateCamera>().rotationCenter = firework.transform;
            new GameObject("TestCamera", typeof(Camera)).AddComponent<Test.CameraTest>().transform.position = new Vector3(0f, 50f, -100f);
            // Markers the editor draws around the layers' fish grounds.
            Object.FindObjectsOfType<Level>().ToList().ForEach(l => l.FishContainer.gameObject.AddComponent<DrawEditorCircle>());

            // The hangar builds the plane as a hologram that appears from nothing.
            var hologram = new GameObject("BuildHologram", typeof(MeshRenderer));
            hologram.SetActive(false);
            hologram.transform.SetParent(GameObject.Find("PlaneMount_Base").transform, false);
            hologram.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "NanoBuild" };
            Node("BuildSparks", hologram.transform, typeof(ParticleSystem));
            typeof(NanoBuildEffect).GetField("_appearCurve", Fields).SetValue(hologram.AddComponent<NanoBuildEffect>(), AnimationCurve.Linear(0f, 0f, 1f, 1f));
            hologram.AddComponent<SetRenderQueue>().RenderQueue = 3100;
            hologram.SetActive(true);
            // Its fan turns at full speed in the hub and slows while a run is on.
            var fan = new GameObject("HangarFan").AddComponent<StateDependentRotateMeByAxis>();
            (fan.speed, fan.rotateZ) = (90f, true);
            fan.ActivateStates = new() { GameModel.State.WORKSHOP, GameModel.State.CUSTOMISATION };
            fan.DeactivateStates = new() { GameModel.State.LEVEL, GameModel.State.LEVEL_RISE };

            BuildScreenEffects();
        }

        static Transform ScreenContent(string canvas) => GameObject.Find(canvas).transform.GetChild(0).GetChild(0);

        // The screens' moving texts and icons.
        static void BuildScreenEffects()
        {
            // The splash fades its backdrop and caption in.
            Transform splash = ScreenContent("SplashCanvas");
            var backdrop = UI<Image>("SplashBackdrop", splash);
            backdrop.gameObject.AddComponent<FadeOutAlpha>().theGraphic = backdrop;
            var caption = UI<Text>("SplashCaption", splash);
            caption.gameObject.AddComponent<FadeOutAlphaText>().theGraphic = caption;
            // The start screen's prompt blinks; the main menu's title fades in letter by letter.
            UI<Text>("PressAnyButton", ScreenContent("StartCanvas")).gameObject.AddComponent<TextBlinker>().SetSpeed(3f);
            var title = UI<Text>("MenuTitle", ScreenContent("MainMenuCanvas"));
            title.text = Application.productName;
            title.gameObject.AddComponent<FadeInUIText>().theTextComponent = title;
            // The hangar points at its launch with a blinking, swaying arrow and a turning propeller.
            Transform hangar = ScreenContent("HangarCanvas");
            var arrow = UI<Image>("LaunchArrow", hangar).gameObject;
            arrow.AddComponent<ImageBlinker>().SetSpeed(4f);
            var sway = arrow.AddComponent<Effect_SwayIt>();
            (sway.doesY, sway.strength) = (true, 5f);
            var propeller = UI<RotateMeByAxisUI>("PropellerIcon", hangar);
            (propeller.rotateZ, propeller.speed) = (true, 180f);
            // The HUD's fuel warning blinks; the save indicator's icon turns while it shows.
            var warning = UI<Image>("FuelWarning", ScreenContent("GameCanvas"));
            warning.gameObject.AddComponent<Effect_Blinkit>().theImage = warning;
            var spinner = UI<Image>("SavingIcon", GameObject.Find("SaveLoadCanvas").transform).gameObject.AddComponent<LoadingIconRotator>();
            typeof(LoadingIconRotator).GetField("StandStillTime", Fields).SetValue(spinner, 0.25f);
            typeof(LoadingIconRotator).GetField("RotationTime", Fields).SetValue(spinner, 0.5f);
            typeof(LoadingIconRotator).GetField("RotationEasing", Fields).SetValue(spinner, AnimationCurve.Linear(0f, 0f, 1f, 1f));
        }
    }
}
