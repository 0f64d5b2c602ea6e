/*
 * Holds layout values and a scroll area. At Start it fills a missing FirstSelectable with the
 * first Selectable found on this object or its children, and fills a missing ScrollViewContainer
 * the same way.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ScrollBladeConfiguration : MonoBehaviour {

    public UnityEngine.UI.Selectable FirstSelectable;
    public float DefaultHeight;
    public float LeftPadding, RightPadding;
    public ScrollRect ScrollViewContainer;

    // Use this for initialization
    void Start () {

        if (FirstSelectable == null) FirstSelectable = GetComponentsInChildren<UnityEngine.UI.Selectable>().FirstOrDefault();
        if (ScrollViewContainer == null) ScrollViewContainer = GetComponentInChildren<ScrollRect>();
	}
	
	
}
