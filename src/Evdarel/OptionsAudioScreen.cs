/*
 * Audio options sub-screen whose only wired action sends the game back to the main options state.
 */
using System;
using CydaNix.UI.Dialogue;
using Evdarel.SaveSystem;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Evdarel.Audio;


namespace Evdarel
{
    public class OptionsAudioScreen : MonoBehaviour
    {

        public void OnEnable()
        {
            
        }

        public void OnDisable()
        {

        }


        public void ButtonBack()
        {
            GameView.Instance.SetGameState(GameModel.State.OPTIONS);
        }

        /// <summary>
        /// When the event carries true, shows a confirm dialogue: Cancel carries no action and Wipe
        /// deletes every save through SingletonSaveSystem.DeleteAll. The texts are passed as keys,
        /// with no LanguageManager lookup and isRaw left unset.
        /// </summary>
        private void OnDebugResetGameProgress(object sender, EventArgs<bool> e)
        {
            if (e.Value)
            {
                Announcer.Instance.ShowModal(new ModalDialogueDetails
                {
                    question = ("MODAL_TEXT_QUESTION_REALLYDELETEPROGRESS"),
                    button1Details = new EventButtonDetails
                    {
                        buttonTitle = ("SNIPPET_TEXT_CANCEL"), action = null
                    },
                    button2Details = new EventButtonDetails
                    {
                        buttonTitle = ("SNIPPET_TEXT_WIPE"),
                        action = delegate { SingletonSaveSystem.Instance.DeleteAll(); }
                    }
                });
            }    
        }

    }
}
