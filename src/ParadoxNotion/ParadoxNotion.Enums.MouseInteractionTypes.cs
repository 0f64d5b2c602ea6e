/*
 * MouseInteractionTypes lists the pointer interactions enter, exit and over, numbered 0 to 2.
 */
namespace ParadoxNotion{
	public enum MouseInteractionTypes{MouseEnter, MouseExit, MouseOver}
}
