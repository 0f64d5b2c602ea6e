/*
 * Alignment2x2 offers Default as value 0, followed by Left, Right, Top and Bottom.
 */
namespace ParadoxNotion{
	public enum Alignment2x2{Default, Left, Right, Top, Bottom}
}
