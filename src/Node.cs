/*
 * Sets up each scene as a node, running one-time start-up work and then starting the node's audio,
 * GUI and state. On Awake it instantiates every Transform prefab in the title resource folders
 * once, and the game folder once unless the node is title-only. It then makes itself the current
 * node, stores its name as the current location and may save the profile. LoadNode freezes time
 * before loading a scene, and the outgoing node's OnDestroy restores the earlier time scale.
 */
using UnityEngine;
using System.Collections;
using Queue = System.Collections.Queue;

[AddComponentMenu("Node/Node")]
public class Node : MonoBehaviour
{	
	public const int kNodeBGMPriority = 0;
	public const int kNodeAmbientPriority = 0;
	
	private const string kEngineTitleInitPrefabPath = "EngineTitleInitPrefabs";
	private const string kTitleInitPrefabPath = "TitleInitPrefabs";
	private const string kPlatformTitleInitPrefabPath = "PlatformTitleInitPrefabs";
	private const string kGameInitPrefabPath = "GameInitPrefabs";

	public AudioClip m_BGM;
	public AudioClip m_ambient;

	public bool m_sceneHasGUI = true;
	
	public bool m_saveOnArrival = true;

	public bool m_titleInitOnly = false;
	public PromptableLauncher m_firstResponder = null;
	public Collider m_backHotspot = null;
	
	public Collider BackHotspot
	{
		get { return m_backHotspot; }
	}

	/// <summary>
	/// These static flags outlive scene loads, so title init runs once per run, and game init runs
	/// on the first node that is not title-only.
	/// </summary>
	static bool s_titleInitDone = false;
	static bool s_gameInitDone = false;
	
	bool InitVerbose { get { return !Application.isEditor && Debug.isDebugBuild; } }
		
	void InitializeSceneIfNecessary()
	{
		if(!s_titleInitDone)
		{
			if(Debug.isDebugBuild && !Application.isEditor)
			{
				Application.RegisterLogCallback(ErrorDisplay.LogHandler);
				if(InitVerbose) Debug.Log("Log Handler Installed");
			}
			
			if(InitVerbose) Debug.Log("Adding Title Init Prefabs.");
			AddAllToScene(kEngineTitleInitPrefabPath);
			AddAllToScene(kPlatformTitleInitPrefabPath);
			AddAllToScene(kTitleInitPrefabPath);
			
			s_titleInitDone = true;
			
			// The test profile is chosen only when the first node is not title-only, before game
			// init below loads the current profile.
			if(!m_titleInitOnly)
			{
				ProfileManager.UseTestProfile();
			}
		}
		
		if(!s_gameInitDone && !m_titleInitOnly)
		{
			if(InitVerbose) Debug.Log("Adding Game Init Prefabs.");
			AddAllToScene(kGameInitPrefabPath);
			ProfileManager.CurrentProfile.Load();
			s_gameInitDone = true;
		}
	}
	
	private void AddAllToScene(string resourcesPath)
	{
		// Only Transform-typed assets are loaded, and a null entry is logged without stopping the
		// loop.
		Object[] initObjects = Resources.LoadAll(resourcesPath, typeof(Transform));
		if(InitVerbose) Debug.Log("Node: Instantiating resources in \"" + resourcesPath + "\", " + initObjects.Length + " resources found");
		for(int i = 0; i < initObjects.Length; i++)
		{
			if(initObjects[i] != null)
			{
				if(InitVerbose) Debug.Log("Node: Instantiating resource \"" + initObjects[i].name + "\"");
				Instantiate(initObjects[i]);
			}
			else
			{
				Debug.LogError("Node: Resource " + i + " in " + resourcesPath + " was null!");
			}
		}
	}
	
	private static string s_nextNodeName = string.Empty;
	private static Node s_currentNode;
	public static Node CurrentNode
	{
		get { return s_currentNode; }
	}

	public string NodeName { get; protected set; }
	
	
	
	void Awake()
	{	
		InitializeSceneIfNecessary();
		
		s_currentNode = this;
		
		NodeName = Application.loadedLevelName;
		// An empty loaded level name falls back to the name last given to LoadNode.
		if(NodeName == string.Empty)
		{
			NodeName = s_nextNodeName;
		}
		
		{
			// The location is set before saving, so the saved profile records this node.
			StateManager.CurrentLocationVar().Value = NodeName;
			if(m_saveOnArrival && ProfileManager.CurrentProfile != null)
			{
				ProfileManager.CurrentProfile.Save();
				Debug.Log("Saved at location " + NodeName + ".");
			}
		}
	}
	
	void Start()
	{
		if(m_BGM != null)
		{
			AudioManager.PlayBGM(m_BGM, kNodeBGMPriority);
		}
		// Unlike the BGM, the ambient clip is passed on even when it is null.
		AudioManager.PlayAmb(m_ambient, kNodeAmbientPriority);
		
		// Set up the in-game GUI
		if(m_sceneHasGUI)
		{
			GameGUIManager.Visible = true;
			GameGUIManager.Interactive = true;
		}
		else
		{
			GameGUIManager.Visible = false;
			GameGUIManager.Interactive = false;
		}
		BackButton.BackHotspot = m_backHotspot;
		
		if(m_firstResponder != null)
		{
			ActionQueue queue = m_firstResponder.ReadyActionQueue;
		
			// The first responder is prompted only when its ReadyActionQueue is not null.
			if(queue != null)
			{
				m_firstResponder.Prompt();
			}
		}
		
		// The flag is set only if a StateBool with that name exists; for a node named Hall, that
		// is "visited Hall".
		StateBool visitedVar = StateManager.FindVariable("visited " + NodeName) as StateBool;
		if(visitedVar != null)
		{
			visitedVar.Value = true;
		}
	}
	
	/// <summary>
	/// Keeps the time scale from before the first pending load, so a second LoadNode call stores
	/// the original value, not the 0 set by the first.
	/// </summary>
	private static float? m_oldTimeScale;
	public static void LoadNode(string nodeName)
	{
		s_nextNodeName = nodeName;
		if(m_oldTimeScale == null)
		{
			m_oldTimeScale = Time.timeScale;
		}
		Time.timeScale = 0;
		Application.LoadLevel(nodeName);
	}
	
	void OnDestroy()
	{
		if(Application.isPlaying)
		{
			// Clearing the stored value after restoring lets the next LoadNode capture a fresh
			// time scale.
			if(m_oldTimeScale != null)
			{
				Time.timeScale = (float)m_oldTimeScale;
				m_oldTimeScale = null;
			}
		}
		
		AudioManager.CancelBGM(m_BGM);
		AudioManager.CancelAmb(m_ambient);
	}
}
