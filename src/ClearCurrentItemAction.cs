using System.Collections;
using UnityEngine;

// Action that clears the currently selected items so that no items are selected
public class ClearCurrentItemAction : Action
{

    // Public Properties
    public override string ActionName
    {
        get
        {
            return "Clear Current Item";
        }
    }

    // Overrides
    protected override IEnumerator _StartAction(ActionProcessor processor)
    {
        InventoryDisplay.CurrentlySelectedItem = null;
        // Cleared together with the selection so nothing keeps it selected afterward.
        InventoryDisplay.KeepCurrentItemSelected = false;
        yield break;
    }

    /// <summary>
    /// Clearing finishes at once, so skipping just runs it; the selection still ends up empty.
    /// </summary>
    public override Coroutine Skip(ActionProcessor processor)
    {
        return StartAction(processor);
    }
}
