using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Manages display of quests. Because we only need the one QuestBar, we handle it with statics
/// and component or prefab references.
/// </summary>
public class QuestBar : GameGUIItem, IMetaStateControlled, IProfileDependent
{
	[SerializeField] private PixelCorrectSpriteText m_questText;
	[SerializeField] private ParamAnimation m_hideParamAnimation;
	
	protected static TaggedText s_currentText;
	protected static QuestBar s_instance;
	
	public static event System.Action QuestBarUpdated;
	
	public static TaggedText CurrentText
	{
		get
		{
			return s_currentText;
		}
		// Any change refreshes the shown text and notifies subscribers, and null shows empty text.
		protected set
		{
			s_currentText = value;
			if(value != null)
				s_instance.m_questText.Text = LocalText.Get(value.text);
			else
				s_instance.m_questText.Text = string.Empty;
			if(QuestBarUpdated != null)
				QuestBarUpdated();
		}
	}

	// animation controls
	[SerializeField] private float m_showHideSpeed;
	protected ParamAnimation m_openingParamAnimation;

	[SerializeField] private Animation m_animation;
	[SerializeField] private AnimationClip m_questAssignAnimation;
	// seconds to wait before getting a quest
	[SerializeField] private float m_newQuestReadingTime = 2.0f;
	[SerializeField] private AnimationClip m_questCompleteAnimation;
	// seconds to wait before dropping a quest
	[SerializeField] private float m_finishedQuestRelishTime = 2.0f;
	protected bool m_aborting;
	protected Coroutine m_updateTask;
	[SerializeField] private AudioClip m_newQuestSFX;
	[SerializeField] private AudioClip m_completedQuestSFX;

	protected override void Awake()
	{
		base.Awake();
		s_instance = this;
		
		ProfileManager.RegisterDependent(this);
	}
	
	protected void Start()
	{
		m_openingParamAnimation = GetComponent<ParamAnimation>();
		m_hideParamAnimation.Position = 0;
		// The bar starts with no quest. This relies on s_instance being set in Awake.
		CurrentText = null;
		SystemGUI.OnExitToTitleCleanup += Abort;
	}
	
	/// <summary>
	/// While this is set, running waits, slides and animations end at once and sounds are skipped.
	/// The text changes still happen, so the final state is kept.
	/// </summary>
	protected void Abort()
	{
		m_aborting = true;
	}

	private void OnDestroy()
{
	SystemGUI.OnExitToTitleCleanup -= Abort;
}
	
	// meta-state stuff
	protected MetaState m_controller;

	// the current MetaState controller
	public MetaState Controller
	{
		get
		{
			// In the editor outside play mode the controller is always looked up again. Otherwise
			// it is looked up only when nothing is cached.
			if((Application.isEditor && !Application.isPlaying) || !m_controller)//Controller changes in a way we can't cache without referencing MetaState.
				m_controller = MetaState.FindController(transform);
			return m_controller;
		}
	  set
		{
			m_controller = value;
		}
	}
	
	public void OnMetaStateChange()
	{
		if(Controller == null)
		{
			Debug.LogWarning(name + " cannot handle callback without MetaState component");
			return;
		}
			
		// what should be displayed?
		TaggedText tt = m_text[Controller.State].text;
		
		// Each update waits on the one before it, so quick state changes play in order instead of
		// overlapping.
		m_updateTask = StartCoroutine(UpdateTask(tt, m_updateTask));
	}
	
