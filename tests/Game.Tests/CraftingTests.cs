/*
 * Drives the game's workbench and hangar end to end. Each test runs inside Isolated.Run, boots a
 * scripted start through StartTests.Run to a chosen screen and time, then clicks named controls
 * and advances EngineHost before it reads GameView's inventory, money, stats and prefs. Workbench,
 * Put and Craft chain into the usual sequence: open the bench, fill slots tab by tab, then wait
 * out the craft's result. Scripted clicks fire at absolute times on the unscaled clock, so tests
 * that mix them with direct clicks run on to a fixed moment rather than for a fixed duration. The
 * skin test shares one prefs folder between two isolated runs to check what survives a restart.
 */
using System.Linq;
using Evdarel;
using Evdarel.Items;
using Evdarel.Items.Crafting;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CraftingTests
    {
        const string ToWorkshop = StartTests.ToWorkshop;

        static GameView Game => GameView.Instance;
        static int Owned(string id) => Game.Inventory.GetItemByID(id).NumOwned;
        static int Money => Game.GameStatusManager.CurrentMoney;
        /// <summary>
        /// FindObjectOfType skips inactive objects, so this finds the bench only while its object
        /// is active, and it is looked up again on each use.
        /// </summary>
        static CraftingManager Bench => Object.FindObjectOfType<CraftingManager>();
        /// <summary>
        /// Counts occupied slots; empty slots are null. A successful craft brings this back to 0,
        /// while a failed one leaves the slots filled.
        /// </summary>
        static int Filled => Bench.CraftingSlots.Count(s => s != null);

        // Boots to the workshop (with the options' cheat money unless poor: one craft costs a run's
        // loot) and opens the workbench, as a player who has done its tutorial unless asked for it.
        static void Workbench(bool poor = false, bool tutorial = false)
        {
            // With poor, the plain workshop script leaves money at 0; otherwise RichToWorkshop
            // gives the 50000 that the money checks below subtract from. Without the
            // craftingtutorial pref the bench opens on its tutorial, which only the tutorial test
            // wants.
            StartTests.Run(poor ? ToWorkshop : EconomyTests.RichToWorkshop, 7f, prefs: tutorial ? StartTests.ReturningPlayer : TutorialDone);
            Click("ButtonStartWorkbench");
            Assert.Equal(GameModel.State.WORKBENCH, Game.CurrentState);
        }

        // The prefs of a returning player who has also done the workbench's tutorial, as its craft leaves them.
        const string TutorialDone = StartTests.ReturningPlayer + "i\tcraftingtutorial\t1\n";

        // A click on the shown control of that name, as the start's input script makes it.
        static void Click(string name) => StartTests.Click(name);

        // Puts each material in a slot from its tab.
        static void Put(params string[] ids)
        {
            foreach (string id in ids)
            {
                // The material prefab's category names its tab; for example, CR_Scrap opens
                // TabSCRAP_MATERIAL. The tab must be shown before its Resource_ button can be
                // clicked by name.
                Click("Tab" + Game.Inventory.GetItemByID(id).prefab.GetComponent<BaseCraftable>().Category);
                Click("Resource_" + id);
            }
        }

        static void Craft()
        {
            Click("TryToCraft");
            // Gives the craft 2.5 s so the result panel and the inventory changes are in place
            // before the test reads them.
            EngineHost.RunSeconds(2.5f);
        }

        [Fact]
        public void CraftsAWeaponFromTwoOwnedResources() => Isolated.Run(() =>
        {
            Workbench();
            Transform inventions = Bench.transform.Find("GoToInventions");
            // The inventions tab stays hidden until something is invented, and neither result
            // panel is up before a craft.
            Assert.False(inventions.gameObject.activeSelf);
            Assert.False(Bench.CraftingSuccessPanel.gameObject.activeSelf || Bench.CraftingFailPanel.gameObject.activeSelf);
            Put("CR_Scrap", "CR_Spring");
            Craft();
            // The inventions' tab shows with the new weapon marked.
            Assert.True(inventions.gameObject.activeSelf);
            Assert.True(inventions.GetChild(3).gameObject.activeSelf);
            Assert.Equal(0, Owned("CR_Scrap"));
            Assert.Equal(0, Owned("CR_Spring"));
            Assert.Equal(1, Owned("WE_Flak"));
            // 50000 less the craft's charge of 30; the non-matching pair below pays the same 30.
            Assert.Equal(49970, Money);
            // Counted once as owned and once as crafted.
            Assert.Equal(2, Game.StatManager.Inventory.GetStatData("WE_Flak", false).Collected);
            Assert.Equal(1, Game.StatManager.Inventory.GetStatData("WEAPON_CRAFTED", false).Collected);
            Assert.True(Game.Inventory.GetItemByID("WE_Flak").Invented);
            // The successful craft consumes the slots, unlike the failed craft, which keeps both
            // filled.
            Assert.Equal(0, Filled);
            // A key press closes the result, though the clicked material's button went with the material.
            Assert.True(Bench.CraftingSuccessPanel.gameObject.activeSelf);
            // Holds the pad's A for one frame through the Rewired device, then releases it and
            // gives two frames for the panel to close.
            Rewired.RewiredDeviceStandIn.SetAction(0, "A", 1f);
            EngineHost.RunFrames(1);
            Rewired.RewiredDeviceStandIn.SetAction(0, "A", 0f);
            EngineHost.RunFrames(2);
            Assert.False(Bench.CraftingSuccessPanel.gameObject.activeSelf);
            // After the panel closes, the selection lands on some object rather than being left
            // null.
            Assert.NotNull(EventSystem.current.currentSelectedGameObject);
        });

        [Fact]
        public void SellsACraftedWeaponFromTheDescriptionPanel() => Isolated.Run(() =>
        {
            Workbench();
            Put("CR_Scrap", "CR_Spring");
            Craft();
            Click("GoToInventions");
            Click("Invention_WE_Flak");
            Assert.True(Bench.DescriptionBottom.gameObject.activeInHierarchy);
            Click("ButtonSell");
            Assert.Equal(0, Owned("WE_Flak"));
            // 49970 after the craft, plus the 50 the weapon sells for.
            Assert.Equal(50020, Money);
            // Gains only: the cheat's 50000 and the 50 of the sale, not the craft's charge.
            Assert.Equal(50050, Game.StatManager.Inventory.GetStatData("MONEY", false).Collected);
        });

        [Fact]
        public void TutorialStepsFollowTheCraftOfThePrototype() => Isolated.Run(() =>
        {
            // A new game's player, without money, is given what the prototype's craft costs.
            Workbench(poor: true, tutorial: true);
            Assert.True(Bench.Tutorials[0].gameObject.activeInHierarchy);
            Put("CR_Spring");
            // The tutorial's first step takes only scrap, so the spring is refused and the bench
            // stays empty.
            Assert.Equal(0, Filled);
            Put("CR_Scrap");
            Assert.Equal(1, Bench.CurrentStep);
            Put("CR_Powder");
            // This one placement moves the step from 1 to 3.
            Assert.Equal(3, Bench.CurrentStep);
            Craft();
            // The player already owns one machine gun, as the non-matching test shows, so the
            // prototype's craft brings it to 2.
            Assert.Equal(2, Owned("WE_MachineGun"));
            // The money given for the tutorial is spent exactly.
            Assert.Equal(0, Money);
            Assert.False(Bench.Tutorials[0].transform.parent.gameObject.activeSelf);
            // The finished tutorial writes the same pref that TutorialDone pre-sets for the other
            // tests.
            Assert.Equal(1, Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("craftingtutorial", 0));
        });

        [Fact]
        public void ANonMatchingPairLosesTheMoneyAndKeepsTheMaterials() => Isolated.Run(() =>
        {
            Workbench();
            Put("CR_Scrap", "CR_Powder");
            Craft();
            Assert.Equal(49970, Money);
            Assert.Equal(1, Owned("CR_Scrap"));
            Assert.Equal(1, Owned("CR_Powder"));
            // The machine gun is the one the player starts with; no weapon was made.
            Assert.Equal(1, Owned("WE_MachineGun"));
            Assert.Equal(2, Filled);
        });

        [Fact]
        public void CraftIsRefusedWithOneSlotOrTooLittleMoney() => Isolated.Run(() =>
        {
            Workbench(poor: true);
            Put("CR_Scrap");
            // A single filled slot is refused without any charge.
            Craft();
            Assert.Equal(0, Money);
            Put("CR_Spring");
            // Two slots but no money: this craft is refused too, so nothing is made and the scrap
            // stays owned.
            Craft();
            Assert.Equal(0, Money);
            Assert.Equal(0, Owned("WE_Flak"));
            Assert.Equal(1, Owned("CR_Scrap"));
        });

        [Fact]
        public void TheRecipeThatExactlyMatchesTheWholeBenchWins() => Isolated.Run(() =>
        {
            Workbench();
            Put("CR_Scrap", "CR_Spring", "CR_Tube");
            Craft();
            // Scrap and spring alone match WE_Flak, but the three-material recipe wins because it
            // matches every filled slot.
            Assert.Equal(1, Owned("WE_Mortar"));
            Assert.Equal(0, Owned("WE_Flak"));
            // This craft costs 45, so 50000 drops to 49955.
            Assert.Equal(49955, Money);
        });

        [Fact]
        public void BenchTakesAnItemOnlyAsOftenAsOwnedAtMostFiveAndGivesTheLastBack() => Isolated.Run(() =>
        {
            // The spring of a new game's five materials, owned once; then back to the main menu, where the
            // options' cheat panel gives ten of each material (the level drops one scrap a run).
            StartTests.Run(ToWorkshop + "6 click CraftingManager/ButtonBack\n6.3 click WorkshopScreen/ButtonBack\n"
                + "6.5 click ButtonShowOptions\n6.7 type CheatInput DevMasterCode\n6.9 click CheckCheat\n7.1 click ALLRESOURCES\n7.5 click OptionsScreen/ButtonBack\n8 click ButtonStartLevel\n", 5.5f, prefs: TutorialDone);
            // Script time is 5.5 s here, before the scripted back clicks at 6 s.
            Click("ButtonStartWorkbench");
            // Only one spring is owned, so the second click adds nothing.
            Put("CR_Spring", "CR_Spring");
            Assert.Equal(1, Filled);
            // Runs to an absolute 6.4 s, past the back clicks at 6 and 6.3, however much time the
            // direct clicks took.
            EngineHost.RunSeconds(6.4f - Time.unscaledTime);
            Assert.Equal(GameModel.State.MAIN_MENU, Game.CurrentState);
            // Runs past the scripted options clicks and the level start at 8 s.
            EngineHost.RunSeconds(8.5f - Time.unscaledTime);
            Click("ButtonStartWorkbench");
            Assert.Equal(11, Owned("CR_Scrap"));
            Click("TabSCRAP_MATERIAL");
            // Six clicks against a cap of five slots: the sixth is ignored even though more scrap
            // is owned.
            for (int i = 0; i < 6; i++) Click("Resource_CR_Scrap");
            Assert.Equal(5, Filled);
            // The button's third child shows what is left: 11 owned minus 5 in slots gives 6.
            Assert.Equal("6", GameObject.Find("Resource_CR_Scrap").transform.GetChild(2).GetComponent<Text>().text);
            Click("RemoveItem");
            // RemoveItem empties one slot and its scrap goes back to the count, so 6 becomes 7.
            Assert.Equal(4, Filled);
            Assert.Equal("7", GameObject.Find("Resource_CR_Scrap").transform.GetChild(2).GetComponent<Text>().text);
        });

        /// <summary>
        /// Appends a click at 6 s that opens the hangar from the workshop.
        /// </summary>
        const string ToHangar = ToWorkshop + "\n6 click ButtonStartHangar";

        [Fact]
        public void EquipsAnotherEngineAndWingsAndFliesWithThem() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar + "\n6.5 click ShiftEngineRight\n6.7 click ShiftWingsRight\n7 click ButtonStartLevel", 11f);
            Assert.Equal(GameModel.State.LEVEL, Game.CurrentState);
            // The level was entered at 7 s and is checked at 11 s, so both shifted parts were
            // applied on leaving the hangar.
            Assert.Equal("EN_Fast", Game.GameStatusManager.CurrentEngine);
            Assert.Equal("WI_Agile", Game.GameStatusManager.CurrentWings);
            MovementView movement = Game.LevelView.Player0.Movement;
            // These are the speed and turn speed that the fast engine and agile wings give in
            // flight.
            Assert.Equal(400f, movement.Speed);
            Assert.Equal(300f, movement.TurnSpeed);
        });

        [Fact]
        public void HangarPreviewsTheSelectionInTheStatsAndAppliesItOnLeaving() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar, 6.5f);
            var stats = Object.FindObjectOfType<AirplaneStatsPanel>();
            // Speed reads 0 with the starting engine.
            Assert.Equal("0", stats.speedText.text);
            Click("ShiftEngineRight");
            // The shift only previews: the stats and the mounted model show EN_Fast, while the
            // status manager keeps EN_Starter.
            Assert.Equal("5", stats.speedText.text);
            Assert.Equal("EN_Starter", Game.GameStatusManager.CurrentEngine);
            Assert.NotNull(GameObject.Find("PlaneMount_Base").GetComponentsInChildren<EngineItemView>().SingleOrDefault(e => e.Model.ID == "EN_Fast"));
            Click("ShiftEngineLeft");
            // A left shift from the starting wings also reaches WI_Agile, the same part the right
            // shift reached in the test above.
            Click("ShiftWingsLeft");
            Assert.Equal("4", stats.agilityText.text);
            // The ability lines in the player's language.
            Click("ShiftChassiLeft");
            Assert.Equal(("Protector", "None"), (stats.passiveAbilityText.GetComponent<Text>().text, stats.activeAbilityText.GetComponent<Text>().text));
            Click("ButtonStartWorkshop");
            // Leaving for the workshop commits what is previewed: the engine shifted back to the
            // starter and the wings shifted left.
            Assert.Equal(GameModel.State.WORKSHOP, Game.CurrentState);
            Assert.Equal("EN_Starter", Game.GameStatusManager.CurrentEngine);
            Assert.Equal("WI_Agile", Game.GameStatusManager.CurrentWings);
        });

        [Fact]
        public void SwitchesTheChassisSkinAndBackFromItsPanel() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar, 6.5f);
            Click("NextChassisSkin");
            BodyItemView body = GameObject.Find("PlaneMount_Base").GetComponentInChildren<BodyItemView>();
            Assert.Equal("SK_Red", body.CurrentSkin.ID);
            Assert.Equal("SK_Red", Game.GameStatusManager.CurrentSkin);
            var panel = Object.FindObjectOfType<HangarScreen>().ChassiSkins;
            // Keeps the swatches whose second child's image is not red, which leaves every skin
            // but the red one; exactly one such swatch exists.
            Button[] swatches = panel.GetComponentsInChildren<Button>().Where(b => b.transform.GetChild(1).GetComponent<Image>().color != Color.red).ToArray();
            Assert.Single(swatches);
            // Its first child is inactive while red is chosen.
            Assert.False(swatches[0].transform.GetChild(0).gameObject.activeSelf);
            // The swatch is found by colour, not by name, so the click goes through ExecuteEvents
            // instead of Click.
            ExecuteEvents.Execute(swatches[0].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Assert.Equal("SK_Starter", body.CurrentSkin.ID);
            Assert.Equal("SK_Starter", Game.GameStatusManager.CurrentSkin);
        });

        /// <summary>
        /// A temp folder per process, so parallel test processes keep separate saves and the second
        /// run below reads what the first one wrote.
        /// </summary>
        static string Folder => System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"crafting-tests-{System.Environment.ProcessId}-skin");
        /// <summary>
        /// Reads the skin of the body on the hangar's plane mount.
        /// </summary>
        static string MountSkin => GameObject.Find("PlaneMount_Base").GetComponentInChildren<BodyItemView>().CurrentSkin.ID;

        [Fact]
        public void AChosenSkinStaysAcrossReenteringTheHangarAndTheNextStart()
        {
            Isolated.Run(() =>
            {
                // Another engine and chassis fitted, the skin chosen for the chassis.
                StartTests.Run(ToHangar + "\n6.5 click ShiftEngineRight\n6.6 click ShiftChassiLeft\n6.7 click NextChassisSkin\n7 click ButtonStartWorkshop\n7.5 click ButtonStartHangar", 8f, Folder);
                Assert.Equal(GameModel.State.CUSTOMISATION, Game.CurrentState);
                Assert.Equal("SK_Red", MountSkin);
                Assert.Equal("SK_Red", Game.GameStatusManager.CurrentSkin);
                Click("ButtonStartWorkshop");
            });
            Isolated.Run(() =>
            {
                // A fresh start on the same folder, so the skin can only come from the saved
                // prefs.
                StartTests.Run(ToHangar, 6.5f, Folder);
                Assert.Equal("SK_Red", MountSkin);
                Assert.Equal("SK_Red", Game.GameStatusManager.CurrentSkin);
                // The other engine keeps its skin too.
                EngineItemView engine = GameObject.Find("PlaneMount_Base").GetComponentInChildren<EngineItemView>();
                Assert.Equal(("EN_Fast", "SK_Red"), (engine.Model.ID, engine.CurrentSkin.ID));
                // Another chassis takes the plane's skin and flies in it.
                Click("ShiftChassiLeft");
                Click("ButtonStartLevel");
                EngineHost.RunSeconds(4f);
                BodyItemView body = Game.LevelView.Player0.GetComponentInChildren<BodyItemView>();
                // CH_SafetyNet is the chassis that one left shift reaches, and in the level it
                // wears SK_Red.
                Assert.Equal(("CH_SafetyNet", "SK_Red"), (body.Model.ID, body.CurrentSkin.ID));
                Assert.Equal("SK_Red", Game.GameStatusManager.CurrentSkin);
            });
            // Removes the shared prefs folder once both runs have passed.
            System.IO.Directory.Delete(Folder, true);
        }
    }
}
