/*
 * Forwards any collision with an object tagged Player to the dive manager, passing the player's
 * current position.
 */
using UnityEngine;
using Evdarel;

namespace Evdarel
{
    public class ReportCollisionWithPlayer : MonoBehaviour
    {

        void OnCollisionEnter(Collision col)
        {
            if (col.gameObject.tag == "Player")
            {
                GameView.Instance.LevelView.DiveManager.ReportCollision(GameView.Instance.LevelView.PlayerTransform.position);
            }
        }
    }
}
