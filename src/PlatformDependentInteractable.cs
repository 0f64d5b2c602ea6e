/*
 * In Awake, sets the Selectable on the same GameObject to be interactable or not.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlatformDependentInteractable : MonoBehaviour {

    private Selectable mySelectable;
    public bool AllowOnPCMac = true, AllowOnPS4 = true, AllowOnXboxOne = true, AllowOnSwitch = true, AllowOnEditor = true;

	// Use this for initialization
	void Awake () {
        mySelectable = GetComponent<Selectable>();        
        // Only AllowOnPCMac is read here.
        mySelectable.interactable = AllowOnPCMac;
    }
}
