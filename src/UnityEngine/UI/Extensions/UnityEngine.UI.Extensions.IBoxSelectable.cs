namespace UnityEngine.UI.Extensions
{

	/// <summary>
	/// Interface for a boxselectable object
	/// </summary>
	public interface IBoxSelectable
	{
		/// <summary>
		/// Is the object selected?
		/// </summary>
		bool selected { get; set; }

		/// <summary>
		/// Is the object preselected?
		/// </summary>
		bool preSelected { get; set; }

		/// <summary>
		/// Transform of the gameobject.
		/// </summary>
		Transform transform { get; }
	}
}
