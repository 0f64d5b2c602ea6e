/*
 * ButtonKeys identifies buttons Left, Right and Middle, with implicit values 0, 1 and 2.
 */
namespace ParadoxNotion{
	public enum ButtonKeys{Left, Right, Middle}
}
