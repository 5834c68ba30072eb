/*
 * Shows an inventory item through the item presenter, with optional hero sprite coordinates and
 * replacement name and description text, waiting for the presentation to end only when the action
 * is set to wait.
 */
using System.Collections;
using UnityEngine;

public class ItemPresentationAction : Action {

    public InventoryItem m_item;
    public StateBool     m_getVar;
    public SpriteUV      m_heroUV;
    public TaggedText    m_overrideName;
    public TaggedText    m_overrideDescription;

    public override string ActionName
    {
        get
        {
            return "Present Item";
        }
    }

    public override ProfileLockRequirement LockRequirement
    {
        get
        {
            return ProfileLockRequirement.Requires;
        }
    }


    protected override IEnumerator _StartAction( ActionProcessor processor )
    {
        if ( Waits )
            yield return ItemPresenter.Present( m_item, m_getVar, m_heroUV, m_overrideName, m_overrideDescription );
        else
            ItemPresenter.Present( m_item, m_getVar, m_heroUV, m_overrideName, m_overrideDescription );
    }

    public override Coroutine Skip(ActionProcessor processor) 
    {
        // When the action waits, skipping is halted at this action, which then runs normally
        // instead of being passed over.
        if ( Waits )
            processor.StopSkipping();

        return StartAction( processor );
    }
}
