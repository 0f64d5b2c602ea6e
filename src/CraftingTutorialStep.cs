/*
 * Marks one numbered step of a crafting tutorial complete. Its serialized flags choose which
 * CraftingManager events it listens to. A matching item or material group counts only when every
 * dependency is complete and the manager's CurrentStep equals this step; then it sets its flag and
 * calls DisableAllTutorialSteps with the next step number. An optional display time completes the
 * step without any event.
 */
using UnityEngine;
using Evdarel.Items;
using Evdarel.Items.Crafting;

public class CraftingTutorialStep : MonoBehaviour
{
    public CraftingManager Manager;
    public int Step { get => step; }
    [SerializeField] private int step;
    private bool tutorialComplete = false;
    /// <summary>
    /// Read by other steps' checkDependencies, and writable from outside.
    /// </summary>
    public bool TutorialComplete { get => tutorialComplete; set => tutorialComplete = value; }

    [Header("Conditions")]
    [SerializeField] private string itemID;
    [SerializeField] private MaterialGroup materialGroup;
    [SerializeField] private bool listenForCraftedItem;
    [SerializeField] private bool listenForItemInSlot;
    [SerializeField] private bool listenForSlotSelection;
    [SerializeField] private System.Collections.Generic.List<CraftingTutorialStep> dependencies;

    private void OnEnable()
    {
        // A maxTimeDisplay of -1 turns the timer off. Any other value records when the step was
        // enabled.
        if (maxTimeDisplay != -1)
        {
            timeEnabled = Time.time;
        }

        if (listenForCraftedItem)
            Manager.onItemCrafted += onItemCrafted;
        if (listenForSlotSelection)
            Manager.onResourceTabSelected += onResourceTabSelected;
        if (listenForItemInSlot)
            Manager.onSlotFilled += onSlotFilled;
    }

    private void OnDisable()
    {
        if (listenForCraftedItem)
            Manager.onItemCrafted -= onItemCrafted;
        if (listenForSlotSelection)
            Manager.onResourceTabSelected -= onResourceTabSelected;
        if (listenForItemInSlot)
            Manager.onSlotFilled -= onSlotFilled;
    }

    /// <summary>
    /// The flag blocks run in order, so a later one overrides an earlier one. For example, crafted
    /// plus item-in-slot leaves resources on and tabs off. The back button is always disabled.
    /// </summary>
    public void EnableTutorial()
    {
        if (listenForCraftedItem)
        {
            Manager.SetResourcesInteraction(false);
            Manager.SetResourceTabInteraction(false);
        }
        if (listenForSlotSelection)
        {
            Manager.SetResourcesInteraction(false);
            Manager.SetResourceTabInteraction(true);
        }
        if (listenForItemInSlot)
        {
            Manager.SetResourcesInteraction(true);
            Manager.SetResourceTabInteraction(false);
        }

        if (!listenForCraftedItem && !listenForSlotSelection && !listenForItemInSlot)
        {
            Manager.SetResourcesInteraction(false);
            Manager.SetResourceTabInteraction(false);
        }

        Manager.SetBackButtonInteraction(false);
    }

    private void onItemCrafted(CraftedCraftable cc)
    {
        if (cc.ItemID == itemID && checkDependencies() && Manager.CurrentStep == step)
        {
            tutorialComplete = true;
            Manager.DisableAllTutorialSteps(step + 1);
        }
    }

    private void onResourceTabSelected(MaterialGroup mg)
    {
        if (mg == materialGroup && checkDependencies() && Manager.CurrentStep == step)
        {
            tutorialComplete = true;
            Manager.DisableAllTutorialSteps(step + 1);
        }
    }

    private void onSlotFilled(RepositoryItem rItem)
    {
        if (rItem.ID == itemID && checkDependencies() && Manager.CurrentStep == step)
        {
            tutorialComplete = true;
            Manager.DisableAllTutorialSteps(step + 1);
        }
    }

    /// <summary>
    /// An empty list counts as fulfilled. The loop stops at the first incomplete dependency.
    /// </summary>
    private bool checkDependencies()
    {
        bool dependenciesFulfilled = true;
        foreach (CraftingTutorialStep cts in dependencies)
        {
            if (!cts.TutorialComplete)
            {
                dependenciesFulfilled = false;
                return dependenciesFulfilled;
            }
        }
        return dependenciesFulfilled;
    }

    float timeEnabled;
    [SerializeField] float maxTimeDisplay = -1;

    /// <summary>
    /// Once the time has run out, this completes the step without checking dependencies or
    /// CurrentStep, and repeats on every frame while the component stays enabled.
    /// </summary>
    private void Update()
    {
        if (maxTimeDisplay != -1 && Time.time >= timeEnabled + maxTimeDisplay)
        {
            tutorialComplete = true;
            Manager.DisableAllTutorialSteps(step + 1);
        }
    }
}
