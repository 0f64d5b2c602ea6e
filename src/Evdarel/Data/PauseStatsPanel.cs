/*
 * Fills the pause menu's text fields from the current run: one count per fish rarity from the base
 * panel's calculation, plus the number of enemies and the number of pickups.
 */
using UnityEngine.UI;

namespace Evdarel.Data
{
    // What the run so far has brought, shown in the pause menu.
    public class PauseStatsPanel : AbstractStatsPanel
    {
        public Text[] FishRarityTexts = new Text[4];
        public Text EnemiesText;
        public Text PickupsText;

        public override void Populate()
        {
            int[] rarity = CalculateFishRarity();
            // The loop stops at the shorter of the two arrays, and text slots left unassigned in
            // the inspector are skipped.
            for (int i = 0; i < FishRarityTexts.Length && i < rarity.Length; i++)
            {
                if (FishRarityTexts[i] != null) FishRarityTexts[i].text = rarity[i].ToString();
            }
            if (EnemiesText != null) EnemiesText.text = CurrentRunEnemies.Count.ToString();
            if (PickupsText != null) PickupsText.text = CurrentRunPickups.Count.ToString();
        }
    }
}
