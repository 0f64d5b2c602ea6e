/*
 * CollisionTypes lists the collision phases enter, exit and stay, numbered 0 to 2.
 */
namespace ParadoxNotion{
	public enum CollisionTypes{CollisionEnter, CollisionExit, CollisionStay}
}
