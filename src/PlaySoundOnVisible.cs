/*
 * Requires an AudioSource and holds a clip and a minimum viewing time; it declares no methods.
 */
using Evdarel.GameState;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlaySoundOnVisible : MonoBehaviour
{
	private bool musicPlayed;

	private bool seen;

	private float counter;

	public AudioClip MusicToPlay;

	public float MinTimeToSee = 2f;
}
