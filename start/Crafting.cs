/*
 * Builds the crafting content and the screens that use it. AddCraftingItems adds four base
 * materials, three weapon recipes, an extra engine, extra wings and a red skin to the item
 * manager's model, and adds them to the new game's starting items. BuildCraftingScreens then reads
 * that model to fill the workbench's resource list and to rebuild the hangar's controls. Private
 * fields are set by name through Set, which walks the type hierarchy. Most components are added
 * while their GameObject is inactive, and the object is switched on only once every field is
 * assigned, so their Awake and OnEnable see a complete setup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Evdarel;
using Evdarel.Items;
using Evdarel.Items.Crafting;
using Evdarel.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    // The workbench and the hangar's equipment (Menus scene): the crafting screen, the hangar's part,
    // skin and stats controls, and the catalogue's materials, recipes, parts and skins they use.
    public static partial class Scenes
    {
        /// <summary>
        /// Sets a field by name on o, searching its runtime type first and then each base type with
        /// DeclaredOnly, because reflection on a derived type does not return a private field
        /// declared on a base class. The first, most derived, declaring type wins and the loop
        /// stops there. If no type in the chain declares the name, nothing is set and nothing is
        /// thrown, so a misspelt name passes silently.
        /// </summary>
        static void Set(object o, string field, object value)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, Fields | BindingFlags.DeclaredOnly) is FieldInfo f) { f.SetValue(o, value); return; }
        }

        // A craftable as its prefab holds it, named after its ID (the sheets and GetCraftable find
        // craftables by name); a recipe makes it a CraftedCraftable.
        static BaseCraftable Craftable(string id, MaterialGroup group, params BaseCraftable[] recipe)
        {
            var go = new GameObject(id);
            // No recipe means a base material, a plain BaseCraftable; any recipe makes the derived
            // CraftedCraftable, which callers may cast to because that is the component's runtime
            // type.
            BaseCraftable c = recipe.Length == 0 ? go.AddComponent<BaseCraftable>() : go.AddComponent<CraftedCraftable>();
            // The ID also serves as the display name, just as it names the GameObject.
            Set(c, "itemID", id);
            Set(c, "displayName", id);
            Set(c, "category", group);
            if (c is CraftedCraftable cc)
            {
                // Field names are used as they stand, so "receipe" has to match the declared field
                // exactly; the recipe keeps the order given, e.g. WE_Mortar gets scrap, spring,
                // tube.
                Set(cc, "receipe", recipe);
                Set(cc, "isFinalItem", true);
                // Every crafted item made here becomes a final item in the weapon group.
                cc.FinalItemGroup = CraftedCraftable.FinalItemGroupEnum.WEAPON;
            }
            else Set(c, "pickupItem", Asset(new GameObject(id + " (pickup)", typeof(MeshRenderer))));
            // The component is fetched again from what Asset returns, so the caller holds the
            // component on that object; GetComponent<BaseCraftable> also finds a CraftedCraftable.
            return Asset(go).GetComponent<BaseCraftable>();
        }

        // Materials, weapons crafted from them (the starting gun is the tutorial's prototype), a
        // second engine, wings and skin for the hangar, and what a new game starts with.
        static partial void AddCraftingItems(ItemManagerModel model, GameModeData mode)
        {
            // Four base materials, each in its own group; the tutorial later asks for CR_Scrap and
            // CR_Powder by these IDs.
            BaseCraftable scrap = Craftable("CR_Scrap", MaterialGroup.SCRAP_MATERIAL), spring = Craftable("CR_Spring", MaterialGroup.MECHANISM);
            BaseCraftable powder = Craftable("CR_Powder", MaterialGroup.PYROTECHNIQUE), tube = Craftable("CR_Tube", MaterialGroup.METALWORK);
            // Recipes: WE_MachineGun from scrap and powder, WE_Flak from scrap and spring,
            // WE_Mortar from scrap, spring and tube. The casts hold because a non-empty recipe
            // always yields a CraftedCraftable.
            var crafted = new[]
            {
                (CraftedCraftable)Craftable("WE_MachineGun", MaterialGroup.AIRPLANE_PART, scrap, powder),
                (CraftedCraftable)Craftable("WE_Flak", MaterialGroup.AIRPLANE_PART, scrap, spring),
                (CraftedCraftable)Craftable("WE_Mortar", MaterialGroup.AIRPLANE_PART, scrap, spring, tube),
            };
            // Only WE_Flak and WE_Mortar get new gun prefabs here, and WE_MachineGun gets none.
            // Concat builds a new array, so earlier entries keep their index.
            model.weaponPrefabs = model.weaponPrefabs.Concat(new[] { "WE_Flak", "WE_Mortar" }.Select(id =>
            {
                Transform gun = Gun<StandardGunView, StandardGunModel>(id, 2, 3);
                // Set to an empty array, so these guns list no objects to show only while
                // selected.
                gun.GetComponent<StandardGunView>().Model.OnlyActiveWhenSelected = new GameObject[0];
                return gun;
            })).ToArray();
            // skins is the starter engine's own list object, so the Add below changes that
            // engine's AvailableSkins directly, and everything built from skins afterwards
            // includes SK_Red.
            var skins = model.enginePrefabs[0].GetComponent<EngineItemView>().Model.AvailableSkins;
            Transform red = Item<SkinItemView, SkinItemModel>("SK_Red", m => m.AverageSkinColor = Color.red);
            skins.Add(red.GetComponent<SkinItemView>());
            // Every skin in the shared list takes the slot-0 chassis, engine and wings as its base
            // objects.
            foreach (SkinItemModel m in skins.Select(v => v.Model))
            {
                m.ChassiBaseObject = model.chassisPrefabs[0].GetComponent<BodyItemView>();
                m.EngineBaseObject = model.enginePrefabs[0].GetComponent<EngineItemView>();
                m.WingsBaseObject = model.wingPrefabs[0].GetComponent<WingItemView>();
            }
            // skinPrefabs gets SK_Red once; the per-part copies made by Own are not added to it.
            model.skinPrefabs = model.skinPrefabs.Append(red).ToArray();
            // The new engine and wings are appended before the per-part loops and the speed loops
            // below, so both get their own skins and derived speeds.
            model.enginePrefabs = model.enginePrefabs.Append(Item<EngineItemView, EngineItemModel>("EN_Fast", m => m.speedRating = 5)).ToArray();
            // WI_Agile gets turn rating 4 and a single weapon mount.
            model.wingPrefabs = model.wingPrefabs.Append(Item<WingItemView, WingItemModel>("WI_Agile", m => { m.turnSpeedRating = 4; m.WeaponMountType = WingItemModel.WeaponMountTypeEnum.ONE_WEAPON; }, "EN_ME")).ToArray();
            // Each other part holds its own copies of the skins (a part finds its skin by ID), based on it in its slot.
            List<SkinItemView> Own(Component part) => skins.Select(s => Item<SkinItemView, SkinItemModel>(s.ID, m => { m.AverageSkinColor = s.AverageSkinColor; m.ChassiBaseObject = part as BodyItemView ?? s.ChassiBaseObject; m.EngineBaseObject = part as EngineItemView ?? s.EngineBaseObject; m.WingsBaseObject = part as WingItemView ?? s.WingsBaseObject; }).GetComponent<SkinItemView>()).ToList();
            // Skip(1) gives copies to every part past the first, which includes EN_Fast and
            // WI_Agile just appended. AvailableSkins and ownedSkins are set to one list instance,
            // so every copy starts owned, and the first copy is selected. An empty skins list
            // would make AvailableSkins[0] throw.
            foreach (BodyItemView v in model.chassisPrefabs.Skip(1).Select(t => t.GetComponent<BodyItemView>())) { v.Model.AvailableSkins = v.Model.ownedSkins = Own(v); v.Model.CurrentSkin = v.Model.AvailableSkins[0]; }
            // Same as for the chassis, with each engine as the base object in the engine slot.
            foreach (EngineItemView v in model.enginePrefabs.Skip(1).Select(t => t.GetComponent<EngineItemView>())) { v.Model.AvailableSkins = v.Model.ownedSkins = Own(v); v.Model.CurrentSkin = v.Model.AvailableSkins[0]; }
            // Same again for wings, with each wing set as the base object in the wings slot.
            foreach (WingItemView v in model.wingPrefabs.Skip(1).Select(t => t.GetComponent<WingItemView>())) { v.Model.AvailableSkins = v.Model.ownedSkins = Own(v); v.Model.CurrentSkin = v.Model.AvailableSkins[0]; }
            // Materials are appended in the order scrap, spring, powder, tube, after any the model
            // already had.
            model.baseMaterialPrefabs = model.baseMaterialPrefabs.Concat(new[] { scrap, spring, powder, tube }).ToArray();
            model.craftablePrefabs = model.craftablePrefabs.Concat(crafted).ToArray();
            // Each part's speed and turn speed follow the rating the hangar shows: the starter's at 0, 30 more a point.
            foreach (EngineItemModel m in model.enginePrefabs.Select(t => t.GetComponent<EngineItemView>().Model)) m.speed = 250f + 30f * m.speedRating;
            // WI_Agile's rating 4 gives 180 + 30 × 4 = 300; every wing's turn speed is replaced
            // the same way.
            foreach (WingItemModel m in model.wingPrefabs.Select(t => t.GetComponent<WingItemView>().Model)) m.turnSpeed = 180f + 30f * m.turnSpeedRating;
            // Starting items are listed by ID only, so these strings have to match the names given
            // above; no crafted WE_ item is among them.
            mode.AdditionlStartingItems.AddRange(new[] { "CR_Scrap", "CR_Spring", "CR_Powder", "CR_Tube", "EN_Fast", "WI_Agile", "SK_Red" });
            // Switches on the crafting tutorial for this mode; its steps are built in
            // CraftingTutorial.
            mode.ShowCraftingTutorial = true;
        }

        /// <summary>
        /// Makes a parent node and `children` child nodes named after it with an index suffix, all
        /// carrying the same components. For example, Group("Hints", b, 5, Image) gives Hints with
        /// Hints0 to Hints4, six Images in all. The parent is returned, so GetComponent on the
        /// result reads the parent's own component.
        /// </summary>
        static GameObject Group(string name, Transform parent, int children, params System.Type[] components)
        {
            GameObject go = Node(name, parent, components);
            for (int i = 0; i < children; i++) Node(name + i, go.transform, components);
            return go;
        }

        // The resource button prefab: highlight (frame, name), icon, count (with its label), new marker.
        static GameObject ResourceButton()
        {
            GameObject b = Node("ResourceItem", null, typeof(Image), typeof(Button));
            // The localized Name sits two levels down, at bgHighlight/Frame/Name.
            Localized("Name", Node("Frame", Node("bgHighlight", b.transform).transform).transform);
            Node("Icon", b.transform, typeof(Image));
            // The count Text sits at Amount/Label/Count, under the Amount node's own Text.
            Node("Count", Node("Label", Node("Amount", b.transform, typeof(Text)).transform).transform, typeof(Text));
            Node("New", b.transform);
            return Asset(b);
        }

        // The idea prefab: icon (group icon), five hints (mark), name, new marker, five matches.
        static GameObject IdeaButton()
        {
            GameObject b = Node("Idea", null, typeof(Image));
            Node("GroupIcon", Node("Icon", b.transform, typeof(Image)).transform, typeof(Image));
            // Iterating a Transform walks its direct children, so each of the five hints gets one
            // Mark image.
            foreach (Transform hint in Group("Hints", b.transform, 5, typeof(Image)).transform) Node("Mark", hint, typeof(Image));
            Localized("Name", Node("NameBox", b.transform).transform);
            Node("New", b.transform);
            // Matches gets five Image children, Matches0 to Matches4.
            Group("Matches", b.transform, 5, typeof(Image));
            return Asset(b);
        }

        // The invention prefab: frame, name, count label.
        static GameObject InventionButton()
        {
            GameObject b = Node("Invention", null, typeof(Image), typeof(Button));
            Node("Frame", b.transform);
            Localized("Name", Node("NameBox", b.transform).transform);
            // The count Text sits at LabelBG/Label/Count.
            Node("Count", Node("Label", Node("LabelBG", b.transform).transform).transform, typeof(Text));
            return Asset(b);
        }

        // A hangar skin switcher for one part (in place of a blank one); its swatch prefab holds the
        // selection marker and the colour.
        static SkinsSwitchPanel SkinPanel(HangarScreen hangar, SkinsSwitchPanel blank, GameStatusManagerModel.AirplaneSlotType part)
        {
            // DestroyImmediate removes the blank switcher at once, so it is gone before the new
            // one is built under the hangar.
            if (blank != null) Object.DestroyImmediate(blank.gameObject);
            // Named from the slot enum, e.g. CHASSISSkins for the chassis.
            GameObject go = Node(part + "Skins", hangar.transform);
            // Kept inactive while the component is added and filled, so the panel's Awake and
            // OnEnable run only at SetActive(true) below, with MySkinPart and HangarScreen already
            // set.
            go.SetActive(false);
            var panel = go.AddComponent<SkinsSwitchPanel>();
            panel.MySkinPart = part;
            panel.HangarScreen = hangar;
            // The swatch prefab is created without a parent and passed to Asset only after its
            // Selected and Colour children exist.
            panel.SkinItemPrefab = Node("Skin", null, typeof(Button));
            Node("Selected", panel.SkinItemPrefab.transform);
            Node("Colour", panel.SkinItemPrefab.transform, typeof(Image));
            Asset(panel.SkinItemPrefab);
            go.SetActive(true);
            return panel;
        }

        /// <summary>
        /// A description panel built inactive. Its name and description are localized Texts, and
        /// statRating is the Text on a statRating node that also has two Text children. Wire fills
        /// the rest and returns the panel; nothing here activates it.
        /// </summary>
        static DescriptionPanel Description(string name, Transform parent)
        {
            GameObject go = Node(name, parent);
            go.SetActive(false);
            var panel = go.AddComponent<DescriptionPanel>();
            panel.nameText = Localized("nameText", go.transform);
            panel.descText = Localized("descText", go.transform);
            panel.statRating = Group("statRating", go.transform, 2, typeof(Text)).GetComponent<Text>();
            return Wire(panel);
        }

        static partial void BuildCraftingScreens()
        {
            ItemManagerModel model = ItemManagerView.Instance.Model;
            // Base materials come first, then craftables, copied from the model at this moment;
            // anything added to the model after this call does not reach the workbench list.
            BaseCraftable[] resources = model.baseMaterialPrefabs.Concat(model.craftablePrefabs).ToArray();
            // FindObjectOfType with true also finds a HangarScreen whose object is inactive.
            HangarControls(Object.FindObjectOfType<HangarScreen>(true));
            Workbench(resources);
        }

        // The hangar's stats panel, skin switchers and part, weapon and skin buttons.
        static void HangarControls(HangarScreen hangar)
        {
            GameObject stats = Node("AirplaneStatsPanel", hangar.transform);
            stats.SetActive(false);
            var statsPanel = stats.AddComponent<AirplaneStatsPanel>();
            // Every public LocalizerView field on the stats panel gets a localized Text child
            // named after the field, so a new field of that type is picked up without edits here.
            foreach (var f in typeof(AirplaneStatsPanel).GetFields().Where(f => f.FieldType == typeof(LocalizerView)))
                f.SetValue(statsPanel, Localized(f.Name, stats.transform));
            Wire(statsPanel);
            stats.SetActive(true);
            // Each switcher replaces the one the hangar holds for that slot and is stored back
            // into the same field.
            hangar.ChassiSkins = SkinPanel(hangar, hangar.ChassiSkins, GameStatusManagerModel.AirplaneSlotType.CHASSIS);
            hangar.EngineSkins = SkinPanel(hangar, hangar.EngineSkins, GameStatusManagerModel.AirplaneSlotType.ENGINE);
            hangar.WingsSkins = SkinPanel(hangar, hangar.WingsSkins, GameStatusManagerModel.AirplaneSlotType.WINGS);
            Buttons(hangar, "ShiftChassiLeft", "ShiftChassiRight", "ShiftEngineLeft", "ShiftEngineRight", "ShiftWingsLeft", "ShiftWingsRight",
                "ShiftPrimaryWeaponLeft", "ShiftPrimaryWeaponRight", "ShiftAlternateWeaponLeft", "ShiftAlternateWeaponRight", "ButtonApply", "NextChassisSkin", "NextEngineSkin", "NextWingsSkin", "PreviousChassisSkin", "PreviousEngineSkin", "PreviousWingsSkin");
        }

        // The workbench screen: resource tabs and containers, five slots, the buttons' prefabs, the
        // description panels and the tutorial.
        static void Workbench(BaseCraftable[] resources)
        {
            var canvas = Screen("WorkbenchCanvas", GameModel.State.WORKBENCH);
            // The canvas's first child's first child is the safe area wrapper that Screen makes,
            // so the crafting manager lives inside the hidden panel.
            Transform panel = canvas.transform.GetChild(0).GetChild(0);
            GameObject go = Node("CraftingManager", panel, typeof(AudioSource));
            go.SetActive(false);
            var bench = go.AddComponent<CraftingManager>();
            // Each name has to match a public CraftingManager field ResourcesContainer_<name>, or
            // GetField returns null and SetValue throws. Each container sits at
            // Resources_<name>/Viewport/ResourcesContainer_<name>.
            foreach (string c in new[] { "Scrap", "Metalworks", "Pyrotechnics", "AmmoCases", "Mechanisms", "AdvancedParts" })
            {
                Transform container = Node("ResourcesContainer_" + c, Node("Viewport", Node("Resources_" + c, go.transform).transform).transform).transform;
                typeof(CraftingManager).GetField("ResourcesContainer_" + c).SetValue(bench, container);
            }
            bench.ResourceButtonsContainer = Node("ResourceButtonsContainer", go.transform).GetComponent<RectTransform>();
            for (int i = 0; i < 6; i++)
            {
                // Copied per iteration because a for loop has one shared variable; without the
                // copy every tab's listener would see the value after the loop, 6.
                int group = i;
                // Tab i is named by casting the index to MaterialGroup, so each tab carries the
                // name of the group with that value.
                GameObject tab = Node("Tab" + (MaterialGroup)i, bench.ResourceButtonsContainer, typeof(Button));
                Group("Tab", tab.transform, 2);
                tab.GetComponent<Button>().onClick.AddListener(() => bench.ActivateResourceTab(group));
            }
            // Five slot Images, Slot0 to Slot4. The Workbench node is made inside the selector, so
            // each slot gets a Workbench parent of its own.
            bench.Workbench_Slots = Enumerable.Range(0, 5).Select(i => Node("Slot" + i, Node("Workbench", go.transform).transform, typeof(Image)).GetComponent<Image>()).ToArray();
            foreach (Image slot in bench.Workbench_Slots) Node("Name", slot.transform, typeof(Text));
            bench.BackButton = Node("BackButton", go.transform, typeof(Button)).GetComponent<RectTransform>();
            bench.ResourceItemPrefab = ResourceButton();
            bench.IdeaButtonPrefab = IdeaButton();
            bench.InventionButtonPrefab = InventionButton();
            bench.DescriptionTop = Description("DescriptionTop", go.transform);
            bench.DescriptionBottom = Description("DescriptionBottom", go.transform);
            // Private fields: a new List copy of the resources, owned items only, and a linear
            // light-up curve from 0 to 1.
            Set(bench, "allResources", resources.ToList());
            Set(bench, "hideNotOwnedItem", true);
            Set(bench, "lightUpEasing", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            // Wire runs before the next lines, which read CraftingSuccessPanel and
            // CraftingFailPanel that this method never assigns itself.
            Wire(bench);
            bench.CraftingSuccessPanel.gameObject.SetActive(false);
            bench.CraftingFailPanel.gameObject.SetActive(false);
            bench.Tutorials = CraftingTutorial(bench);
            Buttons(bench, "TryToCraft", "RemoveItem", "CraftAgain", "ButtonBack", "HideDescription", "GoToInventions");
            // The inventions' tab, shown once an airplane part is invented; its fourth child marks a new one.
            Transform inventions = bench.transform.Find("GoToInventions");
            foreach (string c in new[] { "Frame", "Icon", "Label", "New" }) Node(c, inventions);
            // The tab controller is tied to the airplane-part group and uses the GoToInventions
            // node as its tab.
            var inventionsTab = Node("InventionsTab", go.transform).AddComponent<CraftingTabController>();
            Set(inventionsTab, "manager", bench);
            Set(inventionsTab, "_materialGroup", MaterialGroup.AIRPLANE_PART);
            Set(inventionsTab, "tabTransform", inventions);
            // Controller navigation starts on the back button.
            canvas.FirstSelectedButton = bench.BackButton.GetComponent<Button>();
            // The panel is hidden, the same step Content takes, and the manager is activated last,
            // once every field and child exists.
            canvas.transform.GetChild(0).gameObject.SetActive(false);
            go.SetActive(true);
        }

        // The tutorial: put the prototype's scrap in a slot, open the pyrotechnics, put its powder, craft it.
        static List<CraftingTutorialStep> CraftingTutorial(CraftingManager bench)
        {
            GameObject steps = Node("Tutorial", bench.transform);
            steps.SetActive(false);
            var list = new List<CraftingTutorialStep>();
            // Four steps in order: scrap placed in a slot, a slot selection with no item (hence
            // null), powder placed, then WE_MachineGun crafted. The second string names the bool
            // field set to true on that step.
            foreach (var (id, listen) in new[] { ("CR_Scrap", "listenForItemInSlot"), (null, "listenForSlotSelection"), ("CR_Powder", "listenForItemInSlot"), ("WE_MachineGun", "listenForCraftedItem") })
            {
                GameObject s = Node("Step" + list.Count, steps.transform);
                s.SetActive(false);
                var step = s.AddComponent<CraftingTutorialStep>();
                step.Manager = bench;
                // The step index is the count before adding, 0 to 3, matching the Step0 to Step3
                // names.
                Set(step, "step", list.Count);
                Set(step, "itemID", id);
                // Every step gets the pyrotechnics group, the one CR_Powder belongs to.
                Set(step, "materialGroup", MaterialGroup.PYROTECHNIQUE);
                Set(step, listen, true);
                // ToList copies the steps made so far, so each step depends on all earlier steps
                // and never on itself or a later one; for example, Step2 depends on Step0 and
                // Step1. Passing list itself would share one growing list.
                Set(step, "dependencies", list.ToList());
                list.Add(step);
            }
            return list;
        }
    }
}
