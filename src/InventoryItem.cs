/*
 * Describes one collectible item whose counts are derived from state variables rather than stored.
 * Quantity adds true bool enablers and int enabler values, then subtracts true bool disablers and
 * int disabler values; Seeking does the same with seekers in place of enablers. VarQuantityEffect
 * tells how many enablers match a given variable, which sizes acquisition animations.
 */
using UnityEngine;

public class InventoryItem : ScriptableObject
{
    public string m_name;
    public string m_description;
    public SpriteUV m_icon;
    public SpriteUV m_largeIcon;

    // event states
    public StateBool[] m_enablers;
    public StateBool[] m_disablers;

    // used to deactivate swivels if the player needs the item to interact with the swivel
    public StateBool[] m_seekers;

    // int states
    public StateInt[] m_intEnablers;
    public StateInt[] m_intDisablers;
    public StateInt[] m_intSeekers;

    /// <summary>
    /// Example: two bool enablers true, an int enabler at 3 and one bool disabler true give 2 + 3 -
    /// 1 = 4. A negative total is logged and reported as 0.
    /// </summary>
    public int Quantity
    {
        get
        {
            int quantity = 0;

            for (int i = 0; i < m_enablers.Length; ++i)
            {
                if (m_enablers[i].Value) quantity += 1;
            }

            for (int i = 0; i < m_intEnablers.Length; ++i)
            {
                quantity += m_intEnablers[i].Value;
            }

            for (int i = 0; i < m_disablers.Length; ++i)
            {
                if (m_disablers[i].Value) quantity -= 1;
            }

            for (int i = 0; i < m_intDisablers.Length; ++i)
            {
                quantity -= m_intDisablers[i].Value;
            }

            if (quantity < 0)
            {
                Debug.LogWarning("According to en/dis-ablers for InventoryItem " + m_name + ", player should have " + quantity + " of them.");

                return 0;
            }

            return quantity;
        }
    }

    /// <summary>
    /// Seekers count up and the same disablers count down, so one seeker true and one disabler true
    /// give 0. Negatives clamp to 0 without a log.
    /// </summary>
    public int Seeking
    {
        get
        {
            int quantity = 0;

            for (int i = 0; i < m_seekers.Length; ++i)
            {
                if (m_seekers[i].Value) quantity++;
            }

            for (int i = 0; i < m_intSeekers.Length; ++i)
            {
                quantity += m_intSeekers[i].Value;
            }

            for (int i = 0; i < m_disablers.Length; ++i)
            {
                if (m_disablers[i].Value) quantity--;
            }

            for (int i = 0; i < m_intDisablers.Length; ++i)
            {
                quantity -= m_intDisablers[i].Value;
            }

            if (quantity < 0)
            {
                return 0;
            }

            return quantity;
        }
    }

    /// <summary>
    /// Compares by reference against bool and int enablers only; a variable listed twice counts
    /// twice.
    /// </summary>
    public int VarQuantityEffect(StateVariable stateVar)
    {
        int count = 0;

        foreach (StateBool sb in m_enablers)
        {
            if (sb == stateVar)
            {
                count++;
            }
        }

        foreach (StateInt si in m_intEnablers)
        {
            if (si == stateVar)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Starts every array empty so the getters can loop over a freshly created asset.
    /// </summary>
    public InventoryItem()
    {
        m_name = string.Empty;
        m_description = string.Empty;
        m_enablers = new StateBool[0];
        m_disablers = new StateBool[0];
        m_seekers = new StateBool[0];
        m_intEnablers = new StateInt[0];
        m_intDisablers = new StateInt[0];
        m_intSeekers = new StateInt[0];
    }
}
