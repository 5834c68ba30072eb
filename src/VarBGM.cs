/*
 * Requests a background music clip from AudioManager at the given priority while the controller's
 * current meta state enables it and the object is on an input layer. The held AudioRequest marks
 * music as outstanding. Meta-state changes and zoom-up opening request music only when no request
 * is held. Cancel hands the request to CancelBGM on disallowed states, on zoom-up closing and on
 * destruction.
 */
using UnityEngine;

[AddComponentMenu("Game Building/Varying BGM")]
public class VarBGM : MonoBehaviour, IMetaStateControlled
{
    public AudioClip m_bgm;
    
    public int m_priority = 10;
    [HideInInspector]
    public LinkedBool[] m_info = new LinkedBool[0];

    protected AudioRequest m_outstandingRequest = null;
    protected MetaState m_controller;

    public MetaState Controller
    {
        get
        {
            if(Application.isEditor && !Application.isPlaying || !m_controller)
            {
                m_controller    =   MetaState.FindController(transform);
            }
            return  m_controller;
        }
        set
        {
            m_controller    =   value;
        }
    }

    public void OnMetaStateChange()
    {
        if(ShouldBePlaying())
        {
            if(m_outstandingRequest == null)
            {
                Play();
            }
        }
        else
        {
            Cancel();
        }
    }

    public bool ShouldBePlaying()
    {
        // m_info has to be synced first so that Controller.State is a valid index.
        return m_info[Controller.State].val && Layer.IsInputLayer(gameObject.layer);
    }

    public void SyncToMetaState()
    {
        if(Controller != null)
        {
            Controller.StandardSync(this, ref m_info);
        }
    }

    protected void Play()
    {
        m_outstandingRequest = AudioManager.PlayBGM(m_bgm, m_priority);
    }

    protected void Cancel()
    {
        if(m_outstandingRequest != null)
        {
            AudioManager.CancelBGM(m_outstandingRequest);
            // Clearing the handle lets the next state change or zoom-up opening request music
            // again.
            m_outstandingRequest = null;
        }
    }

    protected void OnDestroy()
    {
        Cancel();
    }


    protected void OnZoomupBeganOpening()
    {
        if(m_outstandingRequest == null && ShouldBePlaying())
        {
            Play();
        }
    }

    protected void OnZoomupFinishedClosing()
    {
        Cancel();
    }

    protected void Reset()
    {
        m_info = new LinkedBool[0];
        SyncToMetaState();
    }
}
