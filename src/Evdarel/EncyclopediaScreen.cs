/*
 * Each time the screen is enabled, one entry prefab is instantiated per item in the encyclopedia's
 * global list. Disabling destroys them all, so every enable rebuilds the row.
 */
using UnityEngine;
using UnityEngine.UI;
using Evdarel.Data;

namespace Evdarel
{
	public class EncyclopediaScreen : MonoBehaviour
	{
		public RectTransform contentPanel;
		public Transform prefabEncyEntry;

		Data.Encyclopedia ency;

		public void Awake()
		{
			ency = Data.Encyclopedia.Instance;
		}

		public void OnEnable()
		{
			int counter = 0;
			EncyclopediaList l = ency.GlobalList;
			foreach (IEncyclopediaEntry e in l) // create panels in content panel
			{
				Transform p = Instantiate(prefabEncyEntry);
				p.SetParent(contentPanel, false);
				// Entries are laid out side by side 300 units apart; the third lands at x = 600.
				p.localPosition = new Vector2(counter++ * 300, 0);
			}
		}

		public void OnDisable()
		{
			for (int i = contentPanel.childCount - 1; i >= 0; i--) // destroy
				Destroy(contentPanel.transform.GetChild(i).gameObject);
		}

		public void ButtonBack()
		{
			GameView.Instance.SetGameState(GameModel.State.WORKSHOP);
		}
	}
}
