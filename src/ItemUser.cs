/*
 * Broadcasts each subclass instance's lifetime through static events: by default Start raises
 * Registering and OnDestroy raises Deregistering with the instance, so subscribers can track live
 * users and read their DesiredItems.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ItemUser : MonoBehaviour
{
    public delegate void ItemUserRegistrationHandler(ItemUser iu);
    public static event ItemUserRegistrationHandler Registering;
    public static event ItemUserRegistrationHandler Deregistering;

    public abstract List<InventoryItem> DesiredItems();

    protected virtual void Start()
    {
		OnRegistering();
    }

    protected virtual void OnDestroy()
    {
		OnDeregistering();
    }

    protected virtual void OnRegistering()
    {
        // Raise the event only when something has subscribed.
        if (Registering != null)
        {
            Registering(this);
        }
    }

    protected virtual void OnDeregistering() 
    {
        if (Deregistering != null)
        {
            Deregistering(this);
        }
    }
}
