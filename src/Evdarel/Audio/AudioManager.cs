/*
 * Central audio controller. One instance, stored in a static field on Awake, switches mixer
 * snapshots as the game state changes, applies saved volume settings to the master mixer and
 * layers boss music by stage. Volume levels are kept as 0..1 slider values in an
 * AudioOptionSaveSet persisted under a player-prefs key; LoadSettings reads or seeds them, and
 * Initalize converts them to decibels. Boss music starts when EnemyNotifier reports a boss coming
 * in, follows that boss's health changes through bossMusicTransition, and hands back to level
 * snapshots when the boss leaves. OnDestroy undoes the static event subscriptions made in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using CydaNix.Util;
using System.Linq;
using Evdarel;

namespace Evdarel.Audio
{
    public partial class AudioManager : MonoListener
    {
        /// <summary>
        /// When true, the layer-specific level snapshot is chosen on entering LEVEL_RISE. When
        /// false, it is chosen on returning to LEVEL from LEVEL_RISE.
        /// </summary>
        public bool FadeLevelTracksOnAscend = true;

        public enum UISFXSoundType
        {
            NONE, SUBMIT, CANCEL, SELECT
        }

        [Header("Mixers")]
        public AudioMixer _masterMixer;
        public AudioMixer _musicMixer;
        public AudioMixer _levelMixer;
        public AudioMixer _sfxMixer;

        [Header("Master Snapshots")]
        public AudioMixerSnapshot normalSnap;
        public AudioMixerSnapshot pauseSnap;


        [Header("Music Snapshots")]
        public AudioMixerSnapshot menuSnap;
        public AudioMixerSnapshot hangarSnap;
        public AudioMixerSnapshot workshopSnap;
        public AudioMixerSnapshot levelSnap;
        public AudioMixerSnapshot diveSnap;
        public AudioMixerSnapshot menuEndSnap;
        public AudioMixerSnapshot idleScreenMusic;
        public AudioMixerSnapshot storyScreenMusic;
        public AudioMixerSnapshot endCreditsScreenMusic;

        [Header("Level Music Snapshots")]
        public AudioMixerSnapshot[] levelSnapshots;
        public AudioMixerSnapshot[] bossSnapshots;

        [Header("Additional Sources")]
        public AudioSource diveAudioSource;
        public AudioSource ascenAudioSource;

        private static AudioManager _instance;

        private AudioOptionSaveSet _currentAudioSaveSet;

        private string PP_KEY_AUDIO_SAVE_SET = "PPKEY_AudioOptionsSaveSet";

        /// <summary>
        /// Boss progress mapped onto bossSnapshots: lerpedStage is the fractional index and
        /// roundedLerpedStage is the index actually used.
        /// </summary>
        private int roundedLerpedStage;
        private float lerpedStage;

        public AudioSource[] bossStageSources;

        [Header("Menu SFX")]
        public AudioSource UISFXSource;
        public AudioClip GoingThroughMenu_Submit;
        public AudioClip GoingThroughMenu_Cancel;
        public AudioClip GoingThroughMenu_Select;

        /// <summary> Play a sound for a certain type of menu action. </summary>
        public void PlayUISound(UISFXSoundType sfxtype)
        {
            // NONE plays nothing; SUBMIT keeps the submit clip chosen as the default below.
            if(sfxtype == UISFXSoundType.NONE) return;
            AudioClip UISFXSound = GoingThroughMenu_Submit;
            switch(sfxtype) {
                case UISFXSoundType.CANCEL:
                    UISFXSound = GoingThroughMenu_Cancel;
                    break;
                case UISFXSoundType.SELECT:
                    UISFXSound = GoingThroughMenu_Select;
                    break;
            }
            // PlayOneShot lets overlapping menu sounds play together on the one source.
            UISFXSource.PlayOneShot(UISFXSound);
        }

        /// <summary>
        /// One entry per mixer group. UpdateAudioSources switches the entry's sources on or off
        /// according to its named exposed volume parameter.
        /// </summary>
        [Serializable]
        private struct AudioGroups
        {
            public AudioMixer Mixer;
            public string VolumeParameter;
            public AudioSource[] GroupSources;
        }
        [Header("Audio Groups")]
        [SerializeField]
        private AudioGroups[] _groups;

        public AudioMixer MasterMixer { get { return _masterMixer; } }
        public AudioMixer MusicMixer { get { return _musicMixer; } }
        public AudioMixer LevelMixer { get { return _levelMixer; } }
        public AudioMixer SfxMixer { get { return _sfxMixer; } }

        public static AudioManager Instance { get { return _instance; } }
        /// <summary>
        /// Each read reloads from player prefs, replacing the in-memory set with the stored,
        /// clamped one.
        /// </summary>
        public AudioOptionSaveSet SaveSet { get { LoadSettings(); return _currentAudioSaveSet; } }
        
        public void Awake()
        {
            // The last Awake wins. AudioActionObject and AudioUIButtons reach the manager through
            // Instance when they have no mixer group assigned.
            _instance = this;
            RegisterGameState();
            LevelModel.OnLevelChanged += OnLevelChanged;
            EnemyNotifier.OnBossInBoundMusic += onBossInBound;
            EnemyNotifier.OnBossOutBoundMusic += onBossOutBound;
        }

        public void Start()
        {
            // Settings must be loaded before Initalize, which reads _currentAudioSaveSet.
            LoadSettings();
            Initalize();
        }

        /// <summary>
        /// -1 means no boss snapshot is active. Every real stage index differs from it, so the
        /// first transition after a reset always applies a snapshot.
        /// </summary>
        private int currentBossStage = -1;

        public void Initalize()
        {
            float volMaster;
            float volSound;
            float volSfx;

            // Example: a slider value of 0.5 becomes 20 * log10(0.5) ≈ -6 dB, and 1 becomes 0 dB.
            volMaster = CalculateToDecibel(_currentAudioSaveSet.AUDIO_VOL_MASTER);
            volSound = CalculateToDecibel(_currentAudioSaveSet.AUDIO_VOL_SOUND);
            volSfx = CalculateToDecibel(_currentAudioSaveSet.AUDIO_VOL_SFX);

            // Zero or negative values mute the channel at -80 dB, the mixer's floor.
            if(_currentAudioSaveSet.AUDIO_VOL_MASTER <= 0)volMaster = -80f;
            if(_currentAudioSaveSet.AUDIO_VOL_SOUND <= 0)volSound = -80f;
            if(_currentAudioSaveSet.AUDIO_VOL_SFX <= 0)volSfx = -80f;

            // These names must match parameters exposed on the master mixer. SetFloat returns
            // false and changes nothing when a name does not match.
            MasterMixer.SetFloat("volMaster", volMaster);
            MasterMixer.SetFloat("volSound", volSound);
            MasterMixer.SetFloat("volSfx", volSfx);
        }

        public override void OnDestroy ()
        {
            // Removes the static event subscriptions made in Awake so they no longer call into
            // this destroyed manager.
            LevelModel.OnLevelChanged -= OnLevelChanged;
            EnemyNotifier.OnBossInBoundMusic-= onBossInBound;
            EnemyNotifier.OnBossOutBoundMusic-= onBossOutBound;
            _instance = null;
            base.OnDestroy();
        }

        private void onBossHealthChanged(object sender, EventArgs<float> e)
        {
            // The sender is taken to be the boss's ISkyActorView, because onBossInBound subscribes
            // this handler on that view.
            ISkyActorView sav = (ISkyActorView)sender;

            bossMusicTransition(sav);
        }

        private void bossMusicTransition(ISkyActorView sav)
        {

            // A boss with neither known component stays at stage 0.
            lerpedStage = 0;
            roundedLerpedStage = 0;
            if (sav.myTransform.GetComponent<ZeppelinAIView>() != null)
            {
                var zeppelinAI = sav.myTransform.GetComponent<ZeppelinAIView>();
                // Maps stage progress onto snapshot indices. Example: with 3 boss snapshots and 4
                // stages, CurrentStage 1 gives InverseLerp 0.25, times 3 = 0.75, rounded to 1.
                // CurrentStage 4 gives 3, capped to 2, the last index.
                lerpedStage = Mathf.Min(bossSnapshots.Length - 1, bossSnapshots.Length * Mathf.InverseLerp(0, zeppelinAI.Model.nrOfStages, zeppelinAI.Model.CurrentStage));
            }
            else if (sav.myTransform.GetComponent<BossSSWhaleStateController>() != null)
            {
                var bossShip = sav.myTransform.GetComponent<BossSSWhaleStateController>();
                lerpedStage = Mathf.Min(bossSnapshots.Length-1,bossSnapshots.Length*Mathf.InverseLerp(0,bossShip.Stages.Length,bossShip.CurrentStage));
            }
            roundedLerpedStage = Mathf.RoundToInt(lerpedStage);

            int i = 0;
            //Play Sources!
            for (i = 0; i < bossStageSources.Length; i++)
            {
                // Runs before the stage check so the layered boss sources keep playing on every
                // call, even when the snapshot does not change.
                if (!bossStageSources[i].isPlaying)
                {
                    bossStageSources[i].enabled = true;
                    bossStageSources[i].Play();
                }
            }

            // Only a stage change starts a new one-second snapshot fade; further health changes
            // within a stage do nothing more.
            if (roundedLerpedStage == currentBossStage)
            {
                return;
            }
            
            AudioMixerSnapshot snap = bossSnapshots[roundedLerpedStage];
            snap.TransitionTo(1.0f);
            currentBossStage = roundedLerpedStage;
        }
        private void onBossInBound(ISkyActorView sav, string bossName)
        {
            // Each health change on this boss re-evaluates its stage; onBossOutBound removes this
            // handler.
            sav.OnHealthChanged += onBossHealthChanged;
            bossMusicTransition(sav);
        }

        private void onBossOutBound(ISkyActorView sav)
        {
            sav.OnHealthChanged -= onBossHealthChanged;
            // Reset so that the next boss's first stage always transitions.
            currentBossStage = -1;
            // levelSnap is applied first. Then, if a level view exists, the snapshot for the
            // current layer follows.
            levelSnap.TransitionTo(1.0f);


            //Stop Sources!
            for (int i = 0; i < bossStageSources.Length; i++)
            {
                if (bossStageSources[i].isPlaying)
                {
                    bossStageSources[i].Stop();
                    bossStageSources[i].enabled = false;
                }
            }
            if(GameView.Instance.LevelView != null)
            transitionToSpecificLevelSnap(GameView.Instance.LevelView.CurrentLayer);
        }

        public void OnLevelChanged(object sender, EventArgs<int> e)
        {
        }
        
        /// <summary>
        /// Each state fades to its own snapshot, and the number is the fade time in seconds. States
        /// not listed leave the current snapshot as it is.
        /// </summary>
        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            switch (e.Value) {
                case GameModel.State.ENDCREDITS_SCREEN:
                    endCreditsScreenMusic.TransitionTo(0.5f);
                    break;
                case GameModel.State.STORY_SCREEN:
                    storyScreenMusic.TransitionTo(0.5f);
                    break;
                case GameModel.State.IDLE_SCREEN:
                    idleScreenMusic.TransitionTo(0.5f);
                    break;
                case GameModel.State.MAIN_MENU:
                case GameModel.State.START:
                case GameModel.State.CINEMATICS_SCREEN:
                    menuSnap.TransitionTo(2.0f);
                    break;
                case GameModel.State.LEVEL:
                    // Source groups are enabled or disabled to match their mixer volumes before
                    // the level music comes in.
                    UpdateAudioSources();
                    levelSnap.TransitionTo(1.0f);
                    // With fading on ascent turned off, the layer snapshot is applied here, when
                    // play resumes after a rise, instead of at LEVEL_RISE.
                    if (!FadeLevelTracksOnAscend && GameView.Instance.LastState == GameModel.State.LEVEL_RISE)
                    {
                        transitionToSpecificLevelSnap(GameView.Instance.LevelView.CurrentLayer);
                    }
                    break;
                case GameModel.State.LEVEL_RISE:
                    if (FadeLevelTracksOnAscend)
                    {
                        // Layer 1 is used when no level view exists yet.
                        var currentLayer = 1;
                        if (GameView.Instance.LevelView != null)
                        {
                            currentLayer = GameView.Instance.LevelView.CurrentLayer;
                        }

                        transitionToSpecificLevelSnap(currentLayer);
                    }
                    // The ascent sound starts only if it is not already playing, so repeated
                    // LEVEL_RISE states do not restart it.
                    if(!ascenAudioSource.isPlaying)
                    {
                        ascenAudioSource.Play();
                    }
                    break;
                case GameModel.State.PAUSE:
                    pauseSnap.TransitionTo(1.0f);
                    break;
                case GameModel.State.DIVE:
                    // Play restarts the dive sound from the beginning each time DIVE is entered.
                    diveAudioSource.Play();
                    diveSnap.TransitionTo(1.0f);
                    break;
                case GameModel.State.RETURN_HOME:
                case GameModel.State.CRASH_HOME:
                    menuEndSnap.TransitionTo(1.5f);
                    break;
                case GameModel.State.GAME_OVER:
                case GameModel.State.GAME_WON:
                    menuEndSnap.TransitionTo(0.5f);
                    break;
                case GameModel.State.WORKSHOP:
                case GameModel.State.WORKBENCH:
                case GameModel.State.SHOP:
                case GameModel.State.ENCYCLOPEDIA:
                    workshopSnap.TransitionTo(1.0f);
                    break;
                case GameModel.State.CUSTOMISATION:
                    hangarSnap.TransitionTo(1.0f);
                    break;
            }
        }

        private void UpdateAudioSources()
        {
            // The enabled state of each group's first source stands for the whole group, so every
            // group needs at least one source.
            for (int i = _groups.Length - 1; i >= 0; i--)
            {
                var groupData = _groups[i];
                float vol;

                // Groups whose parameter cannot be read from their mixer are skipped.
                if (!groupData.Mixer.GetFloat(groupData.VolumeParameter, out vol)) { continue; }

                var changeToggle = false;
                var enableToggle = false;

                // A volume above -80 dB with the group off turns all of its sources on. At or
                // below -80 dB with the group on, it turns them all off. Otherwise nothing
                // changes.
                if (vol > -80f && !groupData.GroupSources[0].enabled)
                {
                    changeToggle = true;
                    enableToggle = true;
                }
                else if (vol <= -80f && groupData.GroupSources[0].enabled)
                {
                    changeToggle = true;
                }

                if (!changeToggle) { continue; }

                for (int j =  groupData.GroupSources.Length - 1; j >= 0; j--)
                {
                    groupData.GroupSources[j].enabled = enableToggle;
                }
            }
        }

        public void LoadSettings()
        {
            // With no stored set, one is built from the mixer's current values and saved at once.
            if (Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.HasKey(PP_KEY_AUDIO_SAVE_SET))
            {
                _currentAudioSaveSet = PlayerPrefsSerializer.Load(PP_KEY_AUDIO_SAVE_SET) as AudioOptionSaveSet;
            }
            else
            {
                _currentAudioSaveSet = AudioOptionSaveSet.CreateFromMixer(MasterMixer);
                PlayerPrefsSerializer.Save(PP_KEY_AUDIO_SAVE_SET, _currentAudioSaveSet);
            }

            // Caps each level at 1 (0 dB), so stored values above full volume are never applied.
            // Zero or negative values are left for Initalize to mute.
            _currentAudioSaveSet.AUDIO_VOL_MASTER = Mathf.Min(_currentAudioSaveSet.AUDIO_VOL_MASTER, 1f);
            _currentAudioSaveSet.AUDIO_VOL_SOUND = Mathf.Min(_currentAudioSaveSet.AUDIO_VOL_SOUND, 1f);
            _currentAudioSaveSet.AUDIO_VOL_SFX = Mathf.Min(_currentAudioSaveSet.AUDIO_VOL_SFX, 1f);
        }

        public void SaveSettings(AudioOptionSaveSet newSaveSet)
        {
            // The set is stored by reference and saved immediately but not pushed to the mixer;
            // Initalize does that.
            _currentAudioSaveSet = newSaveSet;
            PlayerPrefsSerializer.Save(PP_KEY_AUDIO_SAVE_SET, _currentAudioSaveSet);

        }

        public static float CalculateToDecibel(float sliderValue)
        {
            // Converts a 0..1 linear slider value to decibels: 0.1 gives -20 dB, and 0 or below
            // gives the -80 dB floor instead of negative infinity.
            return sliderValue <= 0 ? -80f : 20 * Mathf.Log10(sliderValue);
        }

        public static float CalculateToFloat(float decibel)
        {
            // Inverse of CalculateToDecibel: -20 dB gives 0.1 and 0 dB gives 1. -80 dB gives
            // 0.0001, not 0.
            return Mathf.Pow(10, (decibel / 20));
        }

    }
}
