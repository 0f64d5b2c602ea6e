/*
 * MouseClickEvent separates press from release: MouseDown is 0 and MouseUp is 1.
 */
namespace ParadoxNotion{
	public enum MouseClickEvent{MouseDown, MouseUp}
}
