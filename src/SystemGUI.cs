/*
 * Runs the menu system as a singleton: a stack of mode strings decides which screen is wanted, and
 * every child SystemGUIModule whose ActiveModes contains the displayed mode is drawn in OnGUI.
 * Push, pop and set calls change the stack and start a fade coroutine that swaps the displayed
 * mode halfway through, so the displayed mode trails the top of the stack during a transition.
 * Each GUI pass first runs ProfileErrorCheck, which can replace the stack to force the corruption
 * notice, profile creation or profile choice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("")]
public class SystemGUI : MonoBehaviour
{
	#region Pre-reqs
	public string m_titleSceneName;

	public string[] m_adModes;
	#endregion

	#region Static
	public delegate void OnExitToTitleHandler();
	public static event OnExitToTitleHandler OnExitToTitleCleanup;

	[Localizable]
	public const string kDisallowedResolutionMessage = "Your current resolution is not supported in windowed mode.";
	[Localizable]
	public const string kDisallowedResolutionButton = "Go to fullscreen mode";

	/// <summary>
	/// Set by the first Awake; the static wrappers act through it and do nothing, or log and return
	/// null, when it is unset.
	/// </summary>
	protected static SystemGUI s_instance;

	/// <summary>
	/// Stays true through a fade to an empty stack, because _IsOpen also counts a running
	/// transition.
	/// </summary>
	public static bool IsOpen
	{
		get
		{
			if (s_instance)
			{
				return s_instance._IsOpen;
			}
			else
			{
				return false;
			}
		}
	}

	public static GUIStyle LocalButtonStyle { get; set; }
	public static GUIStyle LocalLabelStyle { get; set; }

	public static bool NotifyProfilesCorrupted { get; set; }
	public static bool LockGUI { get; set; }

	/// <summary>
	/// Refreshes profiles and restores the last one before pushing "main", so the error check can
	/// first swap in a profile screen.
	/// </summary>
	public static void StartMainMenu()
	{
		if (BFGLibSettings.EnableBFGLib)
			BFGLib.LogMainMenuShown();

		s_instance.PushMainMenu();
	}

	public static void StartInGameMenu()
	{
		s_instance.PushInGameMenu();
	}

	/// <summary>
	/// Must be paired with EndFlexibleCenteredBox; the flexible spaces above and below centre the
	/// box vertically within a full-height area.
	/// </summary>
	public static void StartFlexibleCenteredBox(float width)
	{
		GUILayout.BeginArea(CenteredRectFromSize(new Vector2(width, Screenx.NormalScreen.height)));
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical(s_instance.m_guiSkin.box);
	}

	public static void EndFlexibleCenteredBox()
	{
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
	}

	/// <summary>
	/// For example, width 600 on a normalized screen 1024 wide gives x = (1024 - 600) / 2 = 212.
	/// </summary>
	public static Rect CenteredRectFromSize(Vector2 size)
	{
		return new Rect((Screenx.NormalScreen.width - size.x) / 2.0f, (Screenx.NormalScreen.height - size.y) / 2.0f, size.x, size.y);
	}

	public static void PushState(string state)
	{
		if (s_instance)
		{
			s_instance._PushState(state);
		}
	}

	public static void PopState()
	{
		if (s_instance)
		{
			s_instance._PopState();
		}
	}

	/// <summary>
	/// Elements are pushed in order, so the last one is on top: { "main", "profiles" } shows the
	/// profile list with main beneath it.
	/// </summary>
	public static void SetStateStack(params string[] newStack)
	{
		if (s_instance)
		{
			s_instance._SetStateStack(newStack);
		}
	}

	public static void OnExitToTitle()
	{
		if (OnExitToTitleCleanup != null)
			OnExitToTitleCleanup.Invoke();
	}

	public static string GetCurrentMode()
	{
		if (s_instance)
		{
			return s_instance.CurrentMode;
		}
		else
		{
			Debug.LogError("No instance of SystemGUI");
			return null;
		}
	}

	public static string GetTitleSceneName()
	{
		if (s_instance)
		{
			return s_instance.m_titleSceneName;
		}
		else
		{
			Debug.LogError("No instance of SystemGUI");
			return null;
		}
	}
	#endregion

	#region Instance
	/// <summary>
	/// Null when the stack is empty, which callers treat as no menu being wanted.
	/// </summary>
	protected string CurrentMode
	{
		get { return (m_stateStack.Count > 0) ? m_stateStack.Peek() : null; }
	}

	public GUISkin m_guiSkin;
	public float m_guiTransitionDuration;
	public Collider m_inputBlocker;
	/// <summary>
	/// Only changed inside the transition coroutine, so it lags CurrentMode until the fade-out
	/// ends.
	/// </summary>
	protected string m_currentModeDisplayed;
	protected bool m_guiTransitioning = false;
	/// <summary>
	/// Drives both alpha and a vertical offset: 1 is fully shown, 0 is fully faded.
	/// </summary>
	protected float m_guiFadeParam = 0.0f;

	protected SystemGUIModule[] m_guiModules;

	protected virtual void TransitionTo(string newMode)
	{
		StartCoroutine(TransitionToCoroutine(newMode));
	}

	protected virtual bool _IsOpen
	{
		get
		{
			return m_currentModeDisplayed != null || m_guiTransitioning;
		}
	}

	protected virtual void PushMainMenu()
	{
		ProfileManager.RefreshProfiles();
		ProfileManager.CurrentProfile = ProfileManager.GetLastProfile();
		ProfileErrorCheck();
		if (CurrentMode == null)
			PushState("main");
	}

	protected virtual void PushInGameMenu()
	{
		if (CurrentMode == null)
			PushState("ingame");
	}

	protected virtual IEnumerator TransitionToCoroutine(string newMode)
	{
		m_guiTransitioning = true;
		// With a duration of 0.5 s the parameter falls from 1 to 0 over 0.5 s; a duration of 0
		// skips both loops and swaps the mode at once.
		for (float t = 0.0f; t < m_guiTransitionDuration; t += Time.deltaTime)
		{
			m_guiFadeParam = Mathf.Lerp(1.0f, 0.0f, t / m_guiTransitionDuration);
			yield return 1;
		}
		// The mode is swapped only when the old screen is fully faded, then the new one fades in.
		m_currentModeDisplayed = newMode;
		for (float t = 0.0f; t < m_guiTransitionDuration; t += Time.deltaTime)
		{
			m_guiFadeParam = Mathf.Lerp(0.0f, 1.0f, t / m_guiTransitionDuration);
			yield return 1;
		}
		m_guiFadeParam = 1.0f;
		m_guiTransitioning = false;
	}

	/// <summary>
	/// Alpha is doubled, so during fade-in the GUI reaches full opacity at a parameter of 0.5.
	/// </summary>
	protected virtual Color GetGUIColour()
	{
		if (m_guiTransitioning || LockGUI)
			return new Color(1.0f, 1.0f, 1.0f, m_guiFadeParam * 2.0f);
		else
			return Color.white;
	}

	protected virtual void _PushState(string state)
	{
		m_stateStack.Push(state);
		TransitionTo(state);
	}

	/// <summary>
	/// Popping the last state transitions to null, which hides the menus once the fade finishes.
	/// </summary>
	protected virtual void _PopState()
	{
		if (m_stateStack.Count == 0)
		{
			Debug.LogError("Tried to pop empty UI stack");
			return;
		}

		m_stateStack.Pop();
		if (m_stateStack.Count > 0)
		{
			TransitionTo(m_stateStack.Peek());
		}
		else
		{
			TransitionTo(null);
		}
	}

	protected virtual void _SetStateStack(string[] newStack)
	{
		m_stateStack.Clear();
		for (int i = 0; i < newStack.Length; i++)
		{
			m_stateStack.Push(newStack[i]);
		}
		// Skipping the transition when the displayed mode already matches stops repeated calls
		// from restarting the fade.
		if (m_currentModeDisplayed != CurrentMode)
		{
			TransitionTo(CurrentMode);
		}
	}

	protected virtual void Awake()
	{
		if (s_instance != null)
		{
			Debug.LogWarning("Multiple instances of SystemGUI singleton");
		}
		else
		{
			s_instance = this;
		}
	}

	protected virtual void Start()
	{
		// Modules are collected once, so only children present at Start are drawn or get Escape.
		m_guiModules = GetComponentsInChildren<SystemGUIModule>();
	}

	protected Stack<string> m_stateStack = new Stack<string>();

	protected virtual void Update()
	{
		// Escape is ignored during transitions and while the GUI is locked.
		if (!m_guiTransitioning && !LockGUI && Input.GetKeyDown(KeyCode.Escape))
		{
			if (GameGUIManager.Visible && GameGUIManager.Interactive && !SkippableLockout.Active && !PopupMessageDisplay.IsOpen)
			{
				StartInGameMenu();
			}
			else
			{
				foreach (SystemGUIModule m in m_guiModules)
				{
					// Escape goes to every module listing the displayed mode, not the top of the
					// stack, matching what is on screen.
					if (Array.Exists(m.ActiveModes, x => x == m_currentModeDisplayed))
					{
						m.HandleEscape();
					}
				}
			}
		}
	}

	protected virtual void OnGUI()
	{
		OnGUI_Predisplay();
		// In windowed mode on a desktop 800 pixels high or less, a fullscreen prompt replaces all
		// module drawing for this pass.
		if (!Screen.fullScreen)
		{
			if (Screen.currentResolution.height <= 800)
			{
				// Port
				m_inputBlocker.gameObject.SetActive(true);
				GUI.skin = m_guiSkin;
				StartFlexibleCenteredBox(600.0f);
				GUILayout.Label(LocalText.Get(kDisallowedResolutionMessage));
				if (GUILayout.Button(LocalText.Get(kDisallowedResolutionButton)))
				{
					Screen.fullScreen = true;
				}

				SystemGUI.EndFlexibleCenteredBox();
				return;
			}
		}
		if (m_currentModeDisplayed != null)
		{
			bool found = false;

			foreach (SystemGUIModule m in m_guiModules)
			{
				if (Array.Exists(m.ActiveModes, x => x == m_currentModeDisplayed))
				{
					m.DrawGUI();
					found = true;
				}
			}

			// A mode with no matching module draws a placeholder box naming the mode.
			if (!found)
			{
				StartFlexibleCenteredBox(600.0f);
				GUILayout.Label("Mode " + m_currentModeDisplayed + " has no GUI defined");
				EndFlexibleCenteredBox();
			}
		}
	}

	protected virtual void OnGUI_Predisplay()
	{
		// Profile checks run only while a menu is wanted, so gameplay with an empty stack is left
		// alone.
		if (CurrentMode != null)
		{
			ProfileErrorCheck();
		}
		m_inputBlocker.gameObject.SetActive(IsOpen);
		if (IsOpen)
		{
			GUI.skin = m_guiSkin;
			GUI.enabled = !m_guiTransitioning && !LockGUI;
			GUI.color = GetGUIColour();
			// Shifts the GUI 10 units down when fully faded, sliding it into place as the
			// parameter rises to 1.
			GUI.matrix = Matrix4x4.TRS(Vector3.up * 10.0f * (1.0f - m_guiFadeParam), Quaternion.identity, Vector3.one) * Screenx.AdjustedMatrix;
			SystemGUI.LocalButtonStyle = FontManager.MakeSubstituteStyle(GUI.skin.button);
			SystemGUI.LocalLabelStyle = FontManager.MakeSubstituteStyle(GUI.skin.label, true);
		}
	}

	/// <summary>
	/// Runs each GUI pass, so each branch checks the current mode before setting the stack;
	/// otherwise it would reset the stack and restart the fade every frame.
	/// </summary>
	protected virtual void ProfileErrorCheck()
	{
		if (NotifyProfilesCorrupted)
		{
			if (CurrentMode != "corruptedProfile")
				SetStateStack(new[] { "corruptedProfile" });
		}
		else
		{
			if (ProfileManager.Profiles.Length == 0)
			{
				if (ProfileSettings.AllowMultipleProfiles)
				{
					// If there are no profiles, it's time to create one
					if (CurrentMode != "profiles/createNew")
					{
						SetStateStack(new[] { "main", "profiles/createNew" });
					}
				}
				else
				{
					// With a single-profile setup, an unnamed profile is created without showing
					// any screen.
					ProfileManager.CurrentProfile = ProfileManager.CreateProfile(string.Empty);
				}
			}
			else if (ProfileManager.CurrentProfile == null &&
				CurrentMode != "profiles") // Port necessary for title gui to not pop twice on Go Back to Title
			{
				SetStateStack(new[] { "main", "profiles" });
			}
		}
	}

	protected virtual void StackTrace()
	{
		string[] stack = m_stateStack.ToArray();
		string stackString = string.Empty;
		// ToArray lists the top first, so walking it backwards prints bottom to top, for example "
		// > main > profiles".
		for (int i = stack.Length - 1; i >= 0; i--)
		{
			stackString += " > " + stack[i];
		}
		GUI.Label(new Rect(0.0f, 0.0f, Screen.width, 32.0f), stackString);
		GUI.Label(new Rect(0.0f, 32.0f, Screen.width, 32.0f), m_currentModeDisplayed ?? "NULL");
	}
	#endregion
}
