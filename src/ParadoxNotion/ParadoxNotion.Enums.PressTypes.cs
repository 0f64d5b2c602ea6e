/*
 * PressTypes lists the phases Down, Up and Pressed, with implicit values 0 to 2.
 */
namespace ParadoxNotion{
	public enum PressTypes{Down, Up, Pressed}
}
