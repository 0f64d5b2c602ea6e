/*
 * CompareMethod offers five comparisons: equality, plus strict and inclusive greater-than or
 * less-than.
 */
namespace ParadoxNotion{
	public enum CompareMethod{EqualTo, GreaterThan, LessThan, GreaterOrEqualTo, LessOrEqualTo}
}
