/*
 * Shows the rating numbers and ability texts for the plane's parts in the hangar. On enable it
 * reads the current part IDs from GameView's GameStatusManager. After that it redraws from the
 * PlaneConstelation carried by each HangarScreen.OnNewSelection event. Every redraw first destroys
 * the rating widgets it created before. Then one method per part looks the ID up in the inventory,
 * casts the item's model and writes each rating into its Text. It also adds a RatingWidgetFactory
 * widget on that Text's GameObject and keeps it in the shared widgets list.
 */
using Evdarel;
using Evdarel.Items;
using Evdarel.Localization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    public class AirplaneStatsPanel : MonoBehaviour
    {
        public LocalizerView secondaryText;
        public LocalizerView activeAbilityText;
        public LocalizerView passiveAbilityText;

        public Text hitpointText;
        public Text massText;
        public Text speedText;
        public Text agilityText;
        public Text damageText;
        public Text alternateDamageText;
        public Text cooldwonText;
        public Text alternateCooldwonText;

        /// <summary>
        /// Holds every widget made since the last ClearWidgets, so a redraw can remove them instead
        /// of stacking new widgets on the same Text objects.
        /// </summary>
        private List<RatingWidget> widgets = new List<RatingWidget>();

        public void OnEnable()
        {
            // Refreshing before subscribing draws the current plane at once; the handler then only
            // reacts to later selections.
            InitialRefresh();
            HangarScreen.OnNewSelection += Refresh;
        }

        public void OnDisable()
        {
            // The event is reached through the type, so without this removal it would keep calling
            // Refresh on a disabled or destroyed panel.
            HangarScreen.OnNewSelection -= Refresh;
        }

        private void Refresh(object sender, EventArgs<PlaneConstelation> e)
        {
            ClearWidgets();
            RefreshBody(e.Value.ChassisID);
            RefreshEngine(e.Value.EngineID);
            RefreshWings(e.Value.WingID);
            RefreshWeapon(e.Value.WeaponID);
            RefreshAlternateWeapon(e.Value.AlternateWeaponID);
        }

        public void InitialRefresh()
        {
            ClearWidgets();

            // Initial refresh could happen when inventory is not initialized yet => get info from GameView first
            RefreshBody(GameView.Instance.GameStatusManager.CurrentChassis);
            RefreshEngine(GameView.Instance.GameStatusManager.CurrentEngine);
            RefreshWings(GameView.Instance.GameStatusManager.CurrentWings);
            RefreshWeapon(GameView.Instance.GameStatusManager.CurrentMainWeapon);
            RefreshAlternateWeapon(GameView.Instance.GameStatusManager.CurrentAlternateWeapon);
        }

        private void ClearWidgets()
        {
            // Walking backwards lets RemoveAt drop the last entry each time without shifting
            // entries still to be visited. Destroy takes effect at the end of the frame.
            for (int i = widgets.Count - 1; i >= 0; i--)
            {
                Destroy(widgets[i].gameObject);
                widgets.RemoveAt(i);
            }
        }

        private void RefreshBody(string itemID)
        {
            RepositoryItem item = GameView.Instance.Inventory.GetItemByID(itemID);
            // The item must carry a BodyItemModel, because `as` gives null for any other model and
            // the next line then throws.
            BodyItemModel model = item.model as BodyItemModel;

            hitpointText.text = model.hitpointRating.ToString();
            widgets.Add(RatingWidgetFactory.GetRatingWidget(hitpointText.gameObject, model.hitpointRating));


            massText.text = model.massRating.ToString();
            widgets.Add(RatingWidgetFactory.GetRatingWidget(massText.gameObject, model.massRating));


            // A null or empty text for the ability falls back to the SNIPPET_TEXT_NONE key, so the
            // label is never set to an empty key.
            string passiveTxt = BodyItemModel.PlainTextPassiveAbility[model.passiveAbility];
            if (string.IsNullOrEmpty(passiveTxt))
            {
                passiveAbilityText.Set("SNIPPET_TEXT_NONE");
            }
            else
            {
                passiveAbilityText.Set(passiveTxt);
            }


        }

        private void RefreshEngine(string itemID)
        {
            RepositoryItem item = GameView.Instance.Inventory.GetItemByID(itemID);
            EngineItemModel model = item.model as EngineItemModel;

            speedText.text = model.speedRating.ToString();
            widgets.Add(RatingWidgetFactory.GetRatingWidget(speedText.gameObject, model.speedRating));

            string specialTxt = EngineItemModel.PlainTextSpecialAbility[model.specialAbility];
            if (string.IsNullOrEmpty(specialTxt))
            {
                activeAbilityText.Set("SNIPPET_TEXT_NONE");
            }
            else
            {
                activeAbilityText.Set(specialTxt);
            }

        }

        private void RefreshWings(string itemID)
        {
            RepositoryItem item = GameView.Instance.Inventory.GetItemByID(itemID);
            WingItemModel model = item.model as WingItemModel;

            agilityText.text = model.turnSpeedRating.ToString();
            widgets.Add(RatingWidgetFactory.GetRatingWidget(agilityText.gameObject, model.turnSpeedRating));
        }
        private void RefreshWeapon(string itemID)
        {
            // For "NONE" the method returns before the lookup. The damage and cooldown texts keep
            // whatever they showed before, and no widget is added for them.
            if (itemID == "NONE")
            {
                return;
            }
            RepositoryItem item = GameView.Instance.Inventory.GetItemByID(itemID);
            WeaponItemModel model = item.model as WeaponItemModel;

            damageText.text = model.damageRating.ToString();
            widgets.Add(RatingWidgetFactory.GetRatingWidget(damageText.gameObject, model.damageRating));

            cooldwonText.text = model.cooldownRating.ToString();
            widgets.Add(RatingWidgetFactory.GetRatingWidget(cooldwonText.gameObject, model.cooldownRating));
        }
        private void RefreshAlternateWeapon(string itemID)
        {
            // Same "NONE" rule as RefreshWeapon, applied to the alternate damage and cooldown
            // texts.
            if (itemID == "NONE")
            {
                return;
            }
            RepositoryItem item = GameView.Instance.Inventory.GetItemByID(itemID);
            WeaponItemModel model = item.model as WeaponItemModel;

            alternateDamageText.text = model.damageRating.ToString();
            widgets.Add(RatingWidgetFactory.GetRatingWidget(alternateDamageText.gameObject, model.damageRating));

            alternateCooldwonText.text = model.cooldownRating.ToString();
            widgets.Add(RatingWidgetFactory.GetRatingWidget(alternateCooldwonText.gameObject, model.cooldownRating));
        }
    }
}
