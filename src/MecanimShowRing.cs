/*
 * When its animator state is entered, shows or hides the first LineCircle under the animator,
 * including inactive ones, and caches that lookup.
 */
using UnityEngine;

public class MecanimShowRing : StateMachineBehaviour
{
    [SerializeField]
    bool _show;
    LineCircle _circle;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (_circle == null)
        {
            _circle = animator.GetComponentInChildren<LineCircle>(true);
        }
        _circle.gameObject.SetActive(_show);
    }
}
