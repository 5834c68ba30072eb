/*
 * Sends a click release on this object to every IManagedInput component on it, this one included,
 * from highest to lowest Priority, and stops at the first that handles it. Its own handling starts
 * the action queue stored for the current meta-state, with m_queues indexed by Controller.State
 * and kept in step by SyncToMetaState. Meta-state and option callbacks recompute the object's
 * layer: the default layer when the option controller allows it and some component wants input,
 * otherwise the ignore layer.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Game Building/Click Launcher")]
public class ClickLauncher : MonoBehaviour, IManagedInput, IMetaStateControlled, IOptionControlled
{
  public LaunchInfo[] m_queues = new LaunchInfo[0];
  public int m_priority;
  protected MetaState m_controller;
  protected OptionControlled m_optionController;
  protected bool m_optionControllerCached;
  protected List<IManagedInput> m_minions;
  
  public int Priority
  {
    get { return m_priority; }
  }

  public MetaState Controller
  {
    get
    {
      // In the editor outside play mode the controller is looked up again on every read; at
      // runtime only when the cached reference tests false.
      if ((UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying || !m_controller))
        m_controller = MetaState.FindController(transform);
      return m_controller;
    }
    set
    {
      m_controller = value;
    }
  }

  public OptionControlled OptionController
  {
    get
    {
      // The search runs once even when it finds nothing, because the flag stops later reads from
      // repeating it.
      if (!m_optionController && !m_optionControllerCached)
      {
        m_optionController = OptionControlled.FindController(transform);
        m_optionControllerCached = true;
      }
      return m_optionController;
    }
    set
    {
      m_optionController = value;
      m_optionControllerCached = true;
    }
  }

  protected List<IManagedInput> Minions
  {
    get
    {
      if (m_minions == null)
      {
        m_minions = new List<IManagedInput>();
        // GetComponents also returns this ClickLauncher, so its own queue competes with the other
        // handlers; the list is built on first access and then reused.
        foreach (UnityEngine.Component minion in gameObject.GetComponents(typeof (IManagedInput)))
          m_minions.Add((IManagedInput)minion);
        // Descending order: priorities 0 and 10 give b - a = 10 when a is 0, so the priority-10
        // handler comes first.
        m_minions.Sort((a, b) => b.Priority - a.Priority);
      }
      return m_minions;
    }
  }

  public bool WantsInput
  {
    get
    {
      // The current state's entry must exist, since State indexes m_queues directly.
      return m_queues[Controller.State].actionQueue != null;
    }
  }

  protected void Reset()
  {
    m_queues = new LaunchInfo[0];
    SyncToMetaState();
  }

  public void OnMetaStateChange()
  {
    UpdateLayer();
  }

  public void OnOptionChange()
  {
    UpdateLayer();
  }

  public void SyncToMetaState()
  {
    if (Controller == null)
      return;
    Controller.StandardSync<LaunchInfo>(this, ref m_queues);
  }

  public void OnInputUp()
  {
    foreach (IManagedInput managedInput in Minions)
    {
      // A true result ends the loop, so lower-priority handlers never see a release that was
      // already handled.
      if (managedInput.OnManagedInputUp())
        break;
    }
  }

  public bool OnManagedInputUp()
  {
    ActionQueue actionQueue = m_queues[Controller.State].actionQueue;
    if (actionQueue == null)
      return false;
    actionQueue.StartActionQueue();
    return true;
  }

  protected void UpdateLayer()
  {
    if (Controller == null)
    {
      Debug.LogWarning(name + " cannot handle callback without MetaState component");
    }
    else
    {
      // A missing option controller counts as enabled.
      if ((!OptionController || OptionController.Enabled) && Minions.Exists(minion => minion.WantsInput))
        gameObject.layer = Layer.GetDefault(gameObject);
      else
        gameObject.layer = Layer.GetIgnore(gameObject);
    }
  }
}
