namespace NodeCanvas
{
	///<summary>This represents the executing status of a Node/Task</summary>
	public enum Status {Failure, Success, Running, Resting, Error, Optional}
}
