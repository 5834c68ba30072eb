using System;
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
    get { return this.m_priority; }
  }

  public MetaState Controller
  {
    get
    {
      if ((UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying || !(bool)((UnityEngine.Object)this.m_controller)))
        this.m_controller = MetaState.FindController(this.transform);
      return this.m_controller;
    }
    set
    {
      this.m_controller = value;
    }
  }

  public OptionControlled OptionController
  {
    get
    {
      if (!(bool)((UnityEngine.Object)this.m_optionController) && !this.m_optionControllerCached)
      {
        this.m_optionController = OptionControlled.FindController(this.transform);
        this.m_optionControllerCached = true;
      }
      return this.m_optionController;
    }
    set
    {
      this.m_optionController = value;
      this.m_optionControllerCached = true;
    }
  }

  protected List<IManagedInput> Minions
  {
    get
    {
      if (this.m_minions == null)
      {
        this.m_minions = new List<IManagedInput>();
        foreach (UnityEngine.Component component in this.gameObject.GetComponents(typeof (IManagedInput)))
          this.m_minions.Add((IManagedInput)component);
        this.m_minions.Sort((Comparison<IManagedInput>) ((a, b) => b.Priority - a.Priority));
      }
      return this.m_minions;
    }
  }

  public bool WantsInput
  {
    get
    {
      return (UnityEngine.Object)this.m_queues[this.Controller.State].actionQueue != (UnityEngine.Object)null;
    }
  }

  protected void Reset()
  {
    this.m_queues = new LaunchInfo[0];
    this.SyncToMetaState();
  }

  public void OnMetaStateChange()
  {
    this.UpdateLayer();
  }

  public void OnOptionChange()
  {
    this.UpdateLayer();
  }

  public void SyncToMetaState()
  {
    if (!((UnityEngine.Object)this.Controller != (UnityEngine.Object)null))
      return;
    this.Controller.StandardSync<LaunchInfo>((UnityEngine.Object)this, ref this.m_queues);
  }

  public void OnInputUp()
  {
    foreach (IManagedInput managedInput in this.Minions)
    {
      if (managedInput.OnManagedInputUp())
        break;
    }
  }

  public bool OnManagedInputUp()
  {
    ActionQueue actionQueue = this.m_queues[this.Controller.State].actionQueue;
    if (!((UnityEngine.Object)actionQueue != (UnityEngine.Object)null))
      return false;
    actionQueue.StartActionQueue();
    return true;
  }

  protected void UpdateLayer()
  {
    if ((UnityEngine.Object)this.Controller == (UnityEngine.Object)null)
    {
      Debug.LogWarning((object)(this.name + " cannot handle callback without MetaState component"));
    }
    else
    {
      bool flag = (!(bool)((UnityEngine.Object)this.OptionController) || this.OptionController.Enabled) && this.Minions.Exists((Predicate<IManagedInput>) (minion => minion.WantsInput));
      if (flag)
        this.gameObject.layer = Layer.GetDefault(this.gameObject);
      else
        this.gameObject.layer = Layer.GetIgnore(this.gameObject);
    }
  }
}
