using UnityEngine;

public class ZoomupHintDirector : HiddenObjectHintDirector, IMetaStateControlled
{
  [SerializeField]
  protected LinkedGameObject[] m_zoomupHotspots;
  protected MetaState m_controller;
  
  public MetaState Controller
  {
    get
    {
      if ((UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying || !(bool)((Object) this.m_controller)))
        this.m_controller = MetaState.FindController(this.transform);
      return this.m_controller;
    }
    set
    {
      this.m_controller = value;
    }
  }

  public override GameObject GetHintTarget()
  {
    if (Layer.IsInputLayer(this.gameObject))
      return this.gameObject;
    else
      return this.m_zoomupHotspots[this.Controller.State].GameObject;
  }

  public void SyncToMetaState()
  {
    if (!((Object) this.Controller != (Object) null))
      return;
    this.Controller.StandardSync<LinkedGameObject>((Object) this, ref this.m_zoomupHotspots);
  }

  public void OnMetaStateChange()
  {
  }

  protected void Reset()
  {
    this.m_zoomupHotspots = new LinkedGameObject[0];
    this.SyncToMetaState();
  }
}
