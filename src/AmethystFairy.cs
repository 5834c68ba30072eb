/*
 * A pressable collectible whose collider is on only in meta states where its linked flag is true.
 * When released it sets the collection flag, plays a pickup sound, spawns the comet at this x and
 * y but Amethyst's z, and starts an optional action queue.
 */
using UnityEngine;

/// <summary>
/// Collectible that is picked up when pressed, spawning an effect that flies to Amethyst.
/// </summary>
public class AmethystFairy : MonoBehaviour, IMetaStateControlled
{
    [SerializeField]
    private StateBool m_collectionBool;
    [SerializeField] private AmethystComet m_collectionEffect;
    [SerializeField] private AudioClip[] m_pickupSFX = null;
    [SerializeField] 
    private ActionQueue m_optionalAction;

    [HideInInspector]
    public LinkedBool[] m_info;
    
    protected MetaState m_controller;

    public MetaState Controller
    {
        get
        {
            // In the editor outside play mode the controller is looked up again on every access;
            // otherwise only when the cached one is missing.
            if ((Application.isEditor && !Application.isPlaying) || (! m_controller))
            {
                m_controller = MetaState.FindController(transform);
            }
            return m_controller;
        }
        set
        {
            m_controller = value;
        }
    }

    public void SyncToMetaState()
    {
        if (Controller != null)
        {
            Controller.StandardSync <LinkedBool> (this, ref m_info, delegate (LinkedBool lb)
            {
                // The delegate sets val to true on each LinkedBool that StandardSync hands it,
                // which enables collection in that state.
                lb.val = true;
                }
            );
        }
    }

    public void OnMetaStateChange()
    {
        // With no controller the collider is disabled; otherwise the flag at the controller's
        // current state index decides.
        collider.enabled = (Controller && m_info[Controller.State].val);
    }

    private void OnInputUp()
    {
        m_collectionBool.Value = true;
        AudioManager.PlaySFX(m_pickupSFX, true);

        var pos = transform.position;
        pos.z = Amethyst.Position.z;
        Instantiate(m_collectionEffect, pos, Quaternion.identity);

        if (m_optionalAction)
            m_optionalAction.StartActionQueue();
    }
}
