/*
 * Shows a timed flash message when the player comes within VisibilityRadius and within
 * HeightDistanceTolerance vertically during unpaused level play, repeating it at most once every
 * ShowDuration plus one second.
 */
using CydaNix.UI.Dialogue;
using UnityEngine;
using Evdarel;

public class NearNotifier : MonoBehaviour
{
    public string Message = "Your message";
    public Sprite Icon;
    public float HeightDistanceTolerance = 10f;
    public float VisibilityRadius = 10f;
    public float ShowDuration = 10f;

    private SphereCollider SC;
    private float notificationShown;


    void Awake()
    {

    }


    /// <summary>
    /// Compares squared distances: with Distance 10 the limit is 100, so a player 8 units away (64)
    /// counts as near.
    /// </summary>
    bool isNear(float Distance)
    {
        if ((transform.position - Evdarel.GameView.Instance.LevelView.PlayerTransform.position).sqrMagnitude < Mathf.Pow(Distance, 2))
        {
            return true;
        }
        return false;
    }

    void FixedUpdate()
    {
        if (Evdarel.GameView.Instance.Paused || Evdarel.GameView.Instance.CurrentState != Evdarel.GameModel.State.LEVEL) return;

        if (isNear(VisibilityRadius))
        {
            // notificationShown starts at 0, so with the default ShowDuration of 10 the first
            // message can only appear once Time.time passes 11 s, and later ones at least 11 s
            // apart.
            if(Time.time > notificationShown + ShowDuration + 1) {


                ShowNotification();
            } 
                
        }
    }

    void ShowNotification()
    {
        // A failed height check leaves notificationShown unchanged, so the check runs again on the
        // next physics step.
        if(!isSameHeight()) return;
        notificationShown = Time.time;

        Announcer.Instance.ShowFlash(new AnnouncerDetails
        {
            announcement = Message,
            time = ShowDuration
        });
    }

    bool isSameHeight()
    {
        float distance;
        var playerPos = Evdarel.GameView.Instance.LevelView.PlayerTransform.position;

        // Only the vertical gap counts here; the overall range is checked by isNear.
        distance = Mathf.Abs(playerPos.y - transform.position.y);

        if (distance < HeightDistanceTolerance)
        {
            return true;
        }

        return false;
    }

}
