/*
 * TriggerTypes lists the trigger phases enter, exit and stay, numbered 0 to 2.
 */
namespace ParadoxNotion{
	public enum TriggerTypes{TriggerEnter, TriggerExit, TriggerStay}
}
