/*
 * Keeps a looping ambient clip going while the controller's current meta state enables it and the
 * object is on an input layer. Playback is either a looping SFX AudioSource or a prioritised
 * ambient request to AudioManager, and whichever handle is held marks playback as outstanding.
 * State changes and zoom-up opening start playback only when no handle is held, so repeated events
 * do not stack sounds. Cancel releases both handles and runs on disallowed states, on zoom-up
 * closing and on destruction.
 */
using UnityEngine;

[AddComponentMenu("Game Building/Varying Ambient")]
public class VarAmbient : MonoBehaviour, IMetaStateControlled
{
    public AudioClip m_ambient;
    [SerializeField] protected bool m_playAsSFX;
    
    public int m_priority = 10;
    [HideInInspector]
    public LinkedBool[] m_info = new LinkedBool[0];

    protected AudioRequest m_outstandingRequest = null;
    protected MetaState m_controller;

    protected AudioSource m_outstandingSource = null;

    public MetaState Controller
    {
        get
        {
            // The controller is looked up again on every call in edit mode, and at runtime
            // whenever the cached one is missing or destroyed.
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
            if(m_outstandingRequest == null && m_outstandingSource == null)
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
        return (m_info[Controller.State].val && Layer.IsInputLayer(gameObject.layer));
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
        if (m_playAsSFX)
        {
            m_outstandingSource = AudioManager.PlaySFX(m_ambient);
            // Looping is turned on so the SFX acts as a continuous ambient until Cancel stops it.
            m_outstandingSource.loop = true;
        }
        else
            m_outstandingRequest = AudioManager.PlayAmb(m_ambient, m_priority);
    }

    protected void Cancel()
    {
        if(m_outstandingRequest != null)
        {
            AudioManager.CancelAmb(m_outstandingRequest);
            m_outstandingRequest = null;
        }

        if (m_outstandingSource != null)
        {
            m_outstandingSource.Stop();
            m_outstandingSource = null;
        }
    }

    protected void OnDestroy()
    {
        Cancel();
    }


    protected void OnZoomupBeganOpening()
    {
        if(m_outstandingRequest == null && m_outstandingSource == null && ShouldBePlaying())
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
        // Emptying m_info first means StandardSync starts from an empty array rather than stale
        // flags.
        m_info = new LinkedBool[0];
        SyncToMetaState();
    }
}
