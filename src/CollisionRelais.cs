/*
 * Forwards collisions on this object to an ISkyActorView found in its children or parents. It
 * copies that actor's tag and layer so this object is treated like the actor. The original tag and
 * layer, saved in Awake, are restored on disable. The relay removes itself on a game state change
 * when the view's last state is DIVE.
 */
using UnityEngine;

public class CollisionRelais : MonoBehaviour
{
    private Evdarel.ISkyActorView sav;
    private int origlayer;
    private string origtag;
    public Evdarel.ISkyActorView MySkyActor
    {
        get
        {
            return sav;
        }
    }

    public void Awake()
    {
        origlayer = gameObject.layer;
        origtag = gameObject.tag;
        Evdarel.GameModel.AddOnGameStateChanged(onGameStateChanged);
    }

    private void OnDestroy()
    {
        Evdarel.GameModel.RemoveOnGameStateChanged(onGameStateChanged);
    }

    private void onGameStateChanged(object sender, EventArgs<Evdarel.GameModel.State> e)
    {
        // Checks GameView's LastState rather than the event argument.
        if (Evdarel.GameView.Instance.LastState == Evdarel.GameModel.State.DIVE)
        {
            Destroy(this);
        }
    }

    void Start()
    {
        if (sav == null)
        {
            // Children are searched first, and that search includes this object itself.
            sav = GetComponentInChildren<Evdarel.ISkyActorView>();
        }

        if (sav == null)
        {
            sav = GetComponentInParent<Evdarel.ISkyActorView>();
        }

        if (sav != null)
        {
            gameObject.tag = sav.myTransform.gameObject.tag;
            gameObject.layer = sav.myTransform.gameObject.layer;
        }
    }
    void OnDisable()
    {
        // Start does not run again on re-enable, so the copied tag and layer are not reapplied
        // after this.
        gameObject.layer = origlayer;
        gameObject.tag = origtag;
    }


    void OnCollisionEnter(Collision col)
    {
        if (sav != null)
            sav.OnCollisionEnter(col);
    }
}
