using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Class controlling focus inside a GameObject containing multiple UI.Selectable
/// Sets focus to the selectable that is both first in the selectables list and active (interactable)
/// </summary>
public class FocusNextPriority : MonoBehaviour
{
	public Selectable[] selectables;

	/// <summary>
	/// Called from buttons on click, in order to set an eventual new selection result
	/// </summary>
	public void ButtonFocusNext()
	{
		// Always searches from the start, so focus goes to the first interactable entry, not the
		// one after the current selection.
		Selectable newButtonSelection = getNextButton(0);
		if (newButtonSelection != null)
		{
			// With none interactable the current selection is left unchanged.
			EventSystem.current.SetSelectedGameObject(newButtonSelection.gameObject);
		}
	}

	/// <summary>
	/// Recursive function returning the first active (interactable) selectable found
	/// </summary>
	/// <param name="index">index for incrementing during list iteration in internal recursive function</param>
	/// <returns>The next active selectable</returns>
	private Selectable getNextButton(int index)
	{
		if (selectables.Length > index)
		{
			// A null entry in the array throws here.
			if (selectables[index].interactable)
			{
				return selectables[index];
			}
			return getNextButton(index + 1);
		}
		return null;
	}
}
