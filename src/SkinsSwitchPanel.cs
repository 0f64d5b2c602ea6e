/*
 * Builds one hangar skin-picker panel for the airplane slot named in MySkinPart: chassis, engine
 * or wings. When the hangar reports a new plane selection, the panel fills itself with one button
 * per owned skin. It also passes both skin-change events and button clicks to the hangar's switch
 * methods. After a switch, skinChangeTo rebuilds the other slot panels whose part shares the
 * changed skin's base object, then the changed slot's own panel. Awake's subscriptions are removed
 * in OnDestroy by the same switch on MySkinPart, so the slot must not change in between.
 */
using System;
using Evdarel;
using Evdarel.Items;
using UnityEngine;
using UnityEngine.UI;

public class SkinsSwitchPanel : MonoBehaviour
{
    /// <summary>
    /// Decides which hangar skin event this panel hooks and which slot it builds. A value outside
    /// the three handled slots hooks none of the skin events.
    /// </summary>
    public Evdarel.GameStatusManagerModel.AirplaneSlotType MySkinPart;
    public HangarScreen HangarScreen;
    public GameObject SkinItemPrefab;


    void Awake()
    {
        GameModel.AddOnGameStateChanged(OnGameStateChanged);
        HangarScreen.OnNewSelection += OnNewSelection;
        // Only the event for this panel's own slot is hooked, so each panel reacts to one slot's
        // skin changes.
        switch (MySkinPart)
        {
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.CHASSIS:
                HangarScreen.SkinChangedChassi += SkinChangedChassi;
                break;
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.ENGINE:
                HangarScreen.SkinChangedEngine += SkinChangedEngine;
                break;
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.WINGS:
                HangarScreen.SkinChangedWings += SkinChangedWings;
                break;
            default:
                break;
        }
    }

    private void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
    {
        var state = e.Value;
        switch (state)
        {
            case GameModel.State.CUSTOMISATION:
                break;
            default:
                break;
        }
    }

    void OnDestroy()
    {
        // Removal mirrors Awake's switch, so it depends on MySkinPart still holding the same
        // value.
        HangarScreen.OnNewSelection -= OnNewSelection;
        switch (MySkinPart)
        {
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.CHASSIS:
                HangarScreen.SkinChangedChassi -= SkinChangedChassi;
                break;
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.ENGINE:
                HangarScreen.SkinChangedEngine -= SkinChangedEngine;
                break;
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.WINGS:
                HangarScreen.SkinChangedWings -= SkinChangedWings;
                break;
            default:
                break;
        }
       GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
    }

    void OnNewSelection(object sender, EventArgs<PlaneConstelation> e)
    {
        // siv stays null for an unhandled slot, and populatePanelWithSelection then returns
        // without touching the panel.
        var siv = default(SkinItemView);
        switch (MySkinPart)
        {
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.CHASSIS:
                // With no current skin in this slot, the existing buttons are left as they are.
                if (HangarScreen.CurrentChassiSkin == null)
                {
                    return;
                }
                siv = HangarScreen.CurrentChassiSkin.Model.ChassiBaseObject.Model.CurrentSkin;
                break;
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.ENGINE:
                if (HangarScreen.CurrentEngineSkin == null)
                {
                    return;
                }
                siv = HangarScreen.CurrentEngineSkin.Model.EngineBaseObject.Model.CurrentSkin;
                break;
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.WINGS:
                if (HangarScreen.CurrentWingSkin == null)
                {
                    return;
                }
                siv = HangarScreen.CurrentWingSkin.Model.WingsBaseObject.Model.CurrentSkin;
                break;
            default:
                break;
        }
        populatePanelWithSelection(siv, MySkinPart);
    }

    /// <summary>
    /// These handlers only bind the slot type, so a hangar skin event takes the same path as a
    /// button click.
    /// </summary>
    void SkinChangedChassi(Evdarel.Items.SkinItemView siv)
    {
        OnClickSkin(siv, Evdarel.GameStatusManagerModel.AirplaneSlotType.CHASSIS);
    }

    void SkinChangedEngine(Evdarel.Items.SkinItemView siv)
    {
        OnClickSkin(siv, Evdarel.GameStatusManagerModel.AirplaneSlotType.ENGINE);
    }

    void SkinChangedWings(Evdarel.Items.SkinItemView siv)
    {
        OnClickSkin(siv, Evdarel.GameStatusManagerModel.AirplaneSlotType.WINGS);
    }

