/*
 * In Awake, sets its GameObject active from the PC/Mac flag alone; the other platform flags are
 * not read here.
 */
using UnityEngine;

public class PlatformDependantGameObject : MonoBehaviour
{
	public bool AllowOnPCMac = true;

	public bool AllowOnPS4 = true;

	public bool AllowOnXboxOne = true;

	public bool AllowOnSwitch = true;

	public bool AllowOnEditor = true;

	private void Awake()
	{
		base.gameObject.SetActive(AllowOnPCMac);
	}
}
