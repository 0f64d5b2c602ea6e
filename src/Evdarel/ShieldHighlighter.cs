using UnityEngine;

namespace Evdarel
{
    // The hologram over a shield slot: one child hologram per shield level, the one the next
    // build gives shown; with the button prompt that builds it.
    public class ShieldHighlighter : MonoBehaviour
    {
        public GameObject InteractionButton;
        public GameObject[] LevelHolograms = new GameObject[0];

        public void ShowFromLevel(int level)
        {
            for (int i = 0; i < LevelHolograms.Length; i++)
            {
                if (LevelHolograms[i] != null) LevelHolograms[i].SetActive(i == level);
            }
        }

        public void Hide()
        {
            ShowFromLevel(-1);
        }
    }
}
