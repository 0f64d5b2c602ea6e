/*
 * Holds a Rewired player and a player ID; it declares no methods.
 */
using Rewired;
using UnityEngine;

public class LogoIntroPanel : MonoBehaviour
{
	private Player player;

	private int PlayerID;
}