    /// <summary>
    /// After a skin changes, rebuilds the other slot panels that share the same base object, then
    /// this slot's own panel. Each panel is rebuilt with its own slot and its own current skin.
    /// </summary>
    void skinChangeTo(Evdarel.Items.SkinItemView siv, Evdarel.GameStatusManagerModel.AirplaneSlotType partType)
    {
        switch (partType)
        {
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.CHASSIS:
                // For example, switching the chassis skin also rebuilds the engine panel when the
                // current engine skin's ChassiBaseObject equals the new skin's by ==, and the
                // wings panel in the same way. Each of those panels is rebuilt with its own
                // current skin.
                if (HangarScreen.CurrentEngineSkin != null && HangarScreen.CurrentEngineSkin.Model.ChassiBaseObject == siv.Model.ChassiBaseObject)
                {
                    HangarScreen.EngineSkins.populatePanelWithSelection(HangarScreen.CurrentEngineSkin.Model.EngineBaseObject.Model.CurrentSkin, Evdarel.GameStatusManagerModel.AirplaneSlotType.ENGINE);
                }
                if (HangarScreen.CurrentWingSkin != null && HangarScreen.CurrentWingSkin.Model.ChassiBaseObject == siv.Model.ChassiBaseObject)
                {
                    HangarScreen.WingsSkins.populatePanelWithSelection(HangarScreen.CurrentWingSkin.Model.WingsBaseObject.Model.CurrentSkin, Evdarel.GameStatusManagerModel.AirplaneSlotType.WINGS);
                }
                // The changed slot's panel is rebuilt last, with the new skin as the selection,
                // through the hangar's panel reference rather than necessarily this instance.
                HangarScreen.ChassiSkins.populatePanelWithSelection(siv, partType);
                break;
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.ENGINE:
                if (HangarScreen.CurrentChassiSkin != null && HangarScreen.CurrentChassiSkin.Model.EngineBaseObject == siv.Model.EngineBaseObject)
                {
                    HangarScreen.ChassiSkins.populatePanelWithSelection(HangarScreen.CurrentChassiSkin.Model.ChassiBaseObject.Model.CurrentSkin, Evdarel.GameStatusManagerModel.AirplaneSlotType.CHASSIS);
                }
                if (HangarScreen.CurrentWingSkin != null && HangarScreen.CurrentWingSkin.Model.EngineBaseObject == siv.Model.EngineBaseObject)
                {
                    HangarScreen.WingsSkins.populatePanelWithSelection(HangarScreen.CurrentWingSkin.Model.WingsBaseObject.Model.CurrentSkin, Evdarel.GameStatusManagerModel.AirplaneSlotType.WINGS);
                }
                HangarScreen.EngineSkins.populatePanelWithSelection(siv, partType);
                break;
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.WINGS:
                if (HangarScreen.CurrentEngineSkin != null && HangarScreen.CurrentEngineSkin.Model.WingsBaseObject == siv.Model.WingsBaseObject)
                {
                    HangarScreen.EngineSkins.populatePanelWithSelection(HangarScreen.CurrentEngineSkin.Model.EngineBaseObject.Model.CurrentSkin, Evdarel.GameStatusManagerModel.AirplaneSlotType.ENGINE);
                }
                if (HangarScreen.CurrentChassiSkin != null && HangarScreen.CurrentChassiSkin.Model.WingsBaseObject == siv.Model.WingsBaseObject)
                {
                    HangarScreen.ChassiSkins.populatePanelWithSelection(HangarScreen.CurrentChassiSkin.Model.ChassiBaseObject.Model.CurrentSkin, Evdarel.GameStatusManagerModel.AirplaneSlotType.CHASSIS);
                }
                HangarScreen.WingsSkins.populatePanelWithSelection(siv, partType);
                break;
            default:
                break;
        }
    }

    void clearAllSkins()
    {
        // Unity's Destroy takes effect at the end of the frame, so childCount does not shrink
        // inside the loop and every index stays valid.
        if (transform.childCount > 0)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Shared by the skin buttons and the hangar's skin events. It switches the hangar to the skin
    /// for the given slot, then refreshes the affected panels.
    /// </summary>
    public void OnClickSkin(SkinItemView siv, Evdarel.GameStatusManagerModel.AirplaneSlotType partType)
    {
        switch (partType)
        {
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.CHASSIS:
                HangarScreen.SwitchChassiSkin(siv);
                break;
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.ENGINE:
                HangarScreen.SwitchEngineSkin(siv);
                break;
            case Evdarel.GameStatusManagerModel.AirplaneSlotType.WINGS:
                HangarScreen.SwitchWingSkin(siv);
                break;
            default:
                break;
        }
        skinChangeTo(siv, partType);
    }

    void populatePanelWithSelection(SkinItemView selection, Evdarel.GameStatusManagerModel.AirplaneSlotType part)
    {
        // A null selection returns before clearing, so the existing buttons stay.
        if (selection == null) { return; }
        clearAllSkins();

        var skins = HangarScreen.GetOwnedSkins(part);
        foreach (SkinItemView siv in skins)
        {
            // Prefab layout rule: child 1 is tinted with the skin's average colour, and child 0 is
            // the selected marker.
            var go = Instantiate(SkinItemPrefab, SkinItemPrefab.transform.position, SkinItemPrefab.transform.rotation);

            var del = go.transform.GetChild(1).gameObject;
            var img = del.GetComponent<Image>();
            img.color = siv.AverageSkinColor;
            go.transform.SetParent(transform);
            // SetParent keeps world scale here, so local scale is reset to one to size the button
            // for the panel.
            go.transform.localScale = Vector3.one;
            // Matching is by ID. The current skin shows its marker and gets no click listener;
            // every other skin hides the marker and switches to itself on click.
            if (siv.ID != selection.ID)
            {
                go.transform.GetChild(0).gameObject.SetActive(false);
                // Each foreach iteration has its own siv, so every button switches to its own
                // skin; MySkinPart is read when the button is clicked.
                go.GetComponent<Button>().onClick.AddListener(() => { OnClickSkin(siv, MySkinPart); });
            }
            else
            {
                go.transform.GetChild(0).gameObject.SetActive(true);
            }
        }
    }

}