	public IEnumerator UpdateTask(TaggedText tt, Coroutine previousTask)
	{
		m_aborting = false;
		
		// let the update before this one finish first
		yield return previousTask;
		
		// give the other effects a chance to start
		yield return new WaitForSeconds(0.25f);
		
		yield return StartCoroutine(WaitOnOtherEffects());
		
		if(CurrentText == null)
		{
			// We're going from no quest to no quest - do nothing.
			if(tt == null)
			{
				yield break;
			}
			
			// We 're going from no quest to having a quest - Bounce!
			// wait for slide before picking up
			yield return StartCoroutine(Show());
			
			CurrentText = tt;
			
			if(!m_aborting)
			{
				AudioManager.PlaySFX(m_newQuestSFX, true);
			}
			
			// do the bounce thing
			yield return StartCoroutine(PlayAndWait(m_questAssignAnimation));
		
			// wait a bit
			{
				float t = 0;
				while(t < m_newQuestReadingTime && !m_aborting)
				{
					yield return 0;
					t += Time.deltaTime;
				}
			}
			
			// drop back to center
			yield return StartCoroutine(Hide());
		}
		else if(tt == null)
		{	// We're going from a quest to no quest - BOUNCE!
			
			//move up to center
			yield return StartCoroutine(Show());
			
			if(!m_aborting)
			{
				AudioManager.PlaySFX(m_completedQuestSFX, true);
			}
			
			// do the bounce thing
			yield return StartCoroutine(PlayAndWait(m_questCompleteAnimation));
		
			// wait a bit
			{
				float t = 0;
				while(t < m_finishedQuestRelishTime && !m_aborting)
				{
					yield return 0;
					t += Time.deltaTime;
				}
			}
			
			// hide
			yield return StartCoroutine(Hide());
			
			// The text is cleared only after the bar has hidden, so it never goes blank while
			// visible.
			CurrentText = null;
		}
		else
		{	// We're going from a quest to a differnt quest
			
			//move up to center
			yield return StartCoroutine(Show());
			
			if(!m_aborting)
			{
				AudioManager.PlaySFX(m_completedQuestSFX, true);
			}
			
			// do the bounce thing
			yield return StartCoroutine(PlayAndWait(m_questCompleteAnimation));
		
			// wait a bit
			{
				float t = 0;
				while(t < m_finishedQuestRelishTime && !m_aborting)
				{
					yield return 0;
					t += Time.deltaTime;
				}
			}
			
			// wait for slide before picking up
			yield return StartCoroutine(WaitOnOtherEffects());
			
			// The new quest text is swapped in while the bar is still shown, after other effects
			// have finished.
			CurrentText = tt;
			if(!m_aborting)
			{
				AudioManager.PlaySFX(m_newQuestSFX, true);
			}
			
			// do the bounce thing
			yield return StartCoroutine(PlayAndWait(m_questAssignAnimation));
		
			// wait a bit
			{
				float t = 0;
				while(t < m_newQuestReadingTime && !m_aborting)
				{
					yield return 0;
					t += Time.deltaTime;
				}
			}
			
			// drop back to center
			yield return StartCoroutine(Hide());
		}
	}
	
	private IEnumerator Show()
	{
		float f = 0;
		while(f < m_showHideSpeed && !m_aborting)
		{
			// Despite its name, m_showHideSpeed is a duration. With 0.5 seconds, 0.25 seconds in
			// gives a position of 0.5.
			m_hideParamAnimation.Position = f / m_showHideSpeed;
			yield return 1;
			f += Time.deltaTime;
		}
		
		// This snaps to the end so an abort or a frame overshoot still finishes fully shown.
		m_hideParamAnimation.Position = 1;
	}
	
	private IEnumerator Hide()
	{
		float f = 0;
		while(f < m_showHideSpeed && !m_aborting)
		{
			m_hideParamAnimation.Position = 1 - f / m_showHideSpeed;
			yield return 1;
			f += Time.deltaTime;
		}
		
		m_hideParamAnimation.Position = 0;
	}
	
	private IEnumerator WaitOnOtherEffects()
	{
		// The wait lasts while a fade, subtitles, a hidden GUI or a presented item would compete
		// for attention.
		while(!m_aborting
			&& (FullscreenFader.Visible
			|| Subtitles.IsPlaying
			|| !GameGUIManager.Visible
			|| ItemPresenter.Showing))
			{
				yield return 1;
			}
	}
	
	private IEnumerator PlayAndWait(
		AnimationClip clip)
	{
		m_animation.clip = clip;
		m_animation.Play();
		{
			float t = 0;
			while(t < clip.length && !m_aborting)
			{
				yield return 0;
				t += Time.deltaTime;
			}
		}
		// On an abort, the clip jumps to its last frame so the bar is left in its end pose rather
		// than mid-bounce.
		if(m_aborting)
		{
			m_animation[clip.name].normalizedTime = 1;
			m_animation.Sample();
			m_animation.Stop();
		}
	}
	
	public void SyncToMetaState()
	{
		if(Controller == null)
		{
			return;
		}
		Controller.StandardSync(this, ref m_text, ltt => ltt.text = null);
	}
	
	[HideInInspector] public LinkedTaggedText[] m_text = new LinkedTaggedText[0];

	public void ProfileReset()
	{
		CurrentText = null;
	}
}
