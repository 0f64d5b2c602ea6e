/*
 * Detaches an object from its parent on demand, then keeps it at the world offset it had from that
 * parent, or from ParentOverride, while its rotation stays fixed. Awake captures the offset and
 * rotation. Start, a LEVEL state following ZEPPELIN_LEVEL_RISE, or Decouple performs the detach,
 * and the first two do so only when AutoDecouple is set. Entering MAIN_MENU or the Owner's
 * destruction destroys the object.
 */
using UnityEngine;
/// <summary>
/// decouples an object from a parent so it can move independently, then copies the movement of the parent
/// </summary>
public class DecoupleAndFollow : MonoBehaviour
{
    private Quaternion  rot;
    private Vector3     offset;
    private Transform   follow;

    public Evdarel.PlayerCoopView Owner;

    private bool decoupled;

    public bool AutoDecouple;
    public Transform ParentOverride;
    
    private void Awake()
    {
        Evdarel.GameModel.AddOnGameStateChanged( OnGameStateChanged );
        if (Owner != null)
        {            
            Owner.OnBeingDestroyed += onBeingDestroyed;
        }

        follow = transform.parent;
        // Offset is stored as parent minus child, which is why Update subtracts it; for example, a
        // parent at (5,0,0) and a child at (3,0,0) give (2,0,0).
        offset = follow != null ? follow.position - transform.position : transform.localPosition;

        if (ParentOverride != null)
        {
            follow = ParentOverride;
            offset = ParentOverride.transform.position - transform.position;
        }

        rot = transform.rotation;
    }

    private void Start()
    {
        if ( AutoDecouple )
        {
            decouple();
        }
    }

    private void OnDestroy()
    {
        Evdarel.GameModel.RemoveOnGameStateChanged(OnGameStateChanged);

        if ( Owner != null )
        {
            Owner.OnBeingDestroyed -= onBeingDestroyed;
        }
    }

    private void onBeingDestroyed(object sender, EventArgs<Evdarel.ISkyActorView> e)
    {
        Destroy(gameObject);
    }

    public void Decouple()
    {
        decouple();
    }

    /// <summary>
    /// Decouples the object from its parent
    /// </summary>
    private void decouple()
    {
        if ( decoupled )
        {
            return; // already decoupled
        }

        transform.SetParent(null);
        // Restores the rotation captured in Awake, since Update never changes rotation afterwards.
        transform.rotation = rot;
        decoupled = true;
    }

    private void OnGameStateChanged(object sender, EventArgs<Evdarel.GameModel.State> e)
    {
        switch( e.Value )
        {
            case Evdarel.GameModel.State.LEVEL:   // Start of level
            {
                // Decouples only when the level begins straight after the zeppelin rise state.
                if ( Evdarel.GameView.Instance.LastState == Evdarel.GameModel.State.ZEPPELIN_LEVEL_RISE )
                {
                    if ( AutoDecouple )
                    {
                        decouple();
                    }
                }
                break;
            }
            case Evdarel.GameModel.State.MAIN_MENU:
            {
                // Cleared so Update stops moving the object before the deferred Destroy takes
                // effect at the end of the frame.
                decoupled = false;
                Destroy(gameObject);            
                break;
            }
        }

    }

    private void Update()
    {
        if ( !decoupled )
        {
            return;
        }

        transform.position = (follow.position-offset);
    }

}
