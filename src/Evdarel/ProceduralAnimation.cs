/*
 * Serves as the base for scripted motion components and holds the shared interpolation state that
 * subclasses fill in: progress values, start and target positions, and rotations. It subscribes to
 * game state changes in Awake and unsubscribes in OnDestroy. PAUSE and STORY_SCREEN set paused and
 * make the parent rigidbody kinematic, LEVEL reverses both, and other states change nothing. Start
 * looks up the Pausable and the rigidbody, so subclasses overriding Awake, Start or OnDestroy must
 * call the base.
 */
using System;
using UnityEngine;
using Utils.Behaviours;

namespace Evdarel
{

    public class ProceduralAnimation : MonoBehaviour
    {
        public bool paused;
        public Pausable paus;
        public Rigidbody rigid;
        public float l;
        public float lRot;
        public float e;
        public float eRot;
        public Vector3 initalPos;
        public Vector3 targetPos;
        public Vector3 initalLocalRot;
        public Vector3 targetLocalRot;
        public Quaternion initalRot;
        public Quaternion targetRot;
      
        public virtual void Awake()
        {
            GameModel.AddOnGameStateChanged (onGameStateChanged);
        }

        public virtual void OnDestroy()
        {
            GameModel.RemoveOnGameStateChanged (onGameStateChanged);
        }

        void freeze()
        {
            rigid.isKinematic = true;
        }

        void unfreeze()
        {
            rigid.isKinematic = false;
        }

        public virtual void onGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            switch (e.Value) {
                case GameModel.State.PAUSE:
                case GameModel.State.STORY_SCREEN:
                    paused = true;
                    freeze();
                    break;
                case GameModel.State.LEVEL:
                    paused = false;
                    unfreeze();
                    break;
            }
        }

        public virtual void Start()
        {
            paus = GetComponent<Pausable>();
            rigid = GetComponentInParent<Rigidbody>();
        }

        /// <summary>
        /// The early return exits only this method, so an overriding subclass's own body still runs
        /// and has to check pause state itself.
        /// </summary>
        public virtual void FixedUpdate()
        {
            if(paused) {
                return;
            }
        }
    }

}
