/*
 * Chooses the hint target: this object while it is on an input layer, otherwise the zoom-up
 * hotspot stored for the current meta-state, with the per-state array kept aligned by
 * SyncToMetaState.
 */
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
      if ((UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying || !m_controller))
        m_controller = MetaState.FindController(transform);
      return m_controller;
    }
    set
    {
      m_controller = value;
    }
  }

  public override GameObject GetHintTarget()
  {
    // Off the input layer, the hint points to the hotspot that leads into this view, picked by the
    // current State.
    if (Layer.IsInputLayer(gameObject))
      return gameObject;
    else
      return m_zoomupHotspots[Controller.State].GameObject;
  }

  public void SyncToMetaState()
  {
    if (Controller == null)
      return;
    Controller.StandardSync<LinkedGameObject>(this, ref m_zoomupHotspots);
  }

  public void OnMetaStateChange()
  {
  }

  protected void Reset()
  {
    m_zoomupHotspots = new LinkedGameObject[0];
    SyncToMetaState();
  }
}
