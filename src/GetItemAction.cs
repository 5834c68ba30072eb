using System.Collections;
using UnityEngine;

// -----------------------------------------------------------------
/// \brief  Action to give an item to the Profile.
[AddComponentMenu( "" )]
public class GetItemAction : Action {

    // Public variables
    public Sprite           m_sprite;       ///< The sprite of the item to acquire.
    public InventoryItem    m_item;         ///< The item to given to the Profile.
    public StateBool        m_stateVar;     ///< The state variable of the item.


    // Public Properties
    public override string ActionName
    {
        get
        {
            return "Get Item";
        }
    }

    public override ProfileLockRequirement LockRequirement
    {
        get
        {
            return ProfileLockRequirement.Requires;
        }
    }


    // Action Overrides

    protected override IEnumerator _StartAction( ActionProcessor processor )
    {
        SpriteUV uv = m_sprite.GetSpriteUV();
        SpriteMaterial mat = m_sprite.SpriteMaterial;

        m_stateVar.Value = true;

        if ( m_item )
        {
            // Validate that this variable is an enabler
            if ( System.Array.Exists( m_item.m_enablers, x => x == m_stateVar ) == false )
            {
                Debug.LogError( "Variable " + m_stateVar.name + " is not an enabler for " + m_item.name );
            }

            yield return InventoryDisplay.AnimateItemAcquisition( m_item, m_sprite.transform, uv, mat, m_stateVar );
        }
        else
        {
            // This item is a journal item
            yield return BookButton.CollectJournalItem( m_sprite.transform, uv, mat );
        }
    }

    public override Coroutine Skip(ActionProcessor processor)
    {
        m_stateVar.Value = true;
        return null;
    }


    // Action Overrides
    protected override bool CheckStatus()
    {
        // Ensure that this operation is possible
        if ( m_stateVar == null )
        {
            ErrorDetected = true;
            ErrorText += "GetItemAction has no variable";
        }

        // Validate that this variable is an enabler
        if ( m_stateVar && m_item &&
             System.Array.Exists( m_item.m_enablers, x => x == m_stateVar ) == false )
        {
            ErrorDetected = true;
            ErrorText += m_stateVar.name + " is not an enabler for " + m_item.name;
        }
        return ErrorDetected;
    }
}
