/*
 * CompactStatus is a two-value status where Failure is 0 and Success is 1.
 */
namespace ParadoxNotion{
	public enum CompactStatus{Failure, Success}
}
