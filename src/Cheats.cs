/*
 * Provides a debug cheat panel for the game, drawn with Unity's immediate-mode GUI. Update watches
 * for a typed unlock word and, once cheats are on, handles hotkeys and toggles the panel. OnGUI
 * draws a button list plus one sub-tool at a time (state editor, state loader, teleporter,
 * challenge-graph browser), chosen by m_guiState. The sub-tools read and write game state through
 * StateManager, Node and ChallengeGraph. The Refresh methods rebuild each tool's cached list when
 * a filter changes or a tool is opened.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.IO;

[AddComponentMenu("")]
public class Cheats : MonoBehaviour
{
	#region Fields
	
	[SerializeField]
	protected GUISkin m_cheatSkin;

	[SerializeField]
	protected float m_fastForwardRate = 2.5f;
		
	/// <summary>
	/// Static, so the unlock is shared by every instance and lasts until the process ends.
	/// </summary>
	public static bool  	m_cheatsEnabled  = false;
	public static bool		m_showCheatPanel = false;
	
	private const string 	kCheatString 				= "cheat";
	private const string 	kAdvancedCheatString 		= "welcometonewyork";
	
	protected Vector2 		m_cheatListScrollPos;
	
	protected Vector2 		m_stateViewerScrollPos;
	protected Vector2		m_stateLoaderScrollPos;
	protected Vector2 		m_dagMasterScrollPos;
	
	protected string		m_varFilter 		= string.Empty;
	protected List<StateVariable>	m_stateVarList;
	
	protected string[]				m_stateDumps;
	
	/// <summary>
	/// Index into CheatString of the next letter the player must type; it equals CheatString.Length
	/// once cheats are unlocked.
	/// </summary>
	protected int			m_cheatCodeState = 0;
	protected bool			m_alwaysFullHints = false;
	
	protected List<ChallengeNode>	m_dagList;
	
	protected string		m_dumpName 			= string.Empty;
	protected bool			m_autoTeleport 		= true;
	
	protected string		m_nodeName 			= string.Empty;
	
	protected string		m_dagName 			= string.Empty;
	protected string		m_dagLoc 			= string.Empty;
	protected string		m_dagVar 			= string.Empty;
	
	
	protected Vector2		m_cheatPointA;
	protected Vector2		m_cheatPointB;
	
	/// <summary>
	/// KeyCode.None means the expected key has not been computed yet; Update fills it on first use.
	/// </summary>
	protected KeyCode		m_pendingKeyCode = KeyCode.None;
	
	protected CheatGUIState	m_guiState = CheatGUIState.NONE;
	
	#endregion

	#region Properties
	
	/// <summary>
	/// When CheatSettings.DisableCheats is true, the longer unlock word is required instead of the
	/// short one.
	/// </summary>
	public bool UseAdvancedCheatActivateString
	{
		get { return CheatSettings.DisableCheats; }
	}
		
	#endregion
	
	
	protected enum CheatGUIState
	{
		NONE,
		STATE_EDITOR,
		STATE_LOADER,
		TELEPORTER,
		DAGMASTER
	}
	
	protected void Awake()
	{
	}

	protected void EnableCheats()
	{
		Debug.Log("Cheats Enabled. Your score will not be saved.");
		m_cheatsEnabled = true;
	}
	
	protected string CheatString
	{
		get
		{
			// Upper-cased because GetPendingKeyCode maps each letter to a KeyCode by name, and
			// Enum.Parse matches names case-sensitively.
			return(UseAdvancedCheatActivateString ? kAdvancedCheatString : kCheatString).ToUpper();
		}
	}
	
	protected void GetPendingKeyCode()
	{
		// One letter of the word, for example "C" at index 0 of "CHEAT", which parses to
		// KeyCode.C.
		String c = CheatString.Substring(m_cheatCodeState, 1);
		m_pendingKeyCode = (KeyCode)Enum.Parse(typeof(KeyCode), c);
	}

	protected void Update()
	{
		// The unlock sequence must be typed without interruption: the right key advances one
		// letter, and any other key resets progress to the first letter.
		if(!m_cheatsEnabled)
		{
			if(m_pendingKeyCode == KeyCode.None)
			{
				GetPendingKeyCode();
			}
			
			if(Input.GetKeyDown(m_pendingKeyCode))
			{
				m_cheatCodeState++;
				// After the last letter the index equals the length, so the next key is not looked
				// up; the block is skipped from then on because cheats are enabled.
				if(m_cheatCodeState == CheatString.Length)
				{
					EnableCheats();
				}
				else
				{
					GetPendingKeyCode();
				}
				
			}
			else if(Input.anyKeyDown && m_cheatCodeState > 0)
			{
				m_cheatCodeState = 0;
				GetPendingKeyCode();
			}
		}
		
		if(m_cheatsEnabled && Input.GetKeyDown(KeyCode.Alpha1))
		{
			GetAllHiddenObjects();
			PlaceAllDetails();
		}
		
		if(m_cheatsEnabled && Input.GetKeyDown(KeyCode.Alpha2))
		{
			RefillHint();
		}
		
		if(m_cheatsEnabled && Input.GetKeyDown(KeyCode.BackQuote))
		{
			if(m_showCheatPanel)
			{
				HideCheatPanel();
			}
			else
			{
				ShowCheatPanel();
			}
		}
		
		// Reapplied every frame so that hint use never lowers the meter while the toggle is on.
		if(m_alwaysFullHints)
		{
			HintStatus.Fullness = 1.0f;
		}
	}
	
	/// <summary>
	/// Each show adds one SkippableLockout and each hide subtracts one; hiding is only reached from
	/// a shown panel (the toggle in Update or the close buttons drawn while it is shown).
	/// </summary>
	protected void ShowCheatPanel()
	{
		m_showCheatPanel = true;
		SkippableLockout.Add();
	}
	
	protected void HideCheatPanel()
	{
		m_showCheatPanel = false;
		SkippableLockout.Subtract();
	}
	
	protected void OnGUI()
	{
		// Set before every draw, so the panel's skin applies to all controls below.
		GUI.skin = m_cheatSkin;
		if(m_showCheatPanel)
		{
			// On small screens an open sub-tool replaces the button list with a 32-pixel strip
			// holding a back button and a close button.
			if(DisplayMetrics.LargeScreen || m_guiState == CheatGUIState.NONE)
			{
				GUILayout.BeginArea(new Rect(Screen.width - 240, 0, 240, Screen.height), string.Empty, "box");
			
				m_cheatListScrollPos = GUILayout.BeginScrollView(m_cheatListScrollPos);
				if(GUILayout.Button("Get all hidden objects"))
				{
					GetAllHiddenObjects();
					PlaceAllDetails();
				}
			
				if(GUILayout.Button("Refill hint meter"))
				{
					RefillHint();
				}
				
				m_alwaysFullHints = GUILayout.Toggle(m_alwaysFullHints, "Keep hint meter full");
				
				HybridInput.EnableDebugAutofire = GUILayout.Toggle(HybridInput.EnableDebugAutofire, "Enable Autofire with Shift/Ctrl");
				
				if(GUILayout.Button("State Editor"))
				{
					if(m_guiState == CheatGUIState.STATE_EDITOR)
					{
						m_guiState = CheatGUIState.NONE;
					}
					else
					{
						m_guiState = CheatGUIState.STATE_EDITOR;
						RefreshStateVarList();
					}
				}
				
				if(GUILayout.Button("State Loader"))
				{
					if(m_guiState == CheatGUIState.STATE_LOADER)
					{
						m_guiState = CheatGUIState.NONE;
					}
					else
					{
						m_guiState = CheatGUIState.STATE_LOADER;
						RefreshStateLoader();
					}
				}
				
				if(GUILayout.Button("Teleporter"))
				{
					if(m_guiState == CheatGUIState.TELEPORTER)
					{
						m_guiState = CheatGUIState.NONE;
					}
					else
					{
						m_guiState = CheatGUIState.TELEPORTER;
					}
				}
				
				if(GUILayout.Button("DAGMaster"))
				{
					if(m_guiState == CheatGUIState.DAGMASTER)
					{
						m_guiState = CheatGUIState.NONE;
					}
					else
					{
						m_guiState = CheatGUIState.DAGMASTER;
					}
				}
				
				if(GUILayout.Button("Reload Translations"))
				{
					LocalText.LoadText();
				}
				
				// Fast-forward is detected by exact equality with the configured rate, so any
				// other time scale shows the "Fast Forward" label.
				bool fastForward = Time.timeScale == m_fastForwardRate;
				Color oldColor = GUI.color;
				GUI.color = fastForward? Color.yellow : oldColor;
				
				if(GUILayout.Button(fastForward ? "Return to Normal Speed" : "Fast Forward"))
				{
					Time.timeScale = fastForward ? 1.0f : m_fastForwardRate;
					// Audio pitch follows the time scale, so at 2.5x speed sounds also play 2.5
					// times faster.
					AudioManager.Pitch = Time.timeScale;
				}
				GUI.color = oldColor;
				
				if(GUILayout.Button("Close Panel", GUILayout.Height(30)))
				{
					// Flags HybridInput to discard the next input-up, which is the release of the
					// click that pressed this button.
					HybridInput.DiscardNextInputUp = true;
					HideCheatPanel();
				}
				
				GUILayout.EndScrollView();
			
				GUILayout.EndArea();
			}
			else
			{
				GUILayout.BeginArea(new Rect(Screen.width - 32, 0, 32, Screen.height));
				
				if(GUILayout.Button("<\n<\n<", GUILayout.Width(32), GUILayout.Height(Screen.height - 32)))
				{
					m_guiState = CheatGUIState.NONE;
				}
				
				if(GUILayout.Button("X", GUILayout.Width(32), GUILayout.Height(32)))
				{
					HybridInput.DiscardNextInputUp = true;
					HideCheatPanel();
				}
				
				GUILayout.EndArea();
			}
		}
		
		if(m_showCheatPanel && m_guiState == CheatGUIState.STATE_EDITOR)
		{
			// The list is built lazily, so the editor works even if it was opened without the
			// State Editor button.
			if(null == m_stateVarList)
			{
				RefreshStateVarList();
			}
			
			GUILayout.BeginArea(new Rect(0, 0, 600, 600));
			
			GUILayout.BeginVertical(GUI.skin.box);
			
			m_stateViewerScrollPos = GUILayout.BeginScrollView(m_stateViewerScrollPos);
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Find:");
			string old = m_varFilter;
			m_varFilter = GUILayout.TextField(m_varFilter, GUILayout.MinWidth(200));
			if(old != m_varFilter)
			{
				RefreshStateVarList();
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			// Only the first 100 matches get rows; the count of the rest is shown below.
			for (int i = 0; i < m_stateVarList.Count && i < 100; i++) 
			{
				StateVariable s = m_stateVarList[i];
				GUILayout.BeginHorizontal();
				Type t = s.GetType();
				// The exact type is compared, so a subclass of these types gets only a name label
				// and no editor.
				if(t == typeof(StateBool))
				{
					StateBool asStateBool = s as StateBool;
					bool old_value = asStateBool.Value;
					bool value = GUILayout.Toggle(old_value, string.Empty);
					if(value != old_value)
					{
						asStateBool.Value = value;
					}
				}
				else if(t == typeof(StateInt))
				{
					StateInt asStateInt = s as StateInt;
					int old_value = asStateInt.Value;
					string str_value = GUILayout.TextField(old_value.ToString(), GUILayout.MinWidth(100));
					int value = old_value;
					// Text that does not parse as an int is ignored, and the field redraws the
					// stored value on the next frame.
					if(int.TryParse(str_value, out value))
					{
						if(value != old_value)
						{
							asStateInt.Value = value;
						}
					}
				}
				else if(t == typeof(StateString))
				{
					StateString asStateString = s as StateString;
					string old_value = asStateString.Value;
					string value = GUILayout.TextField(old_value, GUILayout.MinWidth(100));
					if(value != old_value)
					{
						asStateString.Value = value;
					}
				}
				else if(t == typeof(StateBoolArrayFixed))
				{
					StateBoolArrayFixed asStateBoolArrayFixed = s as StateBoolArrayFixed;
					if(GUILayout.Button(asStateBoolArrayFixed.Expanded ? "-" : "+"))
					{
						asStateBoolArrayFixed.Expanded = !asStateBoolArrayFixed.Expanded;
					}
					
					if(asStateBoolArrayFixed.Expanded)
					{
						for (int j = 0; j < asStateBoolArrayFixed.m_length; j++) 
						{
							// Closing and reopening the horizontal group puts each array element
							// on its own row; the variable's name label ends up after the last
							// element.
							GUILayout.EndHorizontal();
							GUILayout.BeginHorizontal();
							
							bool old_value = asStateBoolArrayFixed.Value[j];
							bool value = GUILayout.Toggle(old_value, j.ToString());
							if(value != old_value)
							{
								asStateBoolArrayFixed.Value[j] = value;
								
								//uScript update subscribers when values are changed and normal hi-lo-tick happens.
								//Just force-notifying them here because /set is a different mechanism.
								StateManager.NotifySubscribers(asStateBoolArrayFixed);
							}
						}
					}
				}
				GUILayout.Label(s.name);
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			}
			
			if(m_stateVarList.Count > 100)
			{
				GUILayout.Label("... and " + (m_stateVarList.Count - 100) + " more results");
			}
			
			GUILayout.EndScrollView();
			
			GUILayout.EndVertical();
			
			GUILayout.EndArea();
		}
		
		if(m_showCheatPanel && m_guiState == CheatGUIState.STATE_LOADER)
		{
			GUILayout.BeginArea(new Rect(0, 0, 400, 300));
			
			GUILayout.BeginVertical(GUI.skin.box);
		
			m_stateLoaderScrollPos = GUILayout.BeginScrollView(m_stateLoaderScrollPos);
		
			// The loop keeps the array it started with, so after a delete the new file list
			// appears on the next frame.
			foreach(string path in m_stateDumps)
			{
				GUILayout.BeginHorizontal();
				FileInfo f = new FileInfo(path);
				if(GUILayout.Button(f.Name))
				{
					StateManager.LoadStateArray(File.ReadAllLines(path));
					Debug.Log("Loaded State Array: " + f.Name);
					if(m_autoTeleport)
					{
						// After loading, moves to the node named by the loaded current-location
						// variable.
						Node.LoadNode(StateManager.CurrentLocationVar().Value);
					}
				}
				if(GUILayout.Button("Del", GUILayout.Width(36)))
				{
					Debug.Log("Deleting State Array: " + f.Name);
					File.Delete(path);
					RefreshStateLoader();
				}
				GUILayout.EndHorizontal();
			}
		
			GUILayout.EndScrollView();
			
			GUILayout.BeginHorizontal();
			
			m_dumpName = GUILayout.TextField(m_dumpName);
			if(GUILayout.Button("Save"))
			{
				try
				{
					// No separator is inserted, so GameAppDataPath must end with one for the file
					// to land in the folder RefreshStateLoader scans; "boss" is saved as that path
					// plus "boss.dmp".
					File.WriteAllLines(Paths.GameAppDataPath + m_dumpName + ".dmp", StateManager.GetStateArray());
					// The name field doubles as a status line, replaced by "SAVED" or, when any
					// exception occurs, by "FAILED".
					m_dumpName = "SAVED";
					RefreshStateLoader();
				}
				catch
				{
					m_dumpName = "FAILED";
				}
			}
			
			GUILayout.EndHorizontal();
			
			m_autoTeleport = GUILayout.Toggle(m_autoTeleport, "Auto-Teleport on Load");
			
			GUILayout.EndVertical();
			
			GUILayout.EndArea();
		}
		
		if(m_showCheatPanel && m_guiState == CheatGUIState.TELEPORTER)
		{
			GUILayout.BeginArea(new Rect(0, 0, 300, 100));
			
			GUILayout.BeginVertical(GUI.skin.box);
			
			m_nodeName = GUILayout.TextField(m_nodeName);
			
			if(GUILayout.Button("Load Node"))
			{
				Node.LoadNode(m_nodeName);
			}
				
			GUILayout.EndVertical();
			
			GUILayout.EndArea();
		}
		
		if(m_showCheatPanel && m_guiState == CheatGUIState.DAGMASTER)
		{
			if(null == m_dagList)
			{
				RefreshDag();
			}
			
			GUILayout.BeginArea(new Rect(0, 0, 400, 600));
			
			GUILayout.BeginVertical(GUI.skin.box);
			
			GUILayout.BeginHorizontal();
		
			GUILayout.Label("Name Filter");
			m_dagName = GUILayout.TextField(m_dagName);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Variable Filter");
			m_dagVar = GUILayout.TextField(m_dagVar);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Location Filter");
			m_dagLoc = GUILayout.TextField(m_dagLoc);
			if(GUILayout.Button("HERE"))
			{
				m_dagLoc = Application.loadedLevelName;
			}
			// The graph list is rebuilt only when GUI.changed reports a control change in this GUI
			// pass, such as typing in a filter or pressing HERE.
			if(GUI.changed)
			{
				RefreshDag();
			}
			GUILayout.EndHorizontal();
			
			
			
			m_dagMasterScrollPos = GUILayout.BeginScrollView(m_dagMasterScrollPos);

			foreach(ChallengeNode c in m_dagList)
			{
				// Green marks a completed node, yellow one whose prerequisites are all complete,
				// and white any other.
				if(c.Complete)
				{
					GUI.color = Color.green;
				}
				else if(c.PrerequisitesComplete())
				{
					GUI.color = new Color(1, 1, 0);
				}
				if(GUILayout.Button(c.Name))
				{
					// Clicking completes the node only when its prerequisites are done; otherwise
					// it completes just its direct prerequisites, so a deep chain needs one click
					// per level.
					if(!c.Complete)
					{
						if(c.PrerequisitesComplete())
						{
							// Batching groups the forced completions into a single StateManager
							// update.
							StateManager.StartBatching();
							c.ForceComplete();
							StateManager.EndBatching();
						}
						else
						{
							StateManager.StartBatching();
							foreach(ChallengeNode p in c.Prerequisites)
							{
								p.ForceComplete();
							}
							StateManager.EndBatching();
						}
					}
				}
				// Reset after every button so one node's colour does not carry over to the next.
				GUI.color = Color.white;
			}
			
			GUILayout.EndScrollView();
			
			GUILayout.EndVertical();
			
			GUILayout.EndArea();
		}
	}
	
	protected void RefreshStateVarList()
	{
		// Every space-separated token must occur in the name, ignoring case: "door open" matches
		// "FrontDoorOpened". An empty filter yields no tokens, and TrueForAll on an empty array
		// returns true, so all variables match.
		string[] tokens = m_varFilter.Split(new char[]{' '}, System.StringSplitOptions.RemoveEmptyEntries);
		
		m_stateVarList = new List<StateVariable>();
		foreach (StateVariable stateVar in StateManager.AllVars()) 
		{
			{
				if(Array.TrueForAll(tokens, token => stateVar.name.ToLower().Contains(token.ToLower())))
				{
					m_stateVarList.Add(stateVar);
				}
			}
		}
		
		// Sorted by name with string.CompareTo, so rows keep a stable order as the filter changes.
		m_stateVarList.Sort((StateVariable x, StateVariable y) => {return x.name.CompareTo(y.name);});
	}
	
	protected void RefreshStateLoader()
	{
		m_stateDumps = Directory.GetFiles(Paths.GameAppDataPath, "*.dmp");
	}
	
	/// <summary>
	/// Walks the challenge graph breadth-first from ChallengeGraph.Root and keeps the nodes that
	/// pass all three filters, in visit order.
	/// </summary>
	protected void RefreshDag()
	{
		//Recursively enumerate nodes in the DAG, displaying ones that pass
		//the filter (using BFS to detect and admit each node once)
		List<ChallengeNode> queue = new List<ChallengeNode>();
		List<ChallengeNode> processed = new List<ChallengeNode>();
		m_dagList = new List<ChallengeNode>();
		queue.Add(ChallengeGraph.Root);
		while(queue.Count > 0)
		{
			ChallengeNode n = queue[0];
			// Children are queued before the filter runs, so nodes below a filtered-out node are
			// still visited.
			queue.RemoveAt(0);
			// A node reachable from several parents is queued more than once; the processed list
			// admits it only the first time.
			if(processed.Contains(n))
			{
				continue;
			}

			processed.Add(n);
			queue.AddRange(n.Children);
			bool disqualified = false;
			if(!n.Name.ToLower().Contains(m_dagName.ToLower()))
			{
				disqualified = true;
			}
			else if(n.Location == null && m_dagLoc.Length > 0)
			{
				disqualified = true;
			}
			else if(n.Location != null && !n.Location.ToLower().Contains(m_dagLoc.ToLower()))
			{
				disqualified = true;
			}
			else if(m_dagVar.Length > 0 && !n.Vars.Exists(s => s.ToLower().Contains(m_dagVar.ToLower())))
			{
				disqualified = true;
			}
			
			if(!disqualified)
			{
				m_dagList.Add(n);
			}
		}
	}

	protected void GetAllHiddenObjects()
	{
		// The message is logged even when no hidden-object scene is active and nothing changes.
		Debug.Log("Cheated: Getting all hidden objects");
		
		if(HiddenObjectScene.InHiddenObjectScene())
		{
			HiddenObjectScene.GetAllObjects();
		}
	}
	
	protected void PlaceAllDetails()
	{
		Debug.Log("Cheated: Placing all details");
		// Hotkey 1 calls both this and GetAllHiddenObjects, so whichever scene type is active gets
		// completed.
		if(DetailPlacementScene.InDetailPlacementScene)
		{
			DetailPlacementScene.PlaceAllDetails();
		}
	}
	
	protected void RefillHint()
	{
		Debug.Log("Cheated: Refilling Hint Meter");
		HintStatus.Fullness = 1.0f;
	}

}
