/*
 * On each enable, copies the inspector clip and autoplay flag into the assigned Animation, and
 * does nothing when none is assigned.
 */
using UnityEngine;

public class SetAnimationSharp : MonoBehaviour {

    public AnimationClip clip;
    public Animation anim;
    public bool makeplayable = true;

    
    private void OnEnable()
    {
        if (anim != null)
        {
            anim.clip = clip;
            anim.playAutomatically = makeplayable;
        }
        
    }
}
