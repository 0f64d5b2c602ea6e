/*
 * OperationMethod selects an operation: set, add, subtract, multiply or divide.
 */
namespace ParadoxNotion{
	public enum OperationMethod{Set, Add, Subtract, Multiply, Divide}
}
