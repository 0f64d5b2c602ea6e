/*
 * PlayDirections offers Forward, Backward or Toggle, with implicit values 0 to 2.
 */
namespace ParadoxNotion{
	public enum PlayDirections{Forward, Backward, Toggle}
}
